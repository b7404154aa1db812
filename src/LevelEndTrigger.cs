/*
 * Runs the level-end effects when an object tagged Blob reaches the trigger. It plays the end
 * sound and the Animation and switches on each child after its own random delay. It then raises
 * the static OnLevelEnd event and disables the BoxCollider, so the end fires once.
 */
using System;
using System.Collections;
using UnityEngine;

public class LevelEndTrigger : MonoBehaviour
{
    private AudioSource _audio;

    public AudioClip endSound;

    private Animation _animation;

    public static event Callback OnLevelEnd;

    private void Start()
    {
        this._audio = base.GetComponent<AudioSource>();
        this._animation = base.GetComponent<Animation>();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Blob"))
        {
            this.LevelEnd();
            if (LevelEndTrigger.OnLevelEnd != null)
            {
                LevelEndTrigger.OnLevelEnd();
            }
            base.GetComponent<BoxCollider>().enabled = false;
        }
    }

    private void LevelEnd()
    {
        for (int i = 0; i < base.transform.childCount; i++)
        {
            base.StartCoroutine(this.EnableParticles(base.transform.GetChild(i).gameObject));
        }
        this._audio.PlayOneShot(this.endSound);
        this._animation.Play();
    }

    private IEnumerator EnableParticles(GameObject obj)
    {
        // Random.value lies between 0 and 1, so the children switch on staggered within the first
        // second.
        yield return new WaitForSeconds(UnityEngine.Random.value);
        obj.SetActive(true);
    }
}
