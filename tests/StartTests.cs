/*
 * Checks data loading and start-up: localization text read from code page 949 data with quoted
 * commas, CSV rows shorter than their header, decimals read regardless of the current culture, and
 * the main screen's starting currencies. Each test boots the game with Boot.Start, except the
 * short-row test, which calls fgCSVReader directly against a temporary resources folder.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void LabelsComeFromTheCodePage949DataWithQuotedCommas()
    {
        Boot.Start();

        // Localization.csv: Dialog_Intro_1,"안녕하세요, 사장님! /-/ ..." read by fgCSVReader through LocalizationManager
        Assert.StartsWith("안녕하세요, 사장님!", GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Dialog_Intro_1"));
    }

    [Fact]
    public void ARowWithFewerFieldsThanTheHeaderLeavesTheRestEmpty()
    {
        string resources = Boot.NewDevice();
        Directory.CreateDirectory(Path.Combine(resources, "Data"));
        // The second data row has only one field, so its B value must come out empty.
        File.WriteAllText(Path.Combine(resources, "Data", "Rows.csv"), "A,B\n1,2\n3\n");
        // The shipped resources path is saved here and restored in finally so that later tests
        // load the real data.
        string shipped = Environment.GetEnvironmentVariable("UNITY_RESOURCES");
        List<string> rows = new List<string>();
        Environment.SetEnvironmentVariable("UNITY_RESOURCES", resources);
        try
        {
            fgCSVReader.LoadFromResourceFile("Data/Rows", Encoding.UTF8, items => rows.Add(items["A"] + "|" + items["B"]));
        }
        finally
        {
            Environment.SetEnvironmentVariable("UNITY_RESOURCES", shipped);
        }
        // "3|" shows that the missing field reads as an empty string rather than throwing.
        Assert.Equal(new[] { "1|2", "3|" }, rows);
    }

    [Fact]
    public void DataDecimalsReadTheSameOnADeviceWhoseLocaleWritesADecimalComma()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        // German formatting uses a decimal comma, so parsing that followed the current culture
        // would misread 0.5; only the boot runs under it.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Boot.Start();
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
        // The data's 0.5 and 1.1 show up scaled by 100 in these fields.
        Assert.Equal(50f, Boot.User.GetRoomData(1).roomConceptData.orderOutputRate_);     // RoomConcept 업무발생확률 0.5
        Assert.Equal(110f, Boot.User.partTimerLevelConcepts[2].ratio_, 3);               // PartTimerLevelConcept Ratio 1.1
    }
}

public class MainScreenTests
{
    [Fact]
    public void StartGoesFromSplashThroughLoadingToTheMainScreenWithTheStartingCurrencies()
    {
        Boot.Start();

        Assert.True(GenericSingleton<GameManager>.instance.gameMainFlag);
        // Assert.False uses UnityEngine.Object's implicit bool conversion, which is false for
        // null, so this checks that the splash and loading canvases are gone.
        Assert.False(GameObject.Find("Canvas_Splash"));
        Assert.False(GameObject.Find("Canvas_Loading"));
        ConstantValueManager constants = GenericSingleton<ConstantValueManager>.instance;
        // Each constant is cast to MassiveNumber's BigInteger and formatted with its ToString to
        // match the top bar text.
        Assert.Equal(((MassiveNumber.BigInteger)constants["시작 금화"]).ToString(), Currency("Gold"));
        Assert.Equal(((MassiveNumber.BigInteger)constants["시작 은화"]).ToString(), Currency("Silver"));
        Assert.Equal(((MassiveNumber.BigInteger)constants["시작 아이디어"]).ToString(), Currency("Idea"));
        Assert.Equal(((MassiveNumber.BigInteger)constants["시작 노하우"]).ToString(), Currency("Knowhow"));
    }

    private static string Currency(string name)
    {
        // Each currency's label sits at Canvas_GameMain/C_TopUIBar/<name>/Text.
        return GameObject.Find("Canvas_GameMain/C_TopUIBar/" + name + "/Text").GetComponent<UnityEngine.UI.Text>().text;
    }
}
