/*
 * Pushes a jelly body along a spline through pathPoints. The first "Blob" entry stores the body
 * and starts a coroutine that adds force every frame along the path direction. This goes on until
 * the linked ExitTrigger reports the Blob leaving and clears the stored body. Point positions are
 * read once in Start, so moving them later has no effect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class JellyBodyFollowPath : MonoBehaviour
{
    public float duration = 5f;
    public float forcePower = 3000f;

    public Transform[] pathPoints;
    public ExitTrigger exitTrigger;

    private Vector3[] _wrappedPoints;

    private UnityJellySprite _targetBody;

    private void OnEnable()
    {
        // Subscribed only while enabled; exitTrigger must be assigned or this throws.
        exitTrigger.OnTriggerExitCallback += OnTriggerExitCallback;
    }

    private void OnDisable()
    {
        exitTrigger.OnTriggerExitCallback -= OnTriggerExitCallback;
    }

    private void Start()
    {
        Vector3[] points = new Vector3[pathPoints.Length];
        for (int i = 0; i < points.Length; i++)
        {
            points[i] = pathPoints[i].position;
        }
        _wrappedPoints = Spline.Wrap(points);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Blob") && !_targetBody)
        {
            // Entries while a body is pushed start nothing more; the push stops once _targetBody is cleared.
            _targetBody = other.GetComponentInParent<UnityJellySprite>();
            StartCoroutine(StartMoveByPath());
        }
    }

    private IEnumerator StartMoveByPath()
    {
        float timer = 0f;
        // Loops while the body reference is set and not destroyed, ending the frame after the exit
        // callback clears it.
        while (_targetBody)
        {
            timer += Time.deltaTime;
            // The spline parameter is timer / duration; with duration 5, a body 2.5 s in is pushed
            // along the velocity at parameter 0.5. Normalizing keeps the force at forcePower
            // whatever the local speed of the curve.
            _targetBody.AddForce(CRSpline.Velocity(_wrappedPoints, timer / duration).normalized * forcePower);
            yield return null;
        }
    }

    private void OnTriggerExitCallback()
    {
        _targetBody = null;
    }
}
