/*
 * Room state that pulses the floor indicator between its normal and blackout colours on a
 * one-second cycle while the user's total free power is below zero. It switches back to the Normal
 * state as soon as that total reaches zero or more. Exit puts the normal colour back so no
 * half-blended tint remains.
 */
using MassiveNumber;
using UnityEngine;

public class RoomBlackoutState : RoomStateMachine
{
    private float accDeltaTime = 0.0f;

    public override void Enter()
    {
        m_currTime = 0.0f;
    }

    public override void Exit()
    {
        m_owner.floorState.color = m_owner.floorStateNormalColor;
    }
    
    public override void UpdateFrame()
    {
        if (GenericSingleton<GameManager>.instance.userData.totalFreePower >= BigInteger.Zero)
        {
            m_owner.SetState(RoomStateIndex.Normal);

            return;
        }

        accDeltaTime += Time.deltaTime;
        // Wrapping keeps the phase in [0, 1) so the pulse repeats every second; e.g. a phase of
        // 0.9 plus a 0.2 frame becomes 0.1.
        accDeltaTime %= 1.0f;

        UpdateRoom();
    }

    //-----------------------------------
    //매장 정보 UI 세팅
    private void UpdateRoom()
    {
        var floorState = m_owner.floorState;

        // First half-second blends normal to blackout with t = phase*2, second half blends back;
        // e.g. phase 0.75 gives t = 0.5 from blackout toward normal.
        if (accDeltaTime < 0.5f)
        {
            floorState.color = Color32.Lerp(m_owner.floorStateNormalColor, m_owner.floorStateBlackOutColor, accDeltaTime * 2);
        }
        else
        {
            floorState.color = Color32.Lerp(m_owner.floorStateBlackOutColor, m_owner.floorStateNormalColor, (accDeltaTime - 0.5f) * 2);
        }
    }
    //-----------------------------------
}
