/*
 * Makes an insect hover around its starting position. Start picks a random uniform scale, stores
 * the start point and chooses a first target. LateUpdateMe eases toward startPosition + TargetPos
 * with SmoothDamp until flyDuration runs out, then picks a new random duration and a new offset
 * inside a circle of radius flyRadius. TargetPos holds that offset relative to startPosition.
 * Setting it flips the x scale so the insect faces the side the new point lies on.
 */
using UnityEngine;

public class TestBeeBehavior : Updater
{
    public float minFlyDuration;
    public float maxFlyDuration;

    public float minScale;
    public float maxScale;

    protected float flyDuration;

    public float flyRadius = 1f;

    public float smoothTime = 0.5f;

    public bool facingRight = false;

    protected Vector3 startPosition = Vector3.zero;
    /// <summary>
    /// Velocity that SmoothDamp carries from frame to frame; it keeps the motion smooth across
    /// target changes.
    /// </summary>
    private Vector3 _speed = Vector3.zero;
    private Vector3 _targetPos = Vector3.zero;

    //Moving
    public Vector3 TargetPos
    {
        get
        {
            return _targetPos;
        }
        set
        {
            if (_targetPos != value)
            {
                _targetPos = value;

                // Compares the world x of the target, offset plus startPosition, with the current
                // x. Example: start x 4, offset x -0.5 and current x 4.2 give 3.5 < 4.2, so an
                // insect facing right flips.
                if(_targetPos.x + startPosition.x < transform.position.x && facingRight)
                {
                    FlipHorizontally();
                }
                else if (_targetPos.x + startPosition.x > transform.position.x && !facingRight)
                {
                    FlipHorizontally();
                }
            }
        }
    }

    public virtual void OnEnable()
    {
        UpdateManager.Instance.RegisterUpdater(this, false, false, true);
    }

    public virtual void OnDisable()
    {
        UpdateManager.Instance.UnregisterUpdater(this, false, false, true);
    }

    public virtual void Start()
    {
        // The random scale is set before the first flip; a flip only negates x and keeps the size.
        transform.localScale = Vector3.one * Random.Range(minScale, maxScale);
        // startPosition has to be set before TargetPos below, because the setter uses it to decide
        // the flip.
        startPosition = transform.position;

        flyDuration = Random.Range(minFlyDuration, maxFlyDuration);
        // insideUnitCircle is two-dimensional, so the offset's z is 0 and the insect stays in the
        // depth plane it started in.
        TargetPos = Random.insideUnitCircle * flyRadius;
    }

    public override void LateUpdateMe()
    {
        if (flyDuration > 0f)
        {
            flyDuration -= Time.deltaTime;

            transform.position = Vector3.SmoothDamp(transform.position, startPosition + TargetPos, ref _speed, smoothTime);
        }
        else
        {
            flyDuration = Random.Range(minFlyDuration, maxFlyDuration);
            TargetPos = Random.insideUnitCircle * flyRadius;
        }
    }

    private void FlipHorizontally()
    {
        facingRight = !facingRight;

        var scale = transform.localScale;

        scale.x *= -1f;

        transform.localScale = scale;
    }
}
