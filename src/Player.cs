/*
 * Moves a CharacterController each frame from horizontal input, jumps, slides on steep ground and
 * a constant downward pull. Grounded state comes from the flags of the previous frame's Move, and
 * OnControllerColliderHit keeps the last contact point as a fallback for the slope check. On
 * ground the velocity is rebuilt every frame; in the air it carries over and only x and extra jump
 * lift change.
 */
using UnityEngine;

[RequireComponent(typeof(CharacterController))]
public class Player : MonoBehaviour {
	
	private CharacterController _controller;
	private Vector3 _moveSpeedDirection;
	public float MoveSpeed = 20f;
	public float SlideLimit = 35f;
	public float SlideSpeed = 10f;
	public float AntiBumpFactor = 1f;
	public float JumpForce = 10f;
	public float JumpTime = 0.1f;
	public float AdditionalJumpForce = 0.1f;
	private float _lastJumpTime = 0.0f;
	private Vector3 _contactPoint;
	private bool _grounded;
	private bool _playerControl;

	// Use this for initialization
	void Start () {
		_controller = GetComponent<CharacterController>();
	}
	
	// Update is called once per frame
	void Update () {
		//controll for character
		float distToGraund = _controller.radius * 1.5f;

		float hor = _playerControl ? Input.GetAxis("Horizontal") : 0;

		if(_grounded) {

			bool sliding = false;

			RaycastHit hit;
			// The ray reaches 1.5 controller radii below the center; on a miss, a ray cast down
			// from just above the last contact point gives the slope.
			if (Physics.Raycast( transform.position, Vector3.down, out hit, distToGraund )){
				if(Vector3.Angle(hit.normal, Vector3.up) > SlideLimit)
					sliding = true;
			} else{
				Physics.Raycast (_contactPoint + Vector3.up, -Vector3.up, out hit);
				if(Vector3.Angle(hit.normal, Vector3.up) > SlideLimit)
					sliding = true;
			}
						

			if(sliding) {
				Vector3 hitNormal = hit.normal;
				// Negating the normal's y and orthonormalizing against it yields a direction
				// running down the slope.
				_moveSpeedDirection = new Vector3(hitNormal.x, -hitNormal.y, hitNormal.z);
				Vector3.OrthoNormalize (ref hitNormal, ref _moveSpeedDirection); 
				_moveSpeedDirection *= SlideSpeed;
				_playerControl = false;
			} else {
				_moveSpeedDirection = new Vector3(hor * MoveSpeed, - AntiBumpFactor, 0);
				_playerControl = true;
			}
			
			// Jumps need more than JumpTime seconds since the last one and no sliding.
			if (Time.time - _lastJumpTime > JumpTime && Input.GetAxis("Jump") > 0 && _playerControl){
				_lastJumpTime = Time.time;
				_moveSpeedDirection.y = JumpForce;
			}
		} else {
			_playerControl = true;

			if (_moveSpeedDirection.y > 0){
				_moveSpeedDirection.y += Input.GetAxis("Jump") * AdditionalJumpForce*Time.deltaTime;
				
			}

			_moveSpeedDirection.x = hor * MoveSpeed;
		}

		_moveSpeedDirection += Vector3.down * 50 * Time.deltaTime;

		CollisionFlags flags = _controller.Move(_moveSpeedDirection*Time.deltaTime);
		_grounded = (flags & CollisionFlags.Below) != 0;

		if((flags & CollisionFlags.Above) != 0){
			// Hitting a ceiling turns vertical speed downward at half its size.
			_moveSpeedDirection.y = - Mathf.Abs(_moveSpeedDirection.y) * 0.5f;
		}
	}

	void OnControllerColliderHit(ControllerColliderHit hit) {
		_contactPoint = hit.point;

	}
}
