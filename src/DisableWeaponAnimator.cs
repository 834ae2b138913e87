/*
 * Turns off the animator's GameObject when its attached state is exited.
 */
using UnityEngine;

public class DisableWeaponAnimator : StateMachineBehaviour
{
	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
		animator.gameObject.SetActive(false);
	}
}
