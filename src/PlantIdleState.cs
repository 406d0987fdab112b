/*
 * Idle state for a plant at level zero: it hides the floor image, shows the floor cover, and
 * switches to Normal once the level rises above zero.
 */
using UnityEngine;

public class PlantIdleState : PlantStateMachine
{
    public override void Enter()
    {
        m_owner.floorImage.gameObject.SetActive(false);
        m_owner.floorCover.gameObject.SetActive(true);

        m_currTime = 0f;
    }

    public override void Exit()
    {
    }

    public override void UpdateFrame()
    {
        if (m_owner.GetPlantData().level > 0)
        {
            m_owner.SetState(PlantStateIndex.Normal);
            return;
        }
    }
}
