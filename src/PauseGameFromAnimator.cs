/*
 * Raises OnPauseGame from an animator state, on entry when pause is set and otherwise on exit. It
 * can also deactivate the animated object on exit.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PauseGameFromAnimator : StateMachineBehaviour {

    public static event Callback OnPauseGame;

    public bool pause;

    public bool disableOnExit;

    public override void OnStateEnter ( Animator animator, AnimatorStateInfo stateInfo, int layerIndex ) {
        if ( pause && OnPauseGame != null ) {
            OnPauseGame();
        }
    }

    public override void OnStateExit ( Animator animator, AnimatorStateInfo stateInfo, int layerIndex ) {
        if ( !pause && OnPauseGame != null ) {
            OnPauseGame();
        }
        if ( disableOnExit ) {
            // Deactivation follows the event, so handlers still see the object active.
            animator.gameObject.SetActive(false);
        }
    }

}
