/*
 * On leaving the attached state, reports the animator's transform through
 * EventManager.FinishAnimation.
 */
using UnityEngine;

public class MeshPointsFinish : StateMachineBehaviour
{
	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {        
        EventManager.FinishAnimation(animator.transform);
    }
}
