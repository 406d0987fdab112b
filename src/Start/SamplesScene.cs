/*
 * Builds a sample scene from SceneKit objects. One canvas holds two heroes with damage output, a
 * dice roller and a cooldown button with its effect. Root objects hold formula samples, energy
 * formulas and a scrolling mesh. Formula objects get their expression text through SceneKit.Set,
 * so these strings are the only formula definitions in this scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityEngine.UI.Extensions.Examples;

/// <summary>
/// 에셋 샘플 씬을 코드로 구성: 영웅 두 명과 데미지 계산, 주사위, 필드/ScriptableObject 수식 로그,
/// 에너지 수식, 쿨다운 소프트 마스크, 자동 스크롤러. 수식은 인스펙터에서 입력하듯 넣는다.
/// </summary>
public static class SamplesScene
{
    public static void Build()
    {
        Transform canvas = SceneKit.Obj<Canvas>("Canvas", null).transform;

        // 영웅 두 명의 슬라이더 -> UISample이 매 프레임 데미지 표시
        UISample ui = SceneKit.Obj<UISample>("UISample", canvas);
        // The Text sits on the UISample object itself rather than on a child.
        SceneKit.Set(ui, "text", ui.gameObject.AddComponent<Text>());
        // Each hero gets level, attack and block sliders with paired texts. MyHero starts at level
        // 5, attack 50, block 20; EnemyHero at 3, 40, 10.
        SceneKit.Set(ui, "myHero", BuildHero("MyHero", canvas, 5, 50f, 20f));
        SceneKit.Set(ui, "enemyHero", BuildHero("EnemyHero", canvas, 3, 40f, 10f));
        SceneKit.Set(ui, "damageCalculator", Formula(new DamageCalculator(), "Max(0, myAttack * (1 + (myHeroLevel - enemyHeroLevel) / 10) - enemyBlock)"));

        // 주사위: 버튼 -> DiceRoll.OnRoll
        DiceRoll dice = SceneKit.Obj<DiceRoll>("Dice", canvas);
        SceneKit.Set(dice, "formula", Formula(new DiceRollFormula(), "Random(1, 6) + x"));
        SceneKit.Set(dice, "result", SceneKit.Obj<Text>("Result", dice.transform));
        // The roll button gets a Button added on top of its Image, with DiceRoll.OnRoll as its
        // listener.
        SceneKit.Obj<Image>("RollButton", dice.transform).gameObject.AddComponent<Button>().onClick.AddListener(dice.OnRoll);

        // 쿨다운 버튼과 링 마스크
        CooldownButton cooldown = SceneKit.Obj<Image>("CooldownButton", canvas).gameObject.AddComponent<CooldownButton>();
        GameObject effect = SceneKit.Obj<Image>("CooldownEffect", canvas).gameObject;
        effect.AddComponent<SoftMaskScript>();
        // The effect object holds a reference to the cooldown button created just above.
        effect.AddComponent<CooldownEffect_SAUIM>().cooldown = cooldown;

        // 필드 수식과 ScriptableObject 수식: Start에서 로그
        FieldFormulaUsageSample field = SceneKit.Obj<FieldFormulaUsageSample>("FieldFormulaUsageSample", null);
        // The field sample's arguments are set directly as public members: 1.5f, 2 and 0.25.
        field.f = Formula(new SampleFieldFormula(), "p0 * p1 + p2");
        field.arg1 = 1.5f;
        field.arg2 = 2;
        field.arg3 = 0.25;
        ScriptableObjectFormulaUsageSample asset = SceneKit.Obj<ScriptableObjectFormulaUsageSample>("ScriptableObjectFormulaUsageSample", null);
        asset.f = Formula(ScriptableObject.CreateInstance<SampleFormula>(), "argument1 * argument2 - argument3");
        asset.arg1 = 2.5f;
        asset.arg2 = 4;
        asset.arg3 = 1;

        // 에너지 수식 묶음 (호출 예는 README)
        EnergyTypes energy = SceneKit.Obj<EnergyTypes>("EnergyTypes", null);
        energy.Energy = Formula(new EnergyFormula(), "m * Pow(c, 2)");
        energy.RelativisticEnergy = Formula(new RelativisticEnergyFormula(), "m * Pow(c, 2) / Sqrt(1 - Pow(v / c, 2))");
        energy.KineticEnergy = Formula(new KineticEnergyFormula(), "m * Pow(v, 2) / 2");
        energy.PotentialEnergy = Formula(new PotentialEnergyFormula(), "m * g * ClampHeight(h)");

        // 텍스처가 옆으로 흐르는 배경
        MeshRenderer scroller = SceneKit.Obj<MeshRenderer>("AutoScroller", null);
        // The material is built at run time from the "Unlit/Texture" shader found by name.
        scroller.sharedMaterial = new Material(Shader.Find("Unlit/Texture"));
        scroller.gameObject.AddComponent<AutoScroller>().speed = 0.1f;
    }

    /// <summary>
    /// 인스펙터에 입력한 수식
    /// </summary>
    private static T Formula<T>(T formula, string expression)
    {
        // SceneKit.Set returns the same formula object it was given, after writing its
        // "expression" member.
        return SceneKit.Set(formula, "expression", expression);
    }

    /// <summary>
    /// 레벨(정수 1-10), 공격, 방어(0-100) 슬라이더와 텍스트를 가진 영웅
    /// </summary>
    private static Hero BuildHero(string name, Transform parent, int level, float attack, float block)
    {
        Hero hero = SceneKit.Obj<Hero>(name, parent);
        Stat(hero, "level", "Level", 1f, 10f, level);
        Stat(hero, "attack", "Attack", 0f, 100f, attack);
        Stat(hero, "block", "Block", 0f, 100f, block);
        return hero;
    }

    private static void Stat(Hero hero, string field, string name, float min, float max, float value)
    {
        Slider slider = SceneKit.Obj<Slider>(name + "Slider", hero.transform);
        // Only the level slider is limited to whole numbers; attack and block take fractional
        // values.
        slider.wholeNumbers = field == "level";
        slider.minValue = min;
        slider.maxValue = max;
        slider.value = value;
        SceneKit.Set(hero, field + "Slider", slider);
        SceneKit.Set(hero, field + "Text", SceneKit.Obj<Text>(name + "Text", hero.transform));
    }
}
