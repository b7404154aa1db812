/*
 * Tilts the level by turning an angle into a sideways gravity component and a matching camera
 * roll. The CurAngle setter does the work: it clamps to ±rotationAngle, rewrites Physics.gravity
 * and rotates the main camera. UpdateMe, driven by UpdateManager while enabled, moves the angle in
 * one of three ways: from left/right flags set by GameMenuBehaviour callbacks, from the
 * accelerometer, or back toward the start. MushroomBehavior's effect inverts the directions.
 */
using UnityEngine;

public class WorldHandle : Updater 
{
    public static event Callback<Vector2> OnGravityChanged;

    public float rotationAngle = 30;
    public float rotationSpeed;
    public float accelerationRotationSpeed = 1;
    public float backToStartRotationSpeed;
    public float gravityForce = -20.81f;
    /// <summary>
    /// Scales only the sideways part of gravity.
    /// </summary>
    [Range(1f, 2)]
    public float gravityCoef = 1;

    private float _curAngle;
    private static WorldHandle _instance;

    private Vector3 _startAngle; 
    private bool _toTheLeft;
    private bool _toTheRight;
    private bool _mushroomEffect;
    private bool _rotateToStart;
    /// <summary>
    /// Converts the accelerometer x reading into degrees before the setter clamps to rotationAngle.
    /// </summary>
    private float maxAngle = 100;


    public float CurAngle 
    {
        get { return _curAngle; }
        private set 
        {
            if (_curAngle != value)
            {
                _curAngle = value;
                _curAngle = Mathf.Clamp(_curAngle, -rotationAngle, rotationAngle);

                // Example: at 30° with coef 1, tan is about 0.577, so the direction is (-0.577,
                // 1). With the default force, gravity becomes about (12.01, -20.81, 0).
                Vector2 gravityDirection = new Vector2(gravityCoef * -Mathf.Tan(_curAngle * Mathf.Deg2Rad), 1);

                Physics.gravity = gravityForce * gravityDirection;

                // In accelerometer mode the camera follows _accAngle, which is kept within ±3°,
                // not the gravity angle.
                if (AccelerometerInput)
                    Camera.main.transform.eulerAngles = _startAngle + Vector3.forward * _accAngle;
                else
                    Camera.main.transform.eulerAngles = _startAngle + Vector3.forward * _curAngle;
            }
        }
    }

    public static WorldHandle Instance
    {
        get { return _instance; }
    }    

    public bool AccelerometerInput
    {
        get { return GameSettingsManager.Instance.IsAccelerometerInput; }
    }

    private void Awake()
    {
        // A second instance destroys its own GameObject, and the first stays as Instance.
        if (_instance != null)
        {
            Destroy(gameObject);
            return;                          
        }                   

        _instance = this;
    }

    private void OnEnable()
    {
        // Starts from straight gravity, (0, -20.81, 0) by default, before any tilt.
        Physics.gravity = Vector3.up * gravityForce;
        GameMenuBehaviour.ToTheLeftCallback += RotateToLeft;
        GameMenuBehaviour.ToTheRightCallback += RotateToRight;
        MushroomBehavior.OnMushroomEffect += OnMushroomFound;

        UpdateManager.Instance.RegisterUpdater(this, true);
    }     

    private void OnDisable()
    {
        GameMenuBehaviour.ToTheLeftCallback -= RotateToLeft;
        GameMenuBehaviour.ToTheRightCallback -= RotateToRight;
        MushroomBehavior.OnMushroomEffect -= OnMushroomFound;

        UpdateManager.Instance.UnregisterUpdater(this, true);
    }

    private void OnMushroomFound(bool value)
    {
        _mushroomEffect = value;

        // When the effect starts, the held direction is sent again so the rotate methods map it to
        // the opposite flag. When the effect ends, the opposite flag is sent so it maps back.
        // Example: holding left, the effect sets _toTheRight, and at its end RotateToLeft sets
        // _toTheLeft again.
        if (_mushroomEffect)
        {
            if (_toTheLeft)
                RotateToLeft(true);
            else if (_toTheRight)
                RotateToRight(true);
        }
        else
        {   
            if (_toTheRight)
                RotateToLeft(true);
            else if (_toTheLeft)
                RotateToRight(true);
        }
    }

