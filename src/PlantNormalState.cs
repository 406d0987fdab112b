/*
 * Normal state for a plant with level above zero. It swaps the floor cover for the floor image and
 * fills the coin-making slider. Each frame it pulses the slider's Image between the normal and
 * highlight colors over a one-second cycle. At level zero it returns to Idle, and Exit resets the
 * color to the normal one.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlantNormalState : PlantStateMachine
{
    Slider slider;
    Image image;

    float accDeltaTime = 0f;

    public override void Enter()
    {
        m_currTime = 0f;

        m_owner.floorCover.gameObject.SetActive(false);
        m_owner.floorImage.gameObject.SetActive(true);

        slider = m_owner.sliderCoinMaking;
        // GetComponentInChildren also checks the slider's own GameObject before its children.
        image = slider.GetComponentInChildren<Image>();

        slider.value = 100f;
    }

    public override void Exit()
    {
        m_owner.sliderCoinMaking.GetComponentInChildren<Image>().color = m_owner.sliderNormalColor;
    }

    public override void UpdateFrame()
    {
        if (m_owner.GetPlantData().level == 0)
        {
            m_owner.SetState(PlantStateIndex.Idle);
            return;
        }

        UpdatePower();
    }

    void UpdatePower()
    {
        accDeltaTime += Time.deltaTime;
        // Keeps the phase in [0, 1) so the cycle repeats every second.
        accDeltaTime %= 1.0f;

        // The first half fades toward the highlight and the second half fades back. For example, a
        // phase of 0.25 gives a lerp factor of 0.5 upward, and 0.75 gives (0.75 - 0.5) * 2 = 0.5
        // downward.
        bool isUp = (accDeltaTime < 0.5f);
        if (isUp)
            image.color = Color32.Lerp(m_owner.sliderNormalColor, m_owner.sliderHighlightColor, accDeltaTime * 2.0f);
        else
            image.color = Color32.Lerp(m_owner.sliderHighlightColor, m_owner.sliderNormalColor, (accDeltaTime - 0.5f) * 2.0f);
    }
}
