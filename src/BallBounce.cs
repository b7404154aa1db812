using UnityEngine;

/// <summary>
/// Bouncy ball: the Blob running into it is pushed away from the ball's centre with pushPower.
/// </summary>
public class BallBounce : MonoBehaviour
{
    public static event Callback<Vector3, Vector3> OnPushPlayerBackwards;

    public float pushPower = 3000f;

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Blob"))
        {
            Vector3 direction = other.transform.position - transform.position;
            direction.z = 0f;
            if (OnPushPlayerBackwards != null)
                OnPushPlayerBackwards(direction.normalized * pushPower, other.transform.position);
        }
    }
}
