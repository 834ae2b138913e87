/*
 * Hides the animator's GameObject once the animator exits the attached state.
 */
using UnityEngine;

public class DisablePopUpAchievmentsAnimator : StateMachineBehaviour
{
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {        
        animator.gameObject.SetActive(false);
    }
}
