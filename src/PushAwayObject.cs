/*
 * On a "Blob" entry, plays the punch sound and the "PushAway" animator state. PushAwayBody raises
 * the static push event with the object's up direction scaled by pushPower.
 */
using UnityEngine;

public class PushAwayObject : MonoBehaviour 
{
    public float pushPower = 3000f;

    public AudioClip punchSound;

    private Animator _animator;
    private AudioSource _audio;

    public static event Callback<Vector3> OnPushAway;

    private void Start ()
    {
        _animator = GetComponent<Animator>();
        _audio = GetComponent<AudioSource>();
    }

    public void PushAwayBody()
    {
        // With pushPower 3000 and an unrotated object, subscribers receive (0, 3000, 0).
        if (OnPushAway != null)
            OnPushAway(transform.up * pushPower);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Blob"))
        {
            _audio.PlayOneShot(punchSound);
            _animator.Play("PushAway");
        }
    }
}
