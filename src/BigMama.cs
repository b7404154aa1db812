/*
 * Spawns copies of enemyPrefab at this object's position every waveDelay seconds while something
 * stays inside the trigger that _reciever reports. It also keeps the animator's Chasing flag and
 * the eyes' target in step with that. Entry starts one spawn coroutine through BeginSpawn(true).
 * Exit clears _spawning, so the loop ends after its current wait and clears _spawnEnemies itself.
 */
using UnityEngine;

public class BigMama : MonoBehaviour
{
    public GameObject enemyPrefab;

    [SerializeField]
    private BlobEyes _blobEyes;

    [SerializeField]
    private Animator _animator;
    private int _chasingHash = Animator.StringToHash("Chasing");

    [SerializeField]
    private TriggerReciever _reciever;

    /// <summary>
    /// Handle to the running spawn loop, or null when none runs, so a new loop can stop an old one.
    /// </summary>
    private System.Collections.IEnumerator _spawnEnemies;
    private bool _spawning;

    public float waveDelay = 2f;

    private void OnEnable()
    {
        _reciever.OnTriggerEnteredTransform += OnTriggerEntered;
        _reciever.OnTriggerExited += OnTriggerExited;
    }

    private void OnDisable()
    {
        _reciever.OnTriggerEnteredTransform -= OnTriggerEntered;
        _reciever.OnTriggerExited -= OnTriggerExited;
        // Deactivation stops the spawn coroutine, so the next entry must start it again.
        _spawning = false;
    }

    private void SpawnEnemies()
    {
        // Re-entering during the old loop's last wait stops that loop here, so only one spawn loop
        // runs at a time.
        if (_spawnEnemies != null)
        {
            StopCoroutine(_spawnEnemies);
        }

        _spawnEnemies = SpawnEnemiesProcess();

        StartCoroutine(_spawnEnemies);
    }

    private System.Collections.IEnumerator SpawnEnemiesProcess()
    {
        while (_spawning)
        {
            // The first enemy appears on the same frame as the entry; later ones follow waveDelay
            // seconds apart.
            Instantiate(enemyPrefab, transform.position, Quaternion.identity);

            yield return new WaitForSeconds(waveDelay);
        }

        _spawnEnemies = null;
    }

    private void BeginSpawn(bool value)
    {
        _spawning = value;

        if (_spawning)
        {
            SpawnEnemies();
        }

        _animator.SetBool(_chasingHash, _spawning);
    }

    private void OnTriggerEntered(Transform target)
    {
        // Further entries while spawning change neither the loop nor the eyes' target.
        if (_spawning)
        {
            return;
        }

        BeginSpawn(true);

        _blobEyes.targetObject = target;
    }

    private void OnTriggerExited()
    {
        BeginSpawn(false);

        _blobEyes.targetObject = null;
    }
}
