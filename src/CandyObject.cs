using UnityEngine;

/// <summary>
/// Needed object (candy) lying in a level. The Blob takes it once, reporting its id, and it is gone.
/// </summary>
public class CandyObject : MonoBehaviour
{
    public static event Callback<NeededObject> OnCandyCollected;

    public NeededObject id;

    private bool _collected;

    private void OnTriggerEnter(Collider other)
    {
        // Destroy takes effect at the end of the frame, so the flag stops a second count.
        if (!_collected && other.CompareTag("Blob"))
        {
            _collected = true;
            if (OnCandyCollected != null) OnCandyCollected(id);
            Destroy(gameObject);
        }
    }
}
