/*
 * Tests drive a built samples scene through the Boot and UnityHost harness. Each test loads the
 * scene on a new device directory, sends text commands ("set", "click", "show") and advances
 * simulated time, then reads UI text or component state. The energy formula tests go through the
 * Energy property, which loads a new scene on every read. The last test builds a formula directly,
 * without a scene, and checks only the log that Boot.Log captures.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Xunit;

/// <summary>
/// The asset samples scene (`-- samples`): heroes and damage, dice, formula logs, energy formulas, cooldown mask, auto-scroller.
/// </summary>
public class SamplesTests
{
    /// <summary>
    /// UNITY_DATA_DIR is pointed at a new device directory before loading so that each test starts
    /// from its own data. Boot.Log returns the log written while the scene builds and runs its
    /// first step, and FormulaSamplesLogAtStart reads that log.
    /// </summary>
    private static string Load()
    {
        Environment.SetEnvironmentVariable("UNITY_DATA_DIR", Boot.NewDevice());
        return Boot.Log(() => { UnityHost.Load(SamplesScene.Build); UnityHost.Step(); });
    }

    /// <summary>
    /// GameObject.Find returns null for a path it cannot find, so a wrong path fails with a null
    /// reference rather than a failed assertion.
    /// </summary>
    private static string TextOf(string path)
    {
        return GameObject.Find(path).GetComponent<Text>().text;
    }

    /// <summary>
    /// Each read loads a whole new scene, so a test that needs several formulas reads it once into
    /// a local, as PotentialEnergyUsesGAndClampHeight does.
    /// </summary>
    private static EnergyTypes Energy
    {
        get { Load(); return GameObject.Find("EnergyTypes").GetComponent<EnergyTypes>(); }
    }

    [Fact]
    public void HeroSlidersSetStatsAndDamage()
    {
        Load();
        // This is the damage shown before any slider moves.
        Assert.Equal("Damage=50.00", TextOf("Canvas/UISample"));
        // These assertions expect Boot.Do to reply with an empty string when a command succeeds.
        Assert.Equal("", Boot.Do("set Canvas/MyHero/AttackSlider 80"));
        Assert.Equal("", Boot.Do("set Canvas/EnemyHero/LevelSlider 8"));
        // One frame lets the labels and the damage recompute from the new slider values.
        UnityHost.Step();
        Assert.Equal("Attack: 80.00", TextOf("Canvas/MyHero/AttackText"));
        Assert.Equal("Level: 8", TextOf("Canvas/EnemyHero/LevelText"));
        Assert.Equal("Damage=46.00", TextOf("Canvas/UISample"));
    }

    [Fact]
    public void DiceButtonWritesRoll()
    {
        Load();
        // Seeding Unity's generator makes the roll repeatable, yet the test checks only the 1 to 6
        // range.
        UnityEngine.Random.InitState(7);
        Assert.Equal("", Boot.Do("click Canvas/Dice/RollButton"));
        // int.Parse throws if the label is not a plain integer, which also fails the test.
        int rolled = int.Parse(TextOf("Canvas/Dice/Result"));
        Assert.InRange(rolled, 1, 6);
    }

    [Fact]
    public void FormulaSamplesLogAtStart()
    {
        // Load returns the first frame's log, which is where the formula samples write their
        // results.
        string log = Load();
        Assert.Contains("p0 * p1 + p2= 3", log);
        Assert.Contains("argument1 * argument2 - argument3= 9", log);
    }

    [Fact]
    public void CooldownButtonDrivesMaskCutOff()
    {
        Load();
        SoftMaskScript mask = GameObject.Find("Canvas/CooldownEffect").GetComponent<SoftMaskScript>();
        Assert.Equal(1f, mask.CutOff);
        Assert.Equal("", Boot.Do("click Canvas/CooldownButton"));
        // Two seconds into the cooldown the cutoff is expected near 0.4, and the range allows for
        // frame timing.
        UnityHost.Advance(2f);
        Assert.InRange(mask.CutOff, 0.35f, 0.45f);
        // "show" replies with the object's state, and here that state must include a _CutOff value
        // below 1.
        Assert.Contains("_CutOff=0.", Boot.Do("show Canvas/CooldownEffect"));
        // Four more seconds (six in all) take the cutoff back to 1.
        UnityHost.Advance(4f);
        Assert.Equal(1f, mask.CutOff);
    }

    [Fact]
    public void AutoScrollerMovesTextureOffset()
    {
        Load();
        UnityHost.Advance(2f);
        Vector2 offset = GameObject.Find("AutoScroller").GetComponent<Renderer>().material.GetTextureOffset("_MainTex");
        // The third argument is the decimal precision of the comparison: 0.2 after two seconds.
        Assert.Equal(0.2f, offset.x, 2);
    }

    [Fact]
    public void EnergyFormula()
    {
        Assert.Equal(18f, Energy.Energy.Get(2f, 3f), 3);
    }

    [Fact]
    public void RelativisticEnergyFormula()
    {
        Assert.Equal(125f, Energy.RelativisticEnergy.Get(1f, 10f, 6f), 3);
    }

    [Fact]
    public void KineticEnergyFormula()
    {
        Assert.Equal(9f, Energy.KineticEnergy.Get(2f, 3f), 3);
    }

    [Fact]
    public void PotentialEnergyUsesGAndClampHeight()
    {
        PotentialEnergyFormula potential = Energy.PotentialEnergy;
        Assert.Equal(196f, potential.Get(2f, 10f), 3);
        // A negative height gives 0 rather than a negative energy.
        Assert.Equal(0f, potential.Get(2f, -5f));
    }

    [Fact]
    public void FormulaThatDoesNotParseLogsOnceAndGivesZero()
    {
        // The unclosed call cannot be parsed.
        DiceRollFormula broken = new DiceRollFormula { Expression = "Random(1, " };
        // Both variables start at 1 so that a 0 afterwards proves Get returned it.
        int first = 1, second = 1;
        string log = Boot.Log(() => { first = broken.Get(0); second = broken.Get(0); });
        Assert.Equal(0, first);
        Assert.Equal(0, second);
        // Two Get calls give exactly one non-empty log line, so the failure is reported once and
        // not on every call.
        Assert.Single(log.Split('\n', StringSplitOptions.RemoveEmptyEntries));
        Assert.Contains("cannot evaluate \"Random(1, \"", log);
    }
}
