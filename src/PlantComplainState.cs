using UnityEngine;
using UnityEngine.UI;

public class PlantComplainState : PlantStateMachine
{
    Color oriColor;
    Color oriRoomColor;
    bool isUp2;

    public override void Enter()
    {
        m_currTime = 0f;

        oriRoomColor = m_owner.floorImage.color;
    }

    public override void Exit()
    {
        m_owner.floorImage.color = oriRoomColor;
    }

    public override void UpdateFrame()
    {
        if (m_owner.GetPlantData().level == 0)
        {
            m_owner.SetState(PlantStateIndex.Idle);
            return;
        }

        UpdatePlant();
    }

    void UpdatePlant()
    {
        Image floorImage = m_owner.floorImage;
        float color = 0.01f;

        if (isUp2)
        {
            if ((floorImage.color.a + color) < 0.4f)
            {
                floorImage.color = new Color(floorImage.color.r, floorImage.color.g, floorImage.color.b, floorImage.color.a + color);
            }
            else
            {
                isUp2 = (isUp2) ? false : true;
            }
        }
        else
        {
            if ((floorImage.color.a - color) > 0f)
            {
                floorImage.color = new Color(floorImage.color.r, floorImage.color.g, floorImage.color.b, floorImage.color.a - color);
            }
            else
            {
                isUp2 = (isUp2) ? false : true;
            }
        }
    }
}
