/*
 * On exit from the attached state, deactivates the animator's own GameObject.
 */
using UnityEngine;

public class DisablePopUpGachaWindow : StateMachineBehaviour
{
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {        
        animator.gameObject.SetActive(false);
    }
}
