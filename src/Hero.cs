using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Mirrors three sliders into public level, attack and block fields that other components read, and
/// shows the current values as text every frame.
/// </summary>
public class Hero : MonoBehaviour
{
    [SerializeField]
    private Text levelText;

    [SerializeField]
    private Text attackText;

    [SerializeField]
    private Text blockText;

    [SerializeField]
    private Slider levelSlider;

    [SerializeField]
    private Slider attackSlider;

    [SerializeField]
    private Slider blockSlider;

    [HideInInspector]
    public int level;

    [HideInInspector]
    public float attack;

    [HideInInspector]
    public float block;

    void Start()
    {
        // The listeners fire only on later changes; the int cast truncates, so a slider at 3.7
        // gives level 3.
        levelSlider.onValueChanged.AddListener(v => level = (int)v);
        attackSlider.onValueChanged.AddListener(v => attack = v);
        blockSlider.onValueChanged.AddListener(v => block = v);

        // Seeding from the current slider positions keeps the fields correct before any slider is
        // moved.
        level = (int)levelSlider.value;
        attack = attackSlider.value;
        block = blockSlider.value;
    }

    void Update()
    {
        levelText.text = "Level: " + level;
        // Two decimal places, so 1.5 shows as 1.50.
        attackText.text = "Attack: " + attack.ToString("0.00");
        blockText.text = "Block: " + block.ToString("0.00");
    }
}
