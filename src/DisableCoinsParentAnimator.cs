/*
 * On leaving the attached state, deactivates the animator's parent object, which must exist.
 */
using UnityEngine;

public class DisableCoinsParentAnimator : StateMachineBehaviour
{
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.transform.parent.gameObject.SetActive(false);
    }
}
