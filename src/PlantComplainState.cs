/*
 * Pulses the alpha of the owner's floor image while the plant's level is above zero, and switches
 * to Idle once the level drops to zero. Enter saves the floor color and Exit restores it, so the
 * pulse ends at the color the image had on entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlantComplainState : PlantStateMachine
{
    Color oriColor;
    Color oriFloorColor;
    /// <summary>
    /// Pulse direction. It starts false, so the first frames fade out. Enter does not reset it, so
    /// re-entering resumes the last direction.
    /// </summary>
    bool isUp;

    public override void Enter()
    {
        m_currTime = 0f;

        oriFloorColor = m_owner.floorImage.color;
    }

    public override void Exit()
    {
        m_owner.floorImage.color = oriFloorColor;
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
        float alphaStep = 0.01f;

        if (isUp)
        {
            if ((floorImage.color.a + alphaStep) < 0.4f)
            {
                floorImage.color = new Color(floorImage.color.r, floorImage.color.g, floorImage.color.b, floorImage.color.a + alphaStep);
            }
            else
            {
                // The direction flips instead of stepping past a bound. For example, alpha 0.395
                // plus 0.01 gives 0.405, which is not below 0.4, so that frame only turns the
                // pulse downward.
                isUp = (isUp) ? false : true;
            }
        }
        else
        {
            if ((floorImage.color.a - alphaStep) > 0f)
            {
                floorImage.color = new Color(floorImage.color.r, floorImage.color.g, floorImage.color.b, floorImage.color.a - alphaStep);
            }
            else
            {
                isUp = (isUp) ? false : true;
            }
        }
    }
}
