/*
 * On entering the state, RandomAnim is reset to -1 and a random wait is picked. Once the wait runs
 * out, RandomAnim gets a random index every frame until the state is left.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenuCat : StateMachineBehaviour {

    public int animCount = 2;
    public float minInterval = 1;
    public float maxInterval = 4;

    private int _randomAnimHash = Animator.StringToHash("RandomAnim");
    private float _waitTime;

    public override void OnStateEnter ( Animator animator, AnimatorStateInfo stateInfo, int layerIndex ) {
        animator.SetInteger(_randomAnimHash, -1);
        _waitTime = Random.Range(minInterval, maxInterval);
    }

    public override void OnStateUpdate ( Animator animator, AnimatorStateInfo stateInfo, int layerIndex ) {

        if ( _waitTime > 0 ) {
            _waitTime -= Time.deltaTime;
        } else {
            _waitTime = 0;
            // The int overload excludes its upper bound, so animCount 2 yields 0 or 1.
            animator.SetInteger(_randomAnimHash, Random.Range(0, animCount));
        }
    }
}
