/*
 * Walks an enemy along x at a fixed speed and reverses it every moveTime seconds, firing the
 * matching turn trigger. It takes late updates only while enabled; Start caches the child Animator
 * and Rigidbody, applies the center of mass and schedules the flips.
 */
using UnityEngine;

public class GroundEnemyMovement : Updater
{
    public float moveTime;
    public float moveSpeed;
    public bool horizontalMove;
    public Transform centerOfMass;
    private float _gravityYForce;

    private Rigidbody _rigidbody;
    private Animator _animator;

    private int _swapLeftHash = Animator.StringToHash("SwapLeft");
    private int _swapRightHash = Animator.StringToHash("SwapRight");
    public bool movingLeft = true;

    private void OnEnable()
    {
        UpdateManager.Instance.RegisterUpdater(this, lateUpdate:true);
    }

    private void OnDisable()
    {
        UpdateManager.Instance.UnregisterUpdater(this, lateUpdate: true);
    }

    private void Start()
    {
        _animator = GetComponentInChildren<Animator>();
        _rigidbody = GetComponentInChildren<Rigidbody>();
        _rigidbody.centerOfMass = centerOfMass.localPosition;
        if (horizontalMove)
        {
            _gravityYForce = Physics.gravity.y;
        }           
        // FlipEnemy is called by name, so renaming it silently stops the flips.
        InvokeRepeating("FlipEnemy", moveTime, moveTime);
    }

    public override void LateUpdateMe()
    {
        MoveEnemy();
        if (horizontalMove)
        {
            // With horizontalMove set, this adds a force of gravity's y along up, read once in
            // Start; with the usual negative gravity it pushes down.
            _rigidbody.AddForce(Vector3.up * _gravityYForce, ForceMode.Force);
        }            
    }

    private void MoveEnemy()
    {
        transform.position += (movingLeft ? -Vector3.right : Vector3.right) * moveSpeed * Time.deltaTime;
    }

    private void FlipEnemy()
    {
        movingLeft = !movingLeft;
        _animator.SetTrigger(movingLeft ? _swapLeftHash : _swapRightHash);
    }
}
