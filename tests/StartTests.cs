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
