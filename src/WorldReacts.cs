/*
 * Plays the SayHello state on the first child Animator when a Blob-tagged collider enters this
 * trigger, logging each step. Objects without an Animator only log.
 */
using UnityEngine;

public class WorldReacts : MonoBehaviour
{
    private Animator _objectAnimator;

    private void Start()
    {
        _objectAnimator = GetComponentInChildren<Animator>();
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Blob"))
        {
            Debug.Log("Saying hello1" + (_objectAnimator != null ? _objectAnimator.name : string.Empty));

            if (_objectAnimator != null)
            {
                Debug.Log("Saying hello2");

                _objectAnimator.Play("SayHello");
            }
        }
    }
}
