/*
 * Forwards Blob-tagged trigger contacts to instance events for whoever holds a reference to this
 * component. On entry, one of two events fires, chosen by sendTransform. The object then
 * deactivates itself unless disableObject is cleared.
 */
using UnityEngine;

public class TriggerReciever : MonoBehaviour
{
    public bool sendTransform;

    public bool disableObject = true;

    public event Callback OnTriggerEntered;

    public event Callback<Transform> OnTriggerEnteredTransform;

    public event Callback OnTriggerExited;

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Blob"))
        {
            // With sendTransform set, only OnTriggerEnteredTransform fires and receives the Blob's
            // transform. Otherwise only the parameterless OnTriggerEntered fires.
            if (this.sendTransform)
            {
                if (this.OnTriggerEnteredTransform != null)
                {
                    this.OnTriggerEnteredTransform(other.transform);
                }
            }
            else if (this.OnTriggerEntered != null)
            {
                this.OnTriggerEntered();
            }
            // disableObject defaults to true, which makes the trigger fire once.
            if (this.disableObject)
            {
                base.gameObject.SetActive(false);
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Blob") && this.OnTriggerExited != null)
        {
            this.OnTriggerExited();
        }
    }
}
