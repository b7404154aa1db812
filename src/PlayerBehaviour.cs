/*
 * Drives the player cat: it listens to static game events, reads touches, pushes the jelly body
 * for jumps and hits, and turns physics state into animator parameters, sounds and speech
 * callouts. UpdateManager calls UpdateMe for taps, FixedUpdateMe for extra gravity and speed
 * limits, and LateUpdateMe for a downward raycast whose result feeds DistanceToGround, whose
 * setter handles landing and ends a jump. Eating a hinkali restarts GrowUp, and a hit may drop one
 * and start GrowDown. The two coroutines share _startScale, _currentScale and _scaleTime and wait
 * for each other. A stillness timer starts idle animations after five seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class PlayerBehaviour : Updater
{
    public static event Callback OnHinkaliCollected;
    public static event Callback<FlyingEnemyBehavior> OnPlayerWasHitted;

    public AudioClip jumpSound;
    public AudioClip bugCollectSound;
    public AudioClip growUpSound;
    public AudioClip springJumpSound;
    public AudioClip landingSound;

    public AudioClip whistleCat;
    public AudioClip huuuCat;
    public AudioClip getEatingCat;
    public AudioClip yeahSound;
    public AudioClip mrrrCat;
    public AudioClip uhmfCat;
    public AudioClip burpCat;
    public AudioClip[] scaryCat;
    public AudioClip[] randomSounds;
    public AudioClip[] randomFlySound;

    /// <summary>
    /// Horizontal speed is clamped to plus or minus this value every physics step.
    /// </summary>
    public float maxVelocity = 10f;
    /// <summary>
    /// Landing speed above which the landing animation and callout play; the airborne whoosh sound
    /// uses 1.5 times its square as a squared-speed threshold.
    /// </summary>
    public float maxVelocityForLanding;
    /// <summary>
    /// Cooldown in seconds between enemy collisions that are allowed to count as hits.
    /// </summary>
    public float minCollisionRepeatTime;

    public Transform eyesTransform;

    public Transform lostHinlkali;
    private readonly int _distanceToGroundHash = Animator.StringToHash("DistanceToGround");
    private readonly int _readyToEatHash = Animator.StringToHash("ReadyToEat");
    private readonly int _chewingHash = Animator.StringToHash("Chewing");
    private readonly int _scaryHash = Animator.StringToHash("Scary");
    private readonly int _amazingHash = Animator.StringToHash("Amazing");
    private readonly int _happyHash = Animator.StringToHash("Happy");
    private readonly int _landingHash = Animator.StringToHash("Landing");
    private readonly int _hittedHash = Animator.StringToHash("Hitted");
    private readonly int _hinkaliCountHash = Animator.StringToHash("HinkaliCount");
    private readonly int _tiredHash = Animator.StringToHash("Tired");
    private readonly int _sadnessHash = Animator.StringToHash("Sadness");
    private readonly int _mushroomHash = Animator.StringToHash("Mushroom");
    private readonly int _idleTooLongHash = Animator.StringToHash("IdleTooLong");
    private readonly int _meowingHash = Animator.StringToHash("Meowing");
    public CatCallout catCallout;
    private Transform _targetObject;

    private float _distanceToGround;
    private bool _touchingTrampoline;
    private bool _jumpButtonPressed;

    /// <summary>
    /// Offset from the body centre to its bottom edge, subtracted from the raycast distance; each
    /// hinkali grown adds 0.1 and each shrink removes 0.1, so ground detection follows the cat's
    /// size.
    /// </summary>
    private float rayDistance = 1.1f;
    [HideInInspector] public UnityJellySprite body;
    public AnimationCurve scaleCurve;
    public GameObject triggerForColliding;

    public LayerMask platformLayer;

    private float _duration;
    private float _scaleTime;

    public CatSprite catSprite;
    /// <summary>
    /// Scale the grow and shrink curves are added to; _currentScale is the scale actually applied,
    /// so the next relative Scale call can be computed as a ratio.
    /// </summary>
    private float _startScale = 1f;
    private float _currentScale = 1f;

    private Animator _playerAnimator;
    private BlobEyes _eyesBehavior;

    private float _lastCollisionTime;

    /// <summary>
    /// Hinkali eaten since the last completed grow; GrowUp applies all of them at its end and
    /// resets it to zero.
    /// </summary>
    private int _hinkaliCount;

    private AudioSource _audioSource;

    private RaycastHit _raycastHit;
    private Vector3 _raycastHitPoint;
    private PhysicMaterial _defaultPhysicalMaterial;

    /// <summary>
    /// Each handle stays non-null while its coroutine runs, which is how GrowUp, GrowDown and
    /// DropHinkali know one is in progress; _growingDown marks only the scaling phase of GrowDown.
    /// </summary>
    private IEnumerator _growUpEnumerator;
    private IEnumerator _growDownEnumerator;
    private bool _growingDown;

    /// <summary>
    /// Non-null from the start of the stillness timer until StopIdleTooLong, even after the
    /// coroutine has ended, so the timer starts again only after the cat moves or is tapped.
    /// </summary>
    private IEnumerator _idleTooLongEnumerator;
    private float _lastTimeIdle;

    /// <summary>
    /// Example: a ray hit at 1.15 with rayDistance 1.1 gives 0.05, which counts as touching.
    /// </summary>
    public bool IsTouchingPlatform
    {
        get { return DistanceToGround <= 0.1f; }
    }

    /// <summary>
    /// True only between a jump start and the moment DistanceToGround reaches exactly 0, while the
    /// body is off the ground.
    /// </summary>
    public bool IsJumping
    {
        get { return JumpButtonPressed && DistanceToGround > 0f; }
    }

    /// <summary>
    /// Bitmask used by tap raycasts; the "&amp; ~1" clears the bit for layer 0, so if "Player" is
    /// layer 8 the mask is 256.
    /// </summary>
    private int _layerForTap;

    /// <summary>
    /// The eyes follow whatever is assigned here; setting null clears their target too.
    /// </summary>
    public Transform TargetObject
    {
        get { return _targetObject; }
        set
        {
            if (_targetObject != value)
            {
                _targetObject = value;
                _eyesBehavior.targetObject = _targetObject;
            }
        }
    }

    /// <summary>
    /// Written every LateUpdateMe that the raycast hits, but the body below runs only when the
    /// value changes, so a cat resting at 0 does not retrigger landing effects each frame.
    /// </summary>
    public float DistanceToGround
    {
        get { return _distanceToGround; }
        set
        {
            if (_distanceToGround != value)
            {
                _distanceToGround = value;
                _playerAnimator.SetFloat(_distanceToGroundHash, _distanceToGround);

                // Near-ground landing sound plays only over a Platform-tagged hit, with no ground
                // particles active and nothing else playing.
                if (_distanceToGround <= 0.13f && ParticleSystem == null
                    && _raycastHit.transform.CompareTag("Platform") && !_audioSource.isPlaying)
                {
                    _audioSource.PlayOneShot(landingSound);
                }

                // Exactly 0 means the body has settled on the surface, because LateUpdateMe clamps
                // negative gaps to 0.
                if (_distanceToGround == 0f)
                {
                    // Example: with maxVelocityForLanding 4, a touchdown at speed 6 plays the
                    // landing trigger and callout, and one at speed 3 does not.
                    if (body.CentralPoint.Body3D.velocity.magnitude > maxVelocityForLanding)
                    {
                        _playerAnimator.SetTrigger(_landingHash);
                        catCallout.ShowLandingCallout();
                    }

                    // On particle ground the particles replace the landing sound and spawn at the
                    // hit point that LateUpdateMe stored.
                    if (ParticleSystem != null)
                    {
                        Instantiate(ParticleSystem, _raycastHitPoint, Quaternion.identity);
                    }

                    if (ParticleSystem == null
                        && _raycastHit.transform.CompareTag("Platform") && !_audioSource.isPlaying)
                    {
                        _audioSource.PlayOneShot(landingSound);
                    }
                    // Clearing the jump flag here re-arms jumping; without it the
                    // JumpButtonPressed setter would ignore the next true and no force would be
                    // applied.
                    JumpButtonPressed = false;
                }

                // Still airborne after a jump: with maxVelocityForLanding 4 the squared threshold
                // is 24, so a random whoosh plays above about 4.9 units per second if audio is
                // idle.
                if (JumpButtonPressed)
                {
                    if (body.CentralPoint.Body3D.velocity.sqrMagnitude > 1.5f * maxVelocityForLanding * maxVelocityForLanding
                        && !_audioSource.isPlaying)
                    {
                        _audioSource.PlayOneShot(randomFlySound[Random.Range(0, randomFlySound.Length)]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Setting true applies the jump force and sound once; repeated true values do nothing until
    /// the landing code resets it to false.
    /// </summary>
    public bool JumpButtonPressed
    {
        get { return _jumpButtonPressed; }
        private set
        {
            if (_jumpButtonPressed != value)
            {
                _jumpButtonPressed = value;
                if (_jumpButtonPressed)
                {
                    // On a trampoline the upward velocity jumps by 40, which matches the upper
                    // vertical clamp in FixedUpdateMe; elsewhere an impulse of 20 is scaled by the
                    // body's mass.
                    if (_touchingTrampoline)
                    {
                        body.AddForce(Vector3.up * 40f, ForceMode.VelocityChange);
                    }
                    else
                    {
                        body.AddForce(Vector3.up * 20f, ForceMode.Impulse);
                    }
                    _audioSource.PlayOneShot(_touchingTrampoline ? springJumpSound : jumpSound);
                }
            }
        }
    }

    public Animator PlayerAnimator
    {
        get { return _playerAnimator; }
    }

    /// <summary>
    /// Subscriptions are mirrored in OnDisable; the events are static, so an unremoved handler
    /// would keep calling this component after it is disabled.
    /// </summary>
    void OnEnable()
    {
        AutoDisableObject.OnStartPanelDeactivated += OnLevelAfterLoading;
        GameMenuBehaviour.OnButtonJumpPressed += OnJumped;
        LevelBugMove.OnCharacterBeginEat += OnPlayerBeginEat;
        LevelBugMove.OnCharacterEndEat += OnCharacterEndEat;
        GroundParticles.OnGroundParticleEntered += OnGroundParticleEntered;
        GroundParticles.OnGroundParticleExited += OnGroundParticleExited;
        ChangePhysicalMaterialTrigger.OnChangePhysicalMaterial += OnChangePhysicalMaterial;
        LevelEndTrigger.OnLevelEnd += OnLevelFinish;
        MushroomBehavior.OnMushroomEffect += OnMushroomFound;
        CameraZoomTrigger.OnZoomTriggerEnter += OnZoomTriggerEnter;
        BallBounce.OnPushPlayerBackwards += OnPushPlayerBackwards;
        PushAwayObject.OnPushAway += OnPushPlayerBackwards;

        // Registers this component with UpdateManager for its update, fixed-update and late-update
        // calls.
        UpdateManager.Instance.RegisterUpdater(this, true, true, true);
        CandyObject.OnCandyCollected += OnCandyCollected;
    }

    void OnDisable()
    {
        AutoDisableObject.OnStartPanelDeactivated -= OnLevelAfterLoading;
        GameMenuBehaviour.OnButtonJumpPressed -= OnJumped;
        LevelBugMove.OnCharacterBeginEat -= OnPlayerBeginEat;
        LevelBugMove.OnCharacterEndEat -= OnCharacterEndEat;
        GroundParticles.OnGroundParticleEntered -= OnGroundParticleEntered;
        GroundParticles.OnGroundParticleExited -= OnGroundParticleExited;
        ChangePhysicalMaterialTrigger.OnChangePhysicalMaterial -= OnChangePhysicalMaterial;
        LevelEndTrigger.OnLevelEnd -= OnLevelFinish;
        MushroomBehavior.OnMushroomEffect -= OnMushroomFound;
        CameraZoomTrigger.OnZoomTriggerEnter -= OnZoomTriggerEnter;
        BallBounce.OnPushPlayerBackwards -= OnPushPlayerBackwards;
        PushAwayObject.OnPushAway -= OnPushPlayerBackwards;

        UpdateManager.Instance.UnregisterUpdater(this, true, true, true);
        CandyObject.OnCandyCollected -= OnCandyCollected;
    }

    private Transform _particleSystem;
    /// <summary>
    /// Ground particle prefab of the surface the cat is in, or null; it switches landing feedback
    /// from sound to spawned particles.
    /// </summary>
    public Transform ParticleSystem
    {
        get { return _particleSystem; }
        set
        {
            if (_particleSystem != value)
            {
                _particleSystem = value;
            }
        }
    }

    private void OnGroundParticleEntered(Transform particles)
    {
        ParticleSystem = particles;
    }

    private void OnGroundParticleExited()
    {
        ParticleSystem = null;
    }

    /// <summary>
    /// Ground detection in LateUpdateMe stays off until this trigger object is activated after the
    /// start panel closes.
    /// </summary>
    void OnLevelAfterLoading()
    {
        triggerForColliding.SetActive(true);
    }

	/// <summary>
	/// body is taken from the parent in Awake so it exists before any Start or event handler uses
	/// it.
	/// </summary>
	void Awake () 
    {
	    body = GetComponentInParent<UnityJellySprite>();
	}

	void Start () 
    {        
	    // Length of the scale curve, taken from the time of its last key.
	    _duration = scaleCurve.keys[scaleCurve.keys.Length - 1].time;
        _playerAnimator = GetComponent<Animator>();
        _audioSource = GetComponent<AudioSource>();
	    _eyesBehavior = GetComponentInChildren<BlobEyes>();

	    // Falls back to 0 hinkali when no StatisticsManager exists yet.
	    _playerAnimator.SetInteger(_hinkaliCountHash, StatisticsManager.Instance != null ? StatisticsManager.Instance.HinkaliCount : 0);
        // Cached so a null material from a trigger can restore the body's original physics
        // material.
        _defaultPhysicalMaterial = body.m_PhysicsMaterial;

        _layerForTap = (1 << LayerMask.NameToLayer("Player")) & ~1;
    }

    /// <summary>
    /// Handles taps on the cat, checking each active touch; when three or more fingers are down, no
    /// tap is checked at all.
    /// </summary>
    public override void UpdateMe()
    {
        // Taps are ignored while the game is paused or the level is completed.
        if (GameMenuBehaviour.Instance.Paused || GameMenuBehaviour.Instance.IsLevelCompleted)
        {
            return;
        }
        if (Input.touchCount < 3)
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                Ray ray = Camera.main.ScreenPointToRay(Input.touches[i].position);
                RaycastHit hitInfo;
                // Only a new touch counts as a tap; a finger resting on the cat does not.
                if (Input.touches[i].phase == TouchPhase.Began
                    && Physics.Raycast(ray, out hitInfo, 20f, _layerForTap)
                    && hitInfo.collider.CompareTag("Blob"))
                {
                    // A tap ends any idle animation or stillness timer before the cat reacts.
                    if (_idleTooLongEnumerator != null)
                    {
                        StopIdleTooLong();
                    }
                    catCallout.ShowRandomTextCallout();

                    // The meow animation and sound are skipped while another clip is playing, but
                    // the callout is still shown.
                    if (!_audioSource.isPlaying)
                    {
                        _playerAnimator.SetTrigger(_meowingHash);
                        _audioSource.PlayOneShot(randomSounds[Random.Range(0, randomSounds.Length)]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Adds extra downward force while airborne, then clamps the velocity every physics step.
    /// </summary>
    public override void FixedUpdateMe()
    {
        if (!IsTouchingPlatform)
        {
            body.AddForce(Vector3.up * -30f);
        }
        // Assigning a Vector2 to the 3D velocity sets z to 0, keeping the body in the play plane;
        // vertical speed stays between -20 and 40.
        body.CentralPoint.Body3D.velocity = new Vector2(Mathf.Clamp(body.CentralPoint.Body3D.velocity.x, -maxVelocity, maxVelocity),
            Mathf.Clamp(body.CentralPoint.Body3D.velocity.y, -20f, 40f));
    }

    public override void LateUpdateMe()
    {
        // No ground detection or idle tracking runs before the level has finished loading.
        if (!triggerForColliding.gameObject.activeSelf)
        {
            return;
        }
        // A 20-unit ray down from the body centre onto platformLayer; when nothing is hit,
        // DistanceToGround keeps its last value.
        if (Physics.Raycast(body.CentralPoint.transform.position, Vector3.down, out _raycastHit, 20f, platformLayer))
        {
            // The hit point is stored only when ground particles are active, because only the
            // particle spawn on landing reads it.
            if (ParticleSystem != null)
            {
                _raycastHitPoint = _raycastHit.point;
            }
            DistanceToGround = Mathf.Max(0f, _raycastHit.distance - rayDistance);
        }

        // A squared speed below 0.01 (speed under 0.1) counts as standing still.
        if (body.CentralPoint.Body3D.velocity.sqrMagnitude < 0.01f)
        {
            StartIdleTooLong();
        }
        else
        {
            StopIdleTooLong();
        }        
    }

    /// <summary>
    /// Whistling and Sleeping set a looping clip rather than using PlayOneShot; StopIdleTooLong
    /// later stops it and turns looping off.
    /// </summary>
    public void Whistling(int value)
    {
        PlayIdleSoundAndShowCallout(value, whistleCat, true);
    }

    public void Sleeping(int value)
    {
        PlayIdleSoundAndShowCallout(value, mrrrCat, true);
    }

    private void PlayIdleSoundAndShowCallout(int value, AudioClip idleSound, bool loop)
    {
        _audioSource.loop = loop;
        _audioSource.clip = idleSound;
        _audioSource.Play();
        catCallout.ShowIdleCallout(value, null, default(Color), false);
    }

    /// <summary>
    /// Starts the stillness timer only when none is pending and the callout is fully hidden (alpha
    /// 0).
    /// </summary>
    private void StartIdleTooLong()
    {
        if (_idleTooLongEnumerator == null && catCallout.canvasGroup.alpha == 0f)
        {
            _lastTimeIdle = Time.time;
            _idleTooLongEnumerator = IdleTooLong();
            StartCoroutine(_idleTooLongEnumerator);
        }
    }

    /// <summary>
    /// Cancels the timer; if the idle animation had already started, this also hides the idle
    /// callout, resets the animator value to -1 and swaps the looping idle sound for a one-shot
    /// whoosh.
    /// </summary>
    private void StopIdleTooLong()
    {
        if (_idleTooLongEnumerator != null)
        {
            StopCoroutine(_idleTooLongEnumerator);
            _idleTooLongEnumerator = null;

            // A value of -1 means no idle animation was chosen yet, so there is nothing to undo.
            if (_playerAnimator.GetInteger(_idleTooLongHash) == -1)
            {
                return;
            }
            catCallout.HideIdleCallout();

            _playerAnimator.SetInteger(_idleTooLongHash, -1);
            _audioSource.Stop();
            _audioSource.clip = null;
            if (_audioSource.loop)
            {
                _audioSource.loop = false;
            }
            _audioSource.PlayOneShot(randomFlySound[Random.Range(0, randomFlySound.Length)]);
        }
    }

    /// <summary>
    /// Waits until five seconds after the stillness began, then picks idle animation 0 or 1 (the
    /// integer Random.Range excludes its upper bound).
    /// </summary>
    private IEnumerator IdleTooLong()
    {
        while (Time.time <= _lastTimeIdle + 5.0f)
        {
            yield return null;
        }
        int randomAnim = Random.Range(0, 2);
        _playerAnimator.SetInteger(_idleTooLongHash, randomAnim);
    }

    /// <summary>
    /// Grows the body along scaleCurve after a short delay. The final frame applies the curve's
    /// last value once for each hinkali counted, so pieces eaten while an earlier grow was
    /// restarted add up.
    /// </summary>
    private IEnumerator GrowUp()
    {
        yield return new WaitForSeconds(0.35f);
        _audioSource.PlayOneShot(growUpSound);
        // A shrink already under way finishes first, so the grow starts from its new baseline.
        while (_growingDown)
        {
            yield return null;
        }

        // scaleRatio is recomputed every frame before it is used.
        float scaleRatio = 0f;
        float keyTime = scaleCurve.keys[scaleCurve.keys.Length - 1].time;
        _scaleTime = 0f;
        while (_scaleTime < keyTime)
        {
            _scaleTime += Time.deltaTime;
            // Intermediate frames follow the curve for one piece. Example: _startScale 1, curve
            // end value 0.2 and _hinkaliCount 2 give a final desireScale of 1.4.
            float desireScale = _startScale + (_scaleTime >= keyTime 
                ? scaleCurve.keys[scaleCurve.keys.Length - 1].value * _hinkaliCount 
                : scaleCurve.Evaluate(_scaleTime));
            // body.Scale takes a factor relative to the current size, so the target is converted
            // into a ratio against the last applied scale; going from 1.2 to 1.4 passes about
            // 1.167.
            scaleRatio = desireScale / _currentScale;
            if (scaleRatio != 1)
            {                
                body.Scale(scaleRatio, false, true);
                _currentScale = desireScale;
            }
            yield return null;
        }
        // The new baseline and the size-dependent ray offset and eye height all grow in proportion
        // to the pieces applied, so the next grow starts from the enlarged cat.
        _startScale += scaleCurve.keys[scaleCurve.keys.Length - 1].value * _hinkaliCount;
        rayDistance += 0.1f * _hinkaliCount;
        eyesTransform.localPosition += Vector3.up * 0.05f * _hinkaliCount;
	    _hinkaliCount = 0;
        ChangeCatSprite();
        // At seven or more hinkali the tired callout and burp replace the eating callout that
        // EatHinkali skips at exactly seven.
        if (StatisticsManager.Instance.HinkaliCount >= 7)
        {
            catCallout.ShowTiredTextCallout(null);
            _audioSource.PlayOneShot(burpCat);
        }

        // Cleared last, so GrowDown, which waits on this handle, starts only after the baseline
        // has been updated.
        _growUpEnumerator = null;
    }

    void OnCandyCollected(NeededObject id)
    {
        _audioSource.PlayOneShot(yeahSound);
    }

    /// <summary>
    /// Picks the sprite by total hinkali: 1 to 3 small, 4 to 6 medium, 7 or more huge; at 0 the
    /// sprite is left unchanged.
    /// </summary>
    private void ChangeCatSprite()
    {
        if (StatisticsManager.Instance.HinkaliCount > 6)
        {
            CheckCatSprite(catSprite.hugeCat);
        }
        else if (StatisticsManager.Instance.HinkaliCount > 3)
        {
            CheckCatSprite(catSprite.mediumCat);
        }
        else if (StatisticsManager.Instance.HinkaliCount > 0)
        {
            CheckCatSprite(catSprite.smallCat);
        }
    }

    /// <summary>
    /// Reinitialises the material only when the sprite really changes.
    /// </summary>
    private void CheckCatSprite(Sprite sprite)
    {
        if (body.m_Sprite != sprite)
        {
            body.m_Sprite = sprite;
            body.ReInitMaterial();
        }
    }

    /// <summary>
    /// Shrinks the body by one curve step after a lost hinkali, using the same ratio approach as
    /// GrowUp but subtracting the curve from _startScale.
    /// </summary>
    private IEnumerator GrowDown()
    {
        float scaleRatio = 0f;
        _audioSource.PlayOneShot(growUpSound);
        yield return new WaitForSeconds(0.5f);
        // Likewise a grow under way finishes first; the two never drive the scale together.
        while (_growUpEnumerator != null)
        {
            yield return null;
        }
        // While this is set, a newly started GrowUp waits before it touches the scale.
        _growingDown = true;
        _scaleTime = 0f;
        while (_scaleTime <= scaleCurve.keys[scaleCurve.keys.Length - 1].time)
        {
            _scaleTime += Time.deltaTime;
            float desireScale = _startScale - scaleCurve.Evaluate(_scaleTime);
            scaleRatio = desireScale / _currentScale;
            if (scaleRatio != 1f)
            {
                body.Scale(scaleRatio, false, true);
                _currentScale = desireScale;
            }
            yield return null;
        }
        // Exactly one step is undone, with the ray offset reduced by 0.1 and the eyes lowered by
        // 0.05, matching one piece in GrowUp.
        _startScale -= scaleCurve.keys[scaleCurve.keys.Length - 1].value;
        _growingDown = false;
        rayDistance -= 0.1f;
        eyesTransform.localPosition -= Vector3.up * 0.05f;        
        ChangeCatSprite();
        // The handle stays set for three more seconds, so DropHinkali ignores further hits during
        // that time.
        yield return new WaitForSeconds(3.0f);
        _growDownEnumerator = null;
    }

    /// <summary>
    /// The shock callout appears only for zoom triggers that have a target.
    /// </summary>
    private void OnZoomTriggerEnter(ZoomProperty property)
    {
        if (property.zoomTarget == null)
        {
            return;
        }
        catCallout.ShowShockCallout();
    }

    private void OnPushPlayerBackwards(Vector3 force, Vector3 position)
    {
        body.AddForceAtPosition(force, position, ForceMode.Impulse);
    }

    /// <summary>
    /// Force without a position is applied at this object's own position.
    /// </summary>
    private void OnPushPlayerBackwards(Vector3 force)
    {
        OnPushPlayerBackwards(force, transform.position);        
    }

    /// <summary>
    /// Celebrates the level end with a purr, the happy trigger and repeated jump attempts.
    /// </summary>
    private void OnLevelFinish()
    {
        _audioSource.PlayOneShot(mrrrCat);
        _playerAnimator.SetTrigger(_happyHash);
        // Calls OnJumped by name once per second from now until CancelInvoking stops it after five
        // seconds, so the cat hops about five times; each call jumps only if it is on a platform.
        InvokeRepeating("OnJumped", 0f, 1f);
        StartCoroutine(CancelInvoking());
    }

    private IEnumerator CancelInvoking()
    {
        yield return new WaitForSeconds(5f);
        CancelInvoke("OnJumped");
    }

    /// <summary>
    /// A null material restores the default cached in Start.
    /// </summary>
    private void OnChangePhysicalMaterial(PhysicMaterial material)
    {
        if (material == null)
        {
            body.SetPhysicalMaterialToReferencePoints(_defaultPhysicalMaterial);
        }
        else
        {
            body.SetPhysicalMaterialToReferencePoints(material);
        }
    }

    /// <summary>
    /// The chewing trigger always fires; a true value also ends the ready-to-eat pose and plays the
    /// eating sound.
    /// </summary>
    private void OnMushroomFound(bool value)
    {
        _playerAnimator.SetTrigger(_chewingHash);
        _playerAnimator.SetBool(_mushroomHash, value);
        if (value)
        {
            _playerAnimator.SetBool(_readyToEatHash, false);
            _audioSource.PlayOneShot(getEatingCat);
        }
    }

    /// <summary>
    /// Counts the piece and restarts GrowUp, so its closing step includes every piece eaten so far,
    /// then ends the eating pose.
    /// </summary>
    private void EatHinkali()
    {
        _audioSource.PlayOneShot(getEatingCat);
        _hinkaliCount++;

        if (_growUpEnumerator != null)
        {
            StopCoroutine(_growUpEnumerator);
        }
        _growUpEnumerator = GrowUp();
        StartCoroutine(_growUpEnumerator);
        OnCharacterEndEat();

        if (OnHinkaliCollected != null)
        {
            OnHinkaliCollected();
        }
        // The callout and animator value read StatisticsManager after the event has been raised;
        // at exactly seven the eating callout is left out because GrowUp shows the tired one.
        if (StatisticsManager.Instance.HinkaliCount != 7)
        {
            catCallout.ShowEatingCallout();
        }
        _playerAnimator.SetInteger(_hinkaliCountHash, StatisticsManager.Instance.HinkaliCount);
    }

    /// <summary>
    /// Handles collisions with enemies, at most once per minCollisionRepeatTime seconds.
    /// </summary>
    public void OnJellyCollisionEnter(JellySprite.JellyCollision jellyCollision)
    {
        if (Time.time > _lastCollisionTime + minCollisionRepeatTime)
        {
            // Ground enemies always hit the cat: event, callout, possible hinkali drop, then a
            // push along the first contact's normal.
            if (jellyCollision.Collision.gameObject.CompareTag("Enemy"))
            {
                HittedState(null);
                GroundHittedState(jellyCollision.Collision.contacts[0].normal, jellyCollision.Collision.contacts[0].point);
                PlayHittedStateAnimations(false);
                _lastCollisionTime = Time.time;
                return;
            }

            if (jellyCollision.Collision.gameObject.CompareTag("FlyingEnemy"))
            {
                // Jumping into a flying enemy hits it in the cat's direction of travel and bounces
                // the cat back the opposite way; Scary is cleared.
                if (IsJumping)
                {
                    FlyingEnemyBehavior enemy = jellyCollision.Collision.gameObject.GetComponentInParent<FlyingEnemyBehavior>();
                    if (enemy != null)
                    {
                        enemy.HittedState(body.CentralPoint.Body3D.velocity.normalized);
                    }                    
                    body.AddForce(-body.CentralPoint.Body3D.velocity.normalized * 1500f);
                    PlayHittedStateAnimations(true);
                }
                else
                {
                    HittedState(jellyCollision.Collision.transform.GetComponent<FlyingEnemyBehavior>());
                    // Otherwise the cat is pushed sideways away from the contact: a contact left
                    // of the centre pushes right, one on the right pushes left.
                    if (jellyCollision.Collision.contacts[0].point.x < body.CentralPoint.Body3D.position.x)
                    {
                        body.AddForce(Vector3.right * 1700f);
                    }
                    else
                    {
                        body.AddForce(-Vector3.right * 1700f);
                    }
                    PlayHittedStateAnimations(false);
                }
                // Only collisions tagged Enemy or FlyingEnemy start the cooldown.
                _lastCollisionTime = Time.time;
            }
        }
    }

    /// <summary>
    /// Drops at most one hinkali per hit, and none while a shrink or its three-second hold is still
    /// pending or when the total is already 0.
    /// </summary>
    private void DropHinkali()
    {
        if (_growDownEnumerator != null)
        {
            return;
        }
        if (StatisticsManager.Instance.HinkaliCount > 0)
        {
            Instantiate(lostHinlkali, body.CentralPoint.Body3D.position, Quaternion.identity);
            StatisticsManager.Instance.HinkaliCount--;
            _growDownEnumerator = GrowDown();
            StartCoroutine(_growDownEnumerator);
        }
    }

    /// <summary>
    /// enemy is null for ground enemies and the flying enemy's component otherwise.
    /// </summary>
    private void HittedState(FlyingEnemyBehavior enemy = null)
    {
        if (OnPlayerWasHitted != null)
        {
            OnPlayerWasHitted(enemy);
        }
        catCallout.ShowHittedCallout();
        DropHinkali();
    }

    /// <summary>
    /// Scary is cleared only when it was set and disableScary is true; when disableScary is false
    /// it stays as it was.
    /// </summary>
    private void PlayHittedStateAnimations(bool disableScary)
    {
        if (_playerAnimator.GetBool(_scaryHash))
        {
            _playerAnimator.SetBool(_scaryHash, !disableScary);
        }
        _playerAnimator.SetTrigger(_hittedHash);
        _audioSource.PlayOneShot(uhmfCat);
    }

    /// <summary>
    /// An airborne cat gets 3000 along the normal and a grounded one 1700.
    /// </summary>
    private void GroundHittedState(Vector3 normal, Vector3 position)
    {
        if (!IsTouchingPlatform)
        {
            body.AddForceAtPosition(normal * 3000f, position, ForceMode.Force);
            return;
        }
        body.AddForceAtPosition(normal * 1700f, position, ForceMode.Force);
    }

    private void OnPlayerBeginEat(Transform target)
    {
        _playerAnimator.SetBool(_readyToEatHash, true);
        TargetObject = target;
        _audioSource.PlayOneShot(bugCollectSound);
    }

    private void OnCharacterEndEat()
    {
        _playerAnimator.SetTrigger(_chewingHash);
        _playerAnimator.SetBool(_readyToEatHash, false);
        TargetObject = null;
    }

    /// <summary>
    /// The trampoline flag is set without returning, so the same collider can match the checks
    /// below; the other checks each return after a match.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Trampoline"))
        {
            _touchingTrampoline = true;
        }

        if (other.CompareTag("Hinkali"))
        {
            EatHinkali();
            return;
        }

        if (other.CompareTag("EatTrigger"))
        {
            _playerAnimator.SetBool(_readyToEatHash, true);
            TargetObject = other.transform;
            return;
        }

        if (other.CompareTag("Enemy") || other.CompareTag("FlyingEnemy"))
        {
            _playerAnimator.SetBool(_scaryHash, true);
            _audioSource.PlayOneShot(scaryCat[Random.Range(0, scaryCat.Length)]);
            TargetObject = other.transform;
            return;
        }

	    // A crack element takes a hit only when the cat arrives faster than its maxCrackForce.
	    if (other.CompareTag("CrackElement"))
	    {
	        CrackElement crackElement = other.GetComponent<CrackElement>();
	        if (crackElement != null)
	        {
	            if (body.CentralPoint.Body3D.velocity.magnitude > crackElement.maxCrackForce)
	            {
	                crackElement.HitCount++;
	            }
	        }
	        return;
	    }
    }

    /// <summary>
    /// While the cat is inside a Ventik trigger, each physics step pushes it along the trigger's up
    /// direction with mass plus 73, unless the game is paused.
    /// </summary>
    void OnTriggerStay(Collider other)
    {
        if (other.CompareTag("Ventik"))
        {
            if (GameMenuBehaviour.Instance.Paused)
            {
                return;
            }
            body.AddForce(other.transform.up * (body.m_Mass + 73f));
        }
    }

    /// <summary>
    /// Undoes the trampoline, eating and scare states set in OnTriggerEnter.
    /// </summary>
    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Trampoline"))
        {
            _touchingTrampoline = false;
        }

        if (other.CompareTag("EatTrigger"))
        {
            _playerAnimator.SetBool(_readyToEatHash, false);
            TargetObject = null;
            return;
        }

        if (other.CompareTag("Enemy") || other.CompareTag("FlyingEnemy"))
        {
            _playerAnimator.SetBool(_scaryHash, false);
            TargetObject = null;
        }
    }

    /// <summary>
    /// Jumps only from a platform; JumpButtonPressed applies the force once per landing.
    /// </summary>
    public void OnJumped()
    {
        if (IsTouchingPlatform)
        {
            JumpButtonPressed = true;
        }
    }

    /// <summary>
    /// Each state sets its animator bool and shows its callout on entering, or hides it on leaving;
    /// NONE does nothing.
    /// </summary>
    public void PlayAnimation(CatStateTrigger stateTrigger, bool entered, string calloutText = null, Sprite sprite = null, Color color = default(Color))
    {
        switch (stateTrigger)
        {
            case CatStateTrigger.NONE:
                break;
            case CatStateTrigger.HAPPY:
                _playerAnimator.SetBool(_happyHash, entered);
                if (entered)
                {
                    catCallout.ShowHappyTextCallout(calloutText);
                }
                else
                {
                    catCallout.HideCallout();
                }
                break;
            case CatStateTrigger.SADNESS:
                _playerAnimator.SetBool(_sadnessHash, entered);
                if (entered)
                {
                    catCallout.ShowSadnessTextCallout(calloutText);
                }
                else
                {
                    catCallout.HideCallout();
                }
                break;
            case CatStateTrigger.TIRED:
                _playerAnimator.SetBool(_tiredHash, entered);
                if (entered)
                {
                    catCallout.ShowTiredTextCallout(calloutText);
                }
                else
                {
                    catCallout.HideCallout();
                }
                break;
            case CatStateTrigger.AMAZING:
                _playerAnimator.SetBool(_amazingHash, entered);
                if (entered)
                {
                    catCallout.ShowAmazingTextCallout(calloutText);
                }
                else
                {
                    catCallout.HideCallout();
                }
                break;
            // Candy uses the Amazing animation but shows a sprite callout and hides the idle
            // callout on exit.
            case CatStateTrigger.CANDY:
                _playerAnimator.SetBool(_amazingHash, entered);
                if (entered)
                {
                    catCallout.ShowAmazingTextCallout(sprite, color, true);
                }
                else
                {
                    catCallout.HideIdleCallout();
                }
                break;
        }
    }
}
