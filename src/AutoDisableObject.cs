/*
 * When the animator leaves a state, this handles the start panel specially. Otherwise it removes
 * the animated object by destroying it or its parent, or by deactivating it.
 */
using UnityEngine;

public class AutoDisableObject : StateMachineBehaviour {

    public bool destroyObject;
    public bool destroyParent;

    int _startPanelTagHash = Animator.StringToHash("StartPanel");

    public static event Callback OnStartPanelDeactivated;

    public override void OnStateExit ( Animator animator, AnimatorStateInfo stateInfo, int layerIndex ) {
        // A state tagged StartPanel only raises OnStartPanelDeactivated and, when no controls are
        // selected, stops the animator; the destroy flags are ignored for it.
        if ( stateInfo.tagHash == _startPanelTagHash ) {
            if ( OnStartPanelDeactivated != null )
                OnStartPanelDeactivated();
            
            if ( !GameSettingsManager.Instance.IsControlsSelected ) {
                animator.enabled = false;
            }

            return;
        }

        if ( destroyParent ) {
            Destroy(animator.transform.parent.gameObject);
            return;
        }

        if ( destroyObject ) {
            Destroy(animator.gameObject);
        } else {
            animator.gameObject.SetActive(false);
        }
    }
}
