/*
 * On leaving the attached state, deactivates the animator's object, then raises FullTutorFinished.
 */
using UnityEngine;

public class DisableFullTutor : StateMachineBehaviour
{
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {        
        animator.gameObject.SetActive(false);
        EventManager.FullTutorFinished();
    }
}
