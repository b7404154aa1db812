/*
 * Plays the assigned clip on this object's AudioSource at random intervals for as long as the
 * coroutine runs.
 */
using UnityEngine;
using System.Collections;

public class RandomSound : MonoBehaviour 
{
    private AudioSource _audio;
    public AudioClip punchSound;

	// Use this for initialization
	void Start () 
    {
        _audio = GetComponent<AudioSource>();
        _audio.clip = punchSound;
	    StartCoroutine(PlaySound());
	}

    IEnumerator PlaySound()
    {
        while (true)
        {
            yield return new WaitForSeconds(Random.Range(5f, 10));

            if (!_audio.isPlaying)
                _audio.Play();

            // Waits out the clip plus one second before the next random pause of 5 to 10 seconds
            // begins.
            yield return new WaitForSeconds(punchSound.length + 1);
        }
    }
}
