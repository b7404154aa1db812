/*
 * Switches off the animator and loads the MainMenu scene as soon as the attached state exits.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
public class LoadMainMenu : StateMachineBehaviour {

    public override void OnStateExit ( Animator animator, AnimatorStateInfo stateInfo, int layerIndex ) {
        animator.enabled = false;
        SceneManager.LoadScene("MainMenu");
    }
}
