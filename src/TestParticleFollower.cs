/*
 * Each UpdateManager update moves the object along pathPoints at speed; it is registered for
 * updates only while enabled, and after the last point it jumps straight back to the first instead
 * of travelling there.
 */
using UnityEngine;

/// <summary>
/// Carries its particle system along pathPoints at speed, starting again from the first point after
/// the last.
/// </summary>
public class TestParticleFollower : Updater
{
    public Transform[] pathPoints;
    public float speed = 2f;

    private int _index;

    private void OnEnable()
    {
        UpdateManager.Instance.RegisterUpdater(this, true, false, false);
    }

    private void OnDisable()
    {
        UpdateManager.Instance.UnregisterUpdater(this, true, false, false);
    }

    private void Start()
    {
        // pathPoints needs at least one entry, or indexing it here throws.
        transform.position = pathPoints[0].position;
    }

    public override void UpdateMe()
    {
        transform.position = Vector3.MoveTowards(transform.position, pathPoints[_index].position, speed * Time.deltaTime);
        // Exact equality works because MoveTowards returns the target itself once it is within one
        // step.
        if (transform.position == pathPoints[_index].position)
        {
            _index++;
            if (_index == pathPoints.Length)
            {
                _index = 0;
                transform.position = pathPoints[0].position;
            }
        }
    }
}
