/*
 * Deactivates the animator's GameObject as the animator leaves the attached state.
 */
using UnityEngine;

public class DisableAnimatorGameObject : StateMachineBehaviour
{
	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
		animator.gameObject.SetActive(false);
	}
}
