/*
 * When a collider tagged "Blob" enters, this tells that object's parent PlayerBehaviour to start
 * an animation with the configured state, callout text, sprite and colour. It also starts an
 * optional level element's Animation. Leaving the trigger, or destroying it, sends the same call
 * with the flag cleared. The _animate flag is shared between the trigger callbacks and the
 * coroutine, and the coroutine keeps the element animating until the flag drops.
 */
using System.Collections;
using UnityEngine;

public class AnimationTrigger : MonoBehaviour
{
    public CatStateTrigger stateTrigger = CatStateTrigger.NONE;
    public string calloutText;
    public Sprite sprite;
    public Color color;
    public GameObject lvlElement;

    private bool _animate;
    private IEnumerator _animateElement;
    private PlayerBehaviour _player;

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Blob"))
        {
            _animate = true;
            // The player is looked up on the collider's parent, so the "Blob" collider must sit on
            // a child of the PlayerBehaviour object.
            _player = other.transform.parent.GetComponent<PlayerBehaviour>();
            _player.PlayAnimation(stateTrigger, _animate, calloutText, sprite, color);
            PlayLvlElementAnimation();
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Blob"))
            OnDestroy();
    }

    /// <summary>
    /// _player stays null until a Blob has entered, so nothing is sent to a player before then.
    /// </summary>
    private void OnDestroy()
    {
        _animate = false;
        if (_player != null)
            _player.PlayAnimation(stateTrigger, _animate, calloutText, sprite, color);
    }

    private void PlayLvlElementAnimation()
    {
        if (lvlElement == null) return;
        Animation anim = lvlElement.GetComponent<Animation>();
        // Only one coroutine runs at a time. A re-entry while it runs only sets _animate again,
        // and the running loop carries on.
        if (_animateElement == null)
        {
            _animateElement = WaitAnimationPlay(anim);
            StartCoroutine(_animateElement);
        }
    }

    private IEnumerator WaitAnimationPlay(Animation anim)
    {
        anim.Play();
        while (_animate)
        {
            // Waits one full cycle before checking the flag again. A 1.5 s ping-pong clip waits 3
            // s, so after an exit the element stops at the end of a cycle.
            yield return new WaitForSeconds((anim.clip.wrapMode == WrapMode.PingPong) ? 2f * anim.clip.length : anim.clip.length);
        }
        anim.Stop();
        // Clearing the handle lets the next entry start a new coroutine.
        _animateElement = null;
    }
}
