/*
 * Raises the static camera-shake event with true when a "Blob" collider enters and false when it
 * leaves; with no subscribers nothing happens.
 */
using UnityEngine;

public class CameraAnimationTrigger : MonoBehaviour {
    public static event Callback<bool> OnCameraShakeCallback;

    private void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.CompareTag("Blob") && OnCameraShakeCallback != null)
            OnCameraShakeCallback(true);
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.CompareTag("Blob") && OnCameraShakeCallback != null)
            OnCameraShakeCallback(false);
    }
}
