/*
 * Room state that, while the room's level is above zero, pulses two things on one shared
 * one-second cycle: the order slider's image between its normal and highlight colours, and the
 * floor indicator between its normal and complain colours. When the level returns to zero it moves
 * to the Idle state. Exit restores both normal colours so leaving mid-pulse leaves no tint behind.
 */
using MassiveNumber;
using UnityEngine;
using UnityEngine.UI;

public class RoomComplainState : RoomStateMachine
{
    private float accDeltaTime = 0.0f;

    public override void Enter()
    {
        m_currTime = 0.0f;
    }

    public override void Exit()
    {
        // Uses the same lookup as UpdateSlider, so the same Image that was tinted is the one
        // restored.
        m_owner.sliderOrder.GetComponentInChildren<Image>().color = m_owner.sliderOrderNormalColor;
        m_owner.floorState.color = m_owner.floorStateNormalColor;
    }
    
    public override void UpdateFrame()
    {
        if (m_owner.GetRoomData().level == 0)
        {
            m_owner.SetState(RoomStateIndex.Idle);
            return;
        }

        accDeltaTime += Time.deltaTime;
        // Phase wraps into [0, 1); both UpdateSlider and UpdateRoom read it, so the slider and
        // floor pulses stay in step.
        accDeltaTime %= 1.0f;

        this.UpdateSlider();
        UpdateRoom();
    }

    private void UpdateSlider()
    {
        //-----------------------------------
        //슬라이더 색 변경
        var slider = m_owner.sliderOrder;
        // GetComponentInChildren searches the slider's own object first and then its children; the
        // first Image found is the one tinted.
        var image = slider.GetComponentInChildren<Image>();

        // t runs 0 to 1 over each half-second: normal to highlight first, then back; e.g. phase
        // 0.25 gives t = 0.5 toward highlight, phase 0.75 gives t = 0.5 back toward normal.
        if (accDeltaTime < 0.5f)
        {
            image.color = Color32.Lerp(m_owner.sliderOrderNormalColor, m_owner.sliderOrderHighlightColor, accDeltaTime * 2);
        }
        else
        {
            image.color = Color32.Lerp(m_owner.sliderOrderHighlightColor, m_owner.sliderOrderNormalColor, (accDeltaTime - 0.5f) * 2);
        }
        //-----------------------------------        
    }

    //-----------------------------------
    //매장 정보 UI 세팅
    private void UpdateRoom()
    {
        var floorState = m_owner.floorState;

        // Same half-cycle split as the slider, using the complain colour for the floor indicator.
        if (accDeltaTime < 0.5f)
        {
            floorState.color = Color32.Lerp(m_owner.floorStateNormalColor, m_owner.floorStateComplainColor, accDeltaTime * 2);
        }
        else
        {
            floorState.color = Color32.Lerp(m_owner.floorStateComplainColor, m_owner.floorStateNormalColor, (accDeltaTime - 0.5f) * 2);
        }
    }
    //-----------------------------------
}
