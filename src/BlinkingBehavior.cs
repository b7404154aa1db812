/*
 * Each entry into the attached state picks a fresh 2 to 3 second countdown. Once it reaches zero,
 * the Blinking trigger is set every frame.
 */
using UnityEngine;

public class BlinkingBehavior : StateMachineBehaviour {

    int _noBlinkingTagHash = Animator.StringToHash("NoBlinking");
    int _blinkingTriggerHash = Animator.StringToHash("Blinking");
    private float _timeInterval = 0;
    public override void OnStateEnter ( Animator animator, AnimatorStateInfo stateInfo, int layerIndex ) {
        _timeInterval = Random.Range(2f, 3f);
    }

    public override void OnStateUpdate ( Animator animator, AnimatorStateInfo stateInfo, int layerIndex ) {
        // While layer 0's current state is tagged NoBlinking, the countdown is frozen and no
        // trigger is set.
        if ( animator.GetCurrentAnimatorStateInfo(0).tagHash != _noBlinkingTagHash ) {
            if ( _timeInterval > 0f ) {
                _timeInterval -= Time.deltaTime;
            } else {
                animator.SetTrigger(_blinkingTriggerHash);
            }
        }
    }
}
