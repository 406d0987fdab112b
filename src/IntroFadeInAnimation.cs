/*
 * Animator state behaviour: when its state exits, it finds MainMenu on the root object of the
 * DialogManager and selects the Home menu.
 */
using UnityEngine;

public class IntroFadeInAnimation : StateMachineBehaviour
{
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
		// 인트로 끝나면 메인메뉴를 띄운다.
		(GenericSingleton<DialogManager>.instance.transform.root.GetComponent<MainMenu>()).SelectMenu(MainMenu.EMainMenu.Home);
	}
}
