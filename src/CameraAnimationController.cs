/*
 * Passes camera-shake notifications from CameraAnimationTrigger's static event to the "Shaking"
 * bool of this object's Animator.
 */
using UnityEngine;

public class CameraAnimationController : MonoBehaviour {
    private Animator _cameraAnimator;
    private int _shakingHash = Animator.StringToHash("Shaking");

    private void OnEnable() {
        CameraAnimationTrigger.OnCameraShakeCallback += OnCameraShakeCallback;
    }

    private void Start() {
        _cameraAnimator = GetComponent<Animator>();
    }

    /// <summary>
    /// Unsubscribing keeps the static event from calling a disabled controller.
    /// </summary>
    private void OnDisable() {
        CameraAnimationTrigger.OnCameraShakeCallback -= OnCameraShakeCallback;
    }

    private void OnCameraShakeCallback(bool value) {
        _cameraAnimator.SetBool(_shakingHash, value);
    }
}
