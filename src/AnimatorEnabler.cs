/*
 * Staggers the start of child animations. Awake switches off every Animator and legacy Animation
 * found under this object, including on itself. Each time the object is enabled, one coroutine per
 * component turns that component back on after its own random delay.
 */
using System.Collections;
using UnityEngine;

public class AnimatorEnabler : MonoBehaviour {

    public float waitForAnimation;
    private Animator[] _animators;
    private Animation[] _animations;

    private void Awake () {
        _animators = GetComponentsInChildren<Animator>();
        _animations = GetComponentsInChildren<Animation>();

        if ( _animators != null && _animators.Length != 0 ) {
            for ( int i = 0; i < _animators.Length; i++ ) {
                _animators[i].enabled = false;
            }
        }

        if ( _animations != null && _animations.Length != 0 ) {
            for ( int i = 0; i < _animations.Length; i++ ) {
                _animations[i].enabled = false;
            }
        }
    }

    private void OnEnable () {
        if ( _animators != null && _animators.Length != 0 ) {
            for ( int i = 0; i < _animators.Length; i++ ) {
                // Disabling the object stops these coroutines, so a component whose delay has not
                // passed stays off until the next enable starts a fresh delay.
                StartCoroutine(EnableAnimator(_animators[i]));
            }
        }

        if ( _animations != null && _animations.Length != 0 ) {
            for ( int i = 0; i < _animations.Length; i++ ) {
                StartCoroutine(EnableAnimation(_animations[i]));
            }
        }
    }

    private IEnumerator EnableAnimator ( Animator animator ) {
        // With waitForAnimation 2 the delay falls between 0.3 and 2 seconds.
        yield return new WaitForSeconds(Random.Range(0.3f, waitForAnimation));
        if ( animator != null ) {
            animator.enabled = true;
        }
    }

    private IEnumerator EnableAnimation ( Animation animation ) {
        yield return new WaitForSeconds(Random.Range(0.3f, waitForAnimation));
        if ( animation != null ) {
            animation.enabled = true;
        }
    }

}
