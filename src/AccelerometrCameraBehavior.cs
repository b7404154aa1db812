/*
 * Moves the main camera away from its starting position according to device tilt. Tilt is measured
 * against the acceleration read in Start, so the way the device is held at that moment counts as
 * neutral.
 */
using UnityEngine;

public class AccelerometrCameraBehavior : MonoBehaviour {

    public float offsetX = 2;
    public float offsetY = 2;
    public float speed = 10;
    protected Camera _camera;

    private Vector3 _startPosition = Vector3.zero;
    private float _rotationX;
    private float _rotationY;

    // accelerometer start vectors.
    private float _startRotationX;
    private float _startRotationY;

    public virtual void Start () {
        _camera = Camera.main;
        _camera.transparencySortMode = TransparencySortMode.Orthographic;
        _startPosition = _camera.transform.position;
        _startRotationX = Input.acceleration.x;
        _startRotationY = Input.acceleration.y;
    }

    private void Update () {
        // compute camera offsets (Level design restriction).
        _rotationX += (Input.acceleration.y - _startRotationY) * Time.deltaTime * speed;
        _rotationX = Mathf.Clamp(_rotationX, -offsetY, offsetY);
        _rotationY += (Input.acceleration.x - _startRotationX) * Time.deltaTime * speed;
        _rotationY = Mathf.Clamp(_rotationY, -offsetX, offsetX);
        // update position.
        _camera.transform.position = _startPosition + new Vector3(_rotationY, _rotationX, 0);
    }

}
