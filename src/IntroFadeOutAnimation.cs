/*
 * When its animator state exits, it clears the turnOffTutorial flag on GameManager and deactivates
 * the animated object itself.
 */
using UnityEngine;

public class IntroFadeOutAnimation : StateMachineBehaviour
{
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
		GenericSingleton<GameManager>.instance.turnOffTutorial = false;
		animator.gameObject.SetActive(false);
	}
}
