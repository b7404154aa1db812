/*
 * Raises an instance event when a "Blob" collider leaves; the required BoxCollider gives it a
 * volume to leave.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class ExitTrigger : MonoBehaviour
{
    public event Callback OnTriggerExitCallback;

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Blob") && OnTriggerExitCallback != null)
        {
            OnTriggerExitCallback();
        }
    }
}
