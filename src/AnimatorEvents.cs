/*
 * Raises OnStateFinished when the animator leaves the state this behaviour is attached to, if
 * anyone subscribed.
 */
using UnityEngine;

public class AnimatorEvents : StateMachineBehaviour {

    public event Callback OnStateStarted;
    public event Callback OnStateFinished;

    public override void OnStateExit ( Animator animator, AnimatorStateInfo stateInfo, int layerIndex ) {
        if ( OnStateFinished != null ) {
            OnStateFinished();
        }
    }
}
