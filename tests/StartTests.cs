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
}

public class MainScreenTests
{
    [Fact]
    public void StartGoesFromSplashThroughLoadingToTheMainScreenWithTheStartingCurrencies()
    {
        Boot.Start();

        Assert.True(GenericSingleton<GameManager>.instance.gameMainFlag);
        Assert.False(GameObject.Find("Canvas_Splash"));
        Assert.False(GameObject.Find("Canvas_Loading"));
        ConstantValueManager constants = GenericSingleton<ConstantValueManager>.instance;
        Assert.Equal(((MassiveNumber.BigInteger)constants["시작 금화"]).ToString(), Currency("Gold"));
        Assert.Equal(((MassiveNumber.BigInteger)constants["시작 은화"]).ToString(), Currency("Silver"));
        Assert.Equal(((MassiveNumber.BigInteger)constants["시작 아이디어"]).ToString(), Currency("Idea"));
        Assert.Equal(((MassiveNumber.BigInteger)constants["시작 노하우"]).ToString(), Currency("Knowhow"));
    }

    private static string Currency(string name)
    {
        return GameObject.Find("Canvas_GameMain/C_TopUIBar/" + name + "/Text").GetComponent<UnityEngine.UI.Text>().text;
    }
}
