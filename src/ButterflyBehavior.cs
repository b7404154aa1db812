/*
 * Butterfly variant of TestBeeBehavior that moves at a constant movementSpeed toward random points
 * around its start position, instead of using SmoothDamp. Its child Animation object starts hidden
 * and is shown after a random delay of up to one second, both on Start and whenever the object is
 * enabled again.
 */
using UnityEngine;
using System.Collections;

public class ButterflyBehavior : TestBeeBehavior
{
    private Animation _butterflyAnimation;
    public float movementSpeed = 2f;

    private void Awake()
    {
        _butterflyAnimation = GetComponentInChildren<Animation>();

        // Hidden here so that EnableAnimator can reveal it after a delay, which lets nearby
        // butterflies start flapping at different moments.
        _butterflyAnimation.gameObject.SetActive(false);
    }

    public override void OnEnable()
    {
        base.OnEnable();
        
        StartCoroutine(EnableAnimator());
    }
    public override void OnDisable()
    {
        base.OnDisable();
        
        _butterflyAnimation.gameObject.SetActive(false);
    }

    public override void Start()
    {
        base.Start();
        
        StartCoroutine(EnableAnimator());
    }

    private IEnumerator EnableAnimator()
    {
        yield return new WaitForSeconds(Random.value);

        _butterflyAnimation.gameObject.SetActive(true);
    }

    public override void LateUpdateMe()
    {
        // A new target is picked when the time runs out or when the butterfly is within 0.1 units
        // of the current point. Example: at movementSpeed 2 and 60 fps it covers about 0.033 units
        // per frame.
        if(flyDuration > 0f && Vector3.Distance(transform.position, startPosition + TargetPos) >= 0.1f)
        {
            flyDuration -= Time.deltaTime;

            transform.position = Vector3.MoveTowards(transform.position, startPosition + TargetPos, movementSpeed * Time.deltaTime);
        }
        else
        {
            flyDuration = Random.Range(minFlyDuration, maxFlyDuration);
            TargetPos = Random.insideUnitCircle * flyRadius;
        }
    }
}
