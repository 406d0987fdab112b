/*
 * Room state for a level-0 room: entering hides the floor image, shows the cover and refreshes the
 * order display, and it moves to Normal once the level rises above zero.
 */
using MassiveNumber;

public class RoomIdleState : RoomStateMachine
{
    public override void Enter()
    {
        m_owner.floorImage.gameObject.SetActive(false);
        m_owner.floorCover.gameObject.SetActive(true);
        m_currTime = 0.0f;
        m_owner.UpdateOrderDisplay();
    }

    public override void Exit()
    {
    }

    public override void UpdateFrame()
    {
        if (m_owner.GetRoomData().level > 0)
        {
            m_owner.SetState(RoomStateIndex.Normal);
            return;
        }
    }
}
