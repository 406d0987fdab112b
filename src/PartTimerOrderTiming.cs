/*
 * Clears the animator's isActive bool whenever the state holding this behaviour exits.
 */
using UnityEngine;

public class PartTimerOrderTiming: StateMachineBehaviour
{
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetBool("isActive", false);
    }
}
