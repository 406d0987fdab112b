using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Every frame, recomputes damage from the two heroes' current slider-driven stats and shows it to
/// two decimals.
/// </summary>
public class UISample : MonoBehaviour
{
    [SerializeField]
    private Text text;

    [SerializeField]
    private DamageCalculator damageCalculator;

    [SerializeField]
    private Hero myHero;

    [SerializeField]
    private Hero enemyHero;

    void Update()
    {
        text.text = "Damage=" + damageCalculator.Calc(myHero, enemyHero).ToString("0.00");
    }
}
