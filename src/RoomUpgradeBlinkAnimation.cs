/*
 * Clears the Room_Fx_Play animator flag when the animator state it is attached to exits.
 */
using UnityEngine;

public class RoomUpgradeBlinkAnimation : StateMachineBehaviour
{
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetBool("Room_Fx_Play", false);
    }
}
