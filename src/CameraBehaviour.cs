using UnityEngine;

/// <summary>
/// The level camera. It follows the player; a CameraZoomTrigger with a target sends it to that
/// target for zoomTime (a tap ends it early where allowed), then raises OnZoomTimerEnd and returns
/// to the player. A trigger without a target only changes the field of view until its exit.
/// Zoom time and moves use unscaled time, since the cut scene slows the game down.
/// </summary>
public class CameraBehaviour : Updater
{
    public static event Callback OnZoomTimerEnd;

    /// <summary>
    /// Followed transform; the PlayerBehaviour's object when left empty.
    /// </summary>
    public Transform target;
    public float followSpeed = 3f;

    private Camera _camera;
    private float _startFOV;
    private float _targetFOV;
    private float _fovSpeed;

    private ZoomProperty _zoom;
    private float _zoomTimer;

    private void Awake()
    {
        _camera = GetComponentInChildren<Camera>();
        _startFOV = _targetFOV = _camera.fieldOfView;
        _fovSpeed = followSpeed;
    }

    private void OnEnable()
    {
        CameraZoomTrigger.OnZoomTriggerEnter += OnZoomTriggerEnter;
        CameraZoomTrigger.OnZoomTriggerExit += OnZoomTriggerExit;
        GameMenuBehaviour.OnCutSceneTapSubmitted += OnCutSceneTapSubmitted;
        UpdateManager.Instance.RegisterUpdater(this, false, false, true);
    }

    private void OnDisable()
    {
        CameraZoomTrigger.OnZoomTriggerEnter -= OnZoomTriggerEnter;
        CameraZoomTrigger.OnZoomTriggerExit -= OnZoomTriggerExit;
        GameMenuBehaviour.OnCutSceneTapSubmitted -= OnCutSceneTapSubmitted;
        UpdateManager.Instance.UnregisterUpdater(this, false, false, true);
    }

    private void Start()
    {
        if (target == null)
        {
            target = FindObjectOfType<PlayerBehaviour>().transform;
        }
    }

    public override void LateUpdateMe()
    {
        if (GameMenuBehaviour.Instance.Paused)
        {
            return;
        }
        float dt = Time.unscaledDeltaTime;

        if (_zoom != null)
        {
            MoveTo(_zoom.zoomTarget.transform.position, _zoom.zoomSpeed * dt);
            _zoomTimer -= dt;
            if (_zoomTimer <= 0f)
            {
                EndZoom();
            }
        }
        else
        {
            MoveTo(target.position, followSpeed * dt);
        }
        _camera.fieldOfView = Mathf.Lerp(_camera.fieldOfView, _targetFOV, _fovSpeed * dt);
    }

    private void MoveTo(Vector3 destination, float t)
    {
        // Only x and y follow; the camera keeps its depth.
        destination.z = transform.position.z;
        transform.position = Vector3.Lerp(transform.position, destination, t);
    }

    private void OnZoomTriggerEnter(ZoomProperty property)
    {
        _targetFOV = property.zoomFOV;
        _fovSpeed = property.zoomSpeed;
        if (property.zoomTarget != null)
        {
            _zoom = property;
            _zoomTimer = property.zoomTime;
        }
    }

    private void OnZoomTriggerExit()
    {
        _targetFOV = _startFOV;
    }

    private void OnCutSceneTapSubmitted()
    {
        if (_zoom != null && _zoom.canSkipByTap)
        {
            EndZoom();
        }
    }

    private void EndZoom()
    {
        _zoom = null;
        _targetFOV = _startFOV;
        if (OnZoomTimerEnd != null) OnZoomTimerEnd();
    }
}
