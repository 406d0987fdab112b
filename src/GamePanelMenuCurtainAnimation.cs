using UnityEngine;

/// <summary>
/// 커튼 애니메이션 상태에 따라 방/식물 패널 층 이동을 처리
/// </summary>
public class GamePanelMenuCurtainAnimation : StateMachineBehaviour
{
    /// <summary>
    /// 상태 진입 시 방/식물 패널 층 이동
    /// </summary>
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (animator.GetBool("isDown"))
        {
            GenericSingleton<GameManager>.instance.gamePanelMenu.DownToSection();          
        } 
        else if(animator.GetBool("isUp"))
        {
            GenericSingleton<GameManager>.instance.gamePanelMenu.UpToSection();         
        }        
    }

    /// <summary>
    /// 상태 종료 시 이동 플래그를 false 로 초기화
    /// </summary>
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetBool("isDown", false);
        animator.SetBool("isUp", false);
    }
}
