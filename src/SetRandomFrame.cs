/*
 * On state entry, sets the animator float frame to a random value from 0.00 to 0.99.
 */
using UnityEngine;

public class SetRandomFrame : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetFloat("frame", Random.Range(0,100)*0.01f);
    }
}