    private float _accX;
    private float _accAngle;

    public void UpdateControls(bool rotate)
    {
        _rotateToStart = rotate;
        _toTheRight = _toTheLeft = false;
    }

	void Start()
	{	    
	    // The start rotation is the base of every camera roll, and its z is the target for the
	    // return to start.
	    _startAngle = transform.eulerAngles;
	}

    public override void UpdateMe()
    {
        if (GameMenuBehaviour.Instance.Paused ||
            !GameMenuBehaviour.Instance.IsLevelStarted ||
            !GameSettingsManager.Instance.IsControlsSelected)
            return;

        // Returning to start is checked before the cut-scene test, so the return still completes
        // during cut scenes.
        if (_rotateToStart)
        {
            _toTheRight = _toTheLeft = false;

            if (Mathf.Abs(CurAngle - _startAngle.z) > 0.5f)
            {
                // Steps toward zero at backToStartRotationSpeed degrees per second. For example,
                // 10° at speed 20 and 0.02 s per frame gives 9.6°.
                CurAngle = CurAngle > 0 ? CurAngle - backToStartRotationSpeed * Time.deltaTime :
                                        CurAngle + backToStartRotationSpeed * Time.deltaTime;
            }
            else
            {
                CurAngle = 0;
                _rotateToStart = false;
            }  

            return;
        }

        if (GameMenuBehaviour.Instance.IsCutScene)
            return;

        if (AccelerometerInput)
        {
            // Subtracting _accX makes that reading the neutral position, and the mushroom effect
            // flips the sign.
            float tilt = (Input.acceleration.x - _accX) * (_mushroomEffect ? -1 : 1);

            // For example, a tilt of 0.2 gives 20°, and anything past rotationAngle is clamped by
            // the setter.
            CurAngle = tilt * maxAngle;                        
            _accAngle += tilt * maxAngle * Time.deltaTime * accelerationRotationSpeed;            
            _accAngle = Mathf.Clamp(_accAngle, -3, 3);
            return;
        }

        // With more than two touches the flags are ignored, and holding both directions cancels
        // out.
        if (Input.touchCount <= 2)
        {
            if (_toTheLeft && _toTheRight)
                return;

            if (_toTheLeft)
                CurAngle -= rotationSpeed * Time.deltaTime;

            if (_toTheRight)
                CurAngle += rotationSpeed * Time.deltaTime;

            return;
        }        
    }

    void RotateToRight(bool value)
    {                    
        if (_rotateToStart)
            _rotateToStart = false; 

        // Under the mushroom effect, a right press drives the left flag. In the old control system
        // a press clears the flag it is not setting, so only one direction is held at a time. In
        // the new system both can stay set, which UpdateMe treats as no rotation.
        if (_mushroomEffect)
        {
            if (!GameSettingsManager.Instance.IsNewControlSystemInput && _toTheRight)
                _toTheRight = false;
            _toTheLeft = value;
        }
        else
        {
            if (!GameSettingsManager.Instance.IsNewControlSystemInput && _toTheLeft)
                _toTheLeft = false;
            _toTheRight = value;
        }
    }

    void RotateToLeft(bool value)
    {
        if (_rotateToStart)
            _rotateToStart = false;

        // Mirrors RotateToRight with the directions swapped.
        if (_mushroomEffect)
        {
            if (!GameSettingsManager.Instance.IsNewControlSystemInput && _toTheLeft)
                _toTheLeft = false;
            _toTheRight = value;
        }
        else
        {
            if (!GameSettingsManager.Instance.IsNewControlSystemInput && _toTheRight)
                _toTheRight = false;
            _toTheLeft = value;
        }
    }

    void CheckRightLeftRotation(bool value1, bool value2, bool setValue)
    {
        if (value1)
            value1 = false;
        value2 = setValue;
    }
}
