/*
 * On state entry, sets the integer parameter random to a value from minRange up to, but excluding,
 * maxRange.
 */
using UnityEngine;

public class SetRandomNextStage : StateMachineBehaviour
{
    [SerializeField]
    private int minRange;

    [SerializeField]
    private int maxRange;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetInteger("random", Random.Range(minRange,maxRange));
    }
}
