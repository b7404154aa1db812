/*
 * Drives a flying enemy that waits at its spawn point, chases a Blob-tagged collider while it is
 * inside the detection sphere, and returns home when the Blob leaves. Hits come in through
 * HittedState, and each one raises HitCount. A hit short of maxHitCount drops the enemy under
 * gravity for one second before ReturnNonHittedState lifts it again. The final hit runs DieState,
 * and the next Platform collision destroys the enemy with a particle effect. When PlayerBehaviour
 * reports that this enemy hit the player, MoveBackwards pushes it away for 0.3 seconds, and
 * LateUpdateMe stays idle until that push ends.
 */
using UnityEngine;

public class FlyingEnemyBehavior : Updater
{
    public Transform dieParticle;
    public SphereCollider mainCollider;
    public LayerMask layer;

    private BlobEyes _blobEyes;

    public static event Callback OnEnemyDied;

    private int _hitCount;

    public int maxHitCount = 1;

    private bool _isTargetDetected;
    private Vector3 _startPos;
    private bool _facingRight = true;
    private Animator enemyAnimator;

    private Rigidbody _rigidbody;
    private int dieHash = Animator.StringToHash("Die");
    private int chasingHash = Animator.StringToHash("Chasing");

    private SphereCollider _detectCollider;

    private Vector3 _targetPos = Vector3.zero;

    private System.Collections.IEnumerator _moveBackwards;

    private int HitCount
    {
        get { return _hitCount; }
        set
        {
            // Hits that land while gravity is on, whether the enemy is knocked down or dead, are
            // ignored. Example: with maxHitCount 3, the first hit sets the count to 1 and
            // schedules recovery after one second, and a second hit inside that second is dropped.
            if (_rigidbody.useGravity)
            {
                return;
            }

            if (_hitCount != value)
            {
                _hitCount = value;

                // With maxHitCount 1, the first hit goes straight to DieState and skips the timed
                // fall.
                if (_hitCount == maxHitCount)
                {
                    DieState();
                }
                else
                {
                    UseGravity(true);

                    // Invoke finds ReturnNonHittedState by its name, so renaming that method stops
                    // the recovery.
                    Invoke("ReturnNonHittedState", 1f);
                }
            }
        }
    }

    public bool IsTargetDetected
    {
        get { return _isTargetDetected; }
        set
        {
            if (_isTargetDetected != value)
            {
                _isTargetDetected = value;

                enemyAnimator.SetBool(chasingHash, _isTargetDetected);
            }
        }
    }

    private bool IsDead
    {
        get
        {
            // IsDead turns true in the same call that runs DieState, because both read the same
            // count.
            return HitCount == maxHitCount;
        }
    }

    public Vector3 TargetPos
    {
        get { return _targetPos; }
        set
        {
            // The enemy flips only when the target changes and lies on the side it is not facing.
            if (_targetPos != value)
            {
                _targetPos = value;

                //-inverting or non-inverting
                if (_targetPos.x < transform.position.x && _facingRight)
                {
                    FlipHorizontally();
                }
                else if (_targetPos.x > transform.position.x && !_facingRight)
                {
                    FlipHorizontally();
                }
            }
        }
    }

    private void OnEnable()
    {
        PlayerBehaviour.OnPlayerWasHitted += OnPlayerWasHitted;
        UpdateManager.Instance.RegisterUpdater(this, false, false, true);
    }

    private void OnDisable()
    {
        PlayerBehaviour.OnPlayerWasHitted -= OnPlayerWasHitted;
        UpdateManager.Instance.UnregisterUpdater(this, false, false, true);
    }

    private void OnPlayerWasHitted(FlyingEnemyBehavior enemy)
    {
        if (enemy == null)
        {
            return;
        }

        // Every enemy receives this event, but only the enemy passed in backs off, and only while
        // chasing. A new hit restarts the 0.3 second push instead of adding a second one.
        if (IsTargetDetected && enemy.Equals(this))
        {
            if (_moveBackwards != null)
            {
                StopCoroutine(_moveBackwards);
            }

            _moveBackwards = MoveBackwards();

            StartCoroutine(_moveBackwards);
        }
    }

    private System.Collections.IEnumerator MoveBackwards()
    {
        float time = 0.3f;
        // The direction is taken once at the start, and the enemy moves opposite to it at 5 units
        // per second.
        var dir = (TargetPos - transform.position).normalized;

        while (time > 0f)
        {
            if (IsDead)
            {
                yield break;
            }

            time -= Time.deltaTime;

            // dir.y becomes sin(time*5) clamped to zero or below, so -dir never points down: the
            // enemy rises or stays level while backing off.
            dir.y = Mathf.Sin(Time.time * 5f);

            if (dir.y > 0f)
            {
                dir.y = 0f;
            }

            transform.Translate(-dir * Time.deltaTime * 5f);

            yield return null;
        }

        // Clearing the handle lets LateUpdateMe resume steering.
        _moveBackwards = null;
    }

