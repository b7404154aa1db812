using UnityEngine;

/// <summary>
/// Bug that wanders around its start point. When the Blob enters its trigger the bug flies into the
/// cat's mouth over eatTime, is counted and disappears.
/// </summary>
public class LevelBugMove : Updater
{
    public static event Callback<Transform> OnCharacterBeginEat;
    public static event Callback OnCharacterEndEat;
    public static event Callback OnBugCollected;

    public float moveSpeed = 1f;
    public float moveRadius = 1f;
    public float eatTime = 0.3f;

    private Vector3 _startPosition;
    private Vector3 _targetPos;
    private Transform _eater;
    private Vector3 _eatStart;
    private float _eatTimer;

    private void OnEnable()
    {
        UpdateManager.Instance.RegisterUpdater(this, true, false, false);
    }

    private void OnDisable()
    {
        UpdateManager.Instance.UnregisterUpdater(this, true, false, false);
    }

    private void Start()
    {
        _startPosition = transform.position;
        _targetPos = _startPosition;
    }

    public override void UpdateMe()
    {
        if (_eater != null)
        {
            _eatTimer += Time.deltaTime;
            transform.position = Vector3.Lerp(_eatStart, _eater.position, Mathf.Clamp01(_eatTimer / eatTime));
            if (_eatTimer >= eatTime)
            {
                Collected();
            }
            return;
        }

        // A new random point within moveRadius is picked each time the last one is reached.
        if (Vector3.Distance(transform.position, _targetPos) < 0.05f)
        {
            _targetPos = _startPosition + (Vector3)(Random.insideUnitCircle * moveRadius);
        }
        transform.position = Vector3.MoveTowards(transform.position, _targetPos, moveSpeed * Time.deltaTime);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (_eater == null && other.CompareTag("Blob"))
        {
            _eater = other.transform;
            _eatStart = transform.position;
            _eatTimer = 0f;
            if (OnCharacterBeginEat != null) OnCharacterBeginEat(transform);
        }
    }

    private void Collected()
    {
        _eater = null;
        if (OnBugCollected != null) OnBugCollected();
        if (OnCharacterEndEat != null) OnCharacterEndEat();
        Destroy(gameObject);
    }
}
