/*
 * Deactivates the animator's GameObject when the animator exits the attached state.
 */
using UnityEngine;

public class DisableGoldenBag : StateMachineBehaviour
{
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {        
        animator.gameObject.SetActive(false);
    }
}
