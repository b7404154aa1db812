/*
 * Makes a bird switch a Pecking animator flag at random intervals and fly off when a Blob-tagged
 * collider enters its trigger. Start schedules the first switch. After that, LateUpdateMe watches
 * the state on layer 0 and schedules another switch each time that state's short name hash
 * changes, so pecking keeps turning on and off. FlyAway stops that watching and drifts the bird up
 * and sideways in UpdateMe. It also plays the bird's sound and destroys the bird three seconds
 * later.
 */
using UnityEngine;

public class BirdBehavior : Updater
{
    public float flySpeed;
    public float minTimePacking = 0.5f;
    public float maxTimePacking = 3f;

    private Animator _birdAnimator;
    private AnimatorStateInfo _currentState;

    private AudioSource _audioSource;

    private int _peckingHash = Animator.StringToHash("Pecking");
    private int _flyAwayHash = Animator.StringToHash("FlyAway");
    private float _randomPecking;

    protected bool _flyAway;
    protected float _xOffset;

    public bool IsPecking
    {
        get
        {
            return _birdAnimator.GetBool(_peckingHash);
        }
    }

    public virtual void Start()
    {
        _birdAnimator = GetComponent<Animator>();
        // Baseline state that LateUpdateMe compares against to spot a state change.
        _currentState = _birdAnimator.GetCurrentAnimatorStateInfo(0);
        _audioSource = GetComponent<AudioSource>();

        _randomPecking = Random.Range(minTimePacking, maxTimePacking);

        StartCoroutine(BeginPecking(this._randomPecking));
    }

    private void OnEnable()
    {
        UpdateManager.Instance.RegisterUpdater(this, true, false, true);

    }

    private void OnDisable()
    {
        UpdateManager.Instance.UnregisterUpdater(this, true, false, true);
    }

    public override void UpdateMe()
    {
        if(_flyAway)
        {
            // The sideways speed is _xOffset times the x scale, so a bird with a negative x scale
            // drifts the other way. Example: scale 1 and _xOffset 2 move it 2 units per second
            // sideways while it rises at flySpeed.
            transform.Translate(new Vector3(transform.lossyScale.x * _xOffset * Time.deltaTime, flySpeed * Time.deltaTime, 0f));
        }
    }

    public override void LateUpdateMe()
    {
        if(_flyAway)
        {
            // Once flying away, the pecking cycle stops, so no new switches are scheduled.
            return;
        }

        if (_currentState.shortNameHash != _birdAnimator.GetCurrentAnimatorStateInfo(0).shortNameHash)
        {
            // Later delays use a fixed range of 0.5 to 3 seconds rather than minTimePacking and
            // maxTimePacking.
            _randomPecking = Random.Range(0.5f, 3f);

            StartCoroutine(BeginPecking(_randomPecking));

            _currentState = _birdAnimator.GetCurrentAnimatorStateInfo(0);
        }
    }

    private System.Collections.IEnumerator BeginPecking(float delay)
    {
        yield return new WaitForSeconds(delay);

        // Flips the current flag, so each scheduled call alternates between pecking and not
        // pecking.
        _birdAnimator.SetBool(_peckingHash, !IsPecking);
    }

    public void FlyAway()
    {
        _flyAway = true;

        _birdAnimator.SetTrigger(_flyAwayHash);

        _xOffset = Random.Range(1f, 3f);

        _audioSource.Play();

        StartCoroutine(Disable());
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Blob"))
        {
            FlyAway();
        }
    }

    private System.Collections.IEnumerator Disable()
    {
        yield return new WaitForSeconds(3f);

        Destroy(gameObject);
    }
}