    private void Awake()
    {
        // Home and the first target are both the spawn position, so the enemy starts idle without
        // flipping.
        _startPos = TargetPos = transform.position;

        enemyAnimator = GetComponentInChildren<Animator>();

        _rigidbody = GetComponent<Rigidbody>();

        _detectCollider = GetComponent<SphereCollider>();

        _blobEyes = GetComponentInChildren<BlobEyes>();
    }

    public override void LateUpdateMe()
    {
        // This early return also skips the ground check and the velocity reset below, so a dead
        // enemy keeps falling under gravity until it hits a Platform.
        if (IsDead  || transform.position == TargetPos || _moveBackwards != null)
        {
            return;
        }

        // While gravity is on after a hit, the enemy does not steer; only the ground check and the
        // velocity reset run.
        if (!_rigidbody.useGravity)
        {
            if (IsTargetDetected)
            {
                //moving to player
                transform.position += (TargetPos - transform.position).normalized * Time.deltaTime * 5f;
            }
            else
            {
                // On the way home the enemy moves at 5 units per second and snaps onto the start
                // point once within 0.1 units, and from then on the early return above keeps it
                // idle.
                if (TargetPos == _startPos)
                {
                    if (Vector3.Distance(transform.position, TargetPos) > 0.1f)
                    {
                        transform.position += (TargetPos - transform.position).normalized * Time.deltaTime * 5f;
                    }
                    else
                    {
                        transform.position = TargetPos;
                    }
                }
            }
        }

        RaycastHit hit;

        // The ray starts one unit along +z and points down for the y scale plus the main
        // collider's radius. While it hits the layer, the Lerp lifts the enemy by 2 * deltaTime
        // units per frame, about 2 units per second.
        if (Physics.Raycast(transform.position + Vector3.forward, -Vector3.up, out hit, transform.localScale.y + mainCollider.radius, layer))
        {
            transform.position = Vector3.Lerp(transform.position, transform.position + Vector3.up, 2f * Time.deltaTime);
        }

        // Cleared each active frame so that the enemy moves only through the position changes
        // above, not through built-up physics velocity.
        _rigidbody.velocity = Vector3.zero;
    }

    public void HittedState(Vector3 direction)
    {
        HitCount++;

        // Only x and y of the direction are used, scaled by 10 as an instant velocity change. The
        // push is applied even when the HitCount setter ignored the hit.
        _rigidbody.AddForce(new Vector2(direction.x, direction.y) * 10f, ForceMode.VelocityChange);
    }

    private void ReturnNonHittedState()
    {
        UseGravity(false);
    }

    private void UseGravity(bool value)
    {
        _rigidbody.useGravity = value;
    }

    private void DieState()
    {
        // The main collider's object moves to layer 11 and the detection sphere is turned off, so
        // the enemy stops sensing the Blob while it falls.
        mainCollider.transform.gameObject.layer = 11;

        _detectCollider.enabled = false;

        enemyAnimator.SetTrigger(dieHash);
      
        UseGravity(true);

        // Raised only once per enemy, because gravity then stays on and the HitCount setter
        // ignores all later hits.
        if (OnEnemyDied != null)
        {
            OnEnemyDied();
        }
    }

    private void Die()
    {
        Instantiate(dieParticle, transform.position, Quaternion.identity);
      
        Destroy(transform.gameObject);
    }

    private void OnTriggerEnter(Collider other)
    {
        // All three trigger handlers ignore the Blob once the enemy is dead.
        if (HitCount != maxHitCount && other.CompareTag("Blob"))
        {
            IsTargetDetected = true;
            TargetPos = other.transform.position;

            _blobEyes.targetObject = other.transform;
        }
    }

    private void OnTriggerStay(Collider other)
    {
        if (HitCount != maxHitCount && other.CompareTag("Blob"))
        {
            IsTargetDetected = true;
            TargetPos = other.transform.position;
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (HitCount == maxHitCount)
        {
            if (collision.gameObject.CompareTag("Platform"))
            {
                Die();
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (HitCount != maxHitCount && other.CompareTag("Blob"))
        {
            IsTargetDetected = false;
            // When the Blob leaves, the enemy turns back toward its spawn point and clears its
            // eyes' target.
            TargetPos = _startPos;

            _blobEyes.targetObject = null;
        }
    }

    private void FlipHorizontally()
    {
        _facingRight = !_facingRight;

        var scale = transform.localScale;

        scale.x *= -1f;

        transform.localScale = scale;
    }
}
