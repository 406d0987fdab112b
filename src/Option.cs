/*
 * Wires the options panel: toggles to mute music and sound effects, a three-step graphics quality
 * cycle, a store review link, a close button and, in the editor only, language switch buttons.
 * Each setting is written as a string to CloudPlayerPrefs under the play group, and the end of
 * Start reads those strings back to set the icons and the quality label. Start only restores what
 * is displayed; it does not assign the mute flags, the quality or the frame rate.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using MassiveNumber;

public class Option : MonoBehaviour
{
    #region bgmEnableButton
    [SerializeField]
    Button bgmEnableButton;
    [SerializeField]
    Image bgmStateImage;
    [SerializeField]
    Sprite bgmOnImage;
    [SerializeField]
    Sprite bgmOffImage;
    #endregion

    #region effectEnableButton
    [SerializeField]
    Button effectEnableButton;
    [SerializeField]
    Image effectStateImage;
    [SerializeField]
    Sprite effectOnImage;
    [SerializeField]
    Sprite effectOffImage;
    #endregion

    #region reviewButton
    [SerializeField]
    Button reviewButton;
    #endregion

    #region qualityButton
    [SerializeField]
    Button qualityButton;
    [SerializeField]
    Text qualityText;
    #endregion

    #region returnButton
    [SerializeField]
    Button returnButton;
    #endregion

    private void Start()
    {
        #region bgmEnableButton
        bgmEnableButton.onClick.AddListener(
            () =>
            {
                // The click sound plays before the mute flag flips.
                GenericSingleton<EffectPlayer>.instance.Play(GenericSingleton<GameSetting>.instance.effectCommonClick);
                GenericSingleton<BGMPlayer>.instance.Mute = !GenericSingleton<BGMPlayer>.instance.Mute;
                // The flag is saved as "True" or "False" through bool's string form, which is the
                // form bool.Parse reads back in the restore block.
                CloudPlayerPrefs.SetString("play", "option_BgmMute", "" + 
                    GenericSingleton<BGMPlayer>.instance.Mute);
                bgmStateImage.sprite = GenericSingleton<BGMPlayer>.instance.Mute
                    ? bgmOffImage
                    : bgmOnImage;
            }
        );
        #endregion

        #region effectEnableButton
        effectEnableButton.onClick.AddListener(
            () =>
            {
                GenericSingleton<EffectPlayer>.instance.Play(GenericSingleton<GameSetting>.instance.effectCommonClick);
                // Same toggle for sound effects, stored under its own key.
                GenericSingleton<EffectPlayer>.instance.Mute = !GenericSingleton<EffectPlayer>.instance.Mute;
                CloudPlayerPrefs.SetString("play", "option_EffectMute", "" +
                    GenericSingleton<EffectPlayer>.instance.Mute);
                effectStateImage.sprite = GenericSingleton<EffectPlayer>.instance.Mute
                    ? effectOffImage
                    : effectOnImage;
            }
        );
        #endregion

        #region reviewButton
        reviewButton.onClick.AddListener(
            () =>
            {
                // In the editor the web store page opens, on Android the market scheme opens the
                // store app, and other platforms do nothing.
                if (Application.isEditor)
                {
                    Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.idlegame");
                }
                else if (Application.platform == RuntimePlatform.Android)
                {
                    Application.OpenURL("market://details?id=com.example.idlegame");
                }
            }
        );
        #endregion

        #region qualityButton
        qualityButton.onClick.AddListener(
            () =>
            {
                GenericSingleton<EffectPlayer>.instance.Play(GenericSingleton<GameSetting>.instance.effectCommonClick);
                // Cycles from High to Medium to Low and back to High, and sets the label for the
                // new level.
                switch (GenericSingleton<GameSetting>.instance.quality)
                {
                    case GameSetting.Quality.High:
                        GenericSingleton<GameSetting>.instance.quality = GameSetting.Quality.Medium;
                        qualityText.text = GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Option_Quality_Medium");
                        break;
                    case GameSetting.Quality.Medium:
                        GenericSingleton<GameSetting>.instance.quality = GameSetting.Quality.Low;
                        qualityText.text = GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Option_Quality_Low");
                        break;
                    case GameSetting.Quality.Low:
                        GenericSingleton<GameSetting>.instance.quality = GameSetting.Quality.High;
                        qualityText.text = GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Option_Quality_High");
                        break;
                }

                // Stored by enum name, which matches the Enum.Parse in the restore block.
                CloudPlayerPrefs.SetString("play", "option_Quality", GenericSingleton<GameSetting>.instance.quality.ToString());

                // The enum's numeric value is used directly as the target frame rate.
                Application.targetFrameRate = (int)GenericSingleton<GameSetting>.instance.quality;
            }
        );
        #endregion

        #region returnButton
        returnButton.onClick.AddListener(
            () =>
            {
                GenericSingleton<EffectPlayer>.instance.Play(GenericSingleton<GameSetting>.instance.effectCommonClick);
                // Closing hides the parent object, so the whole options panel disappears, not only
                // this component's object.
                transform.parent.gameObject.SetActive(false);
            }
        );
        #endregion

        {
            // A missing key falls back to "False", so a first run shows the sound as on; a stored
            // value other than True or False makes bool.Parse throw.
            bool mute = bool.Parse(CloudPlayerPrefs.GetString("play", "option_BgmMute", "" + false));
            bgmStateImage.sprite = mute ? bgmOffImage : bgmOnImage;
        }

        {
            bool mute = bool.Parse(CloudPlayerPrefs.GetString("play", "option_EffectMute", "" + false));
            effectStateImage.sprite = mute ? effectOffImage : effectOnImage;
        }

        {
            // Defaults to High, and a stored name that is not a Quality member makes Enum.Parse
            // throw. Only the label is set here.
            switch ((GameSetting.Quality)System.Enum.Parse(typeof(GameSetting.Quality), CloudPlayerPrefs.GetString("play", "option_Quality", GameSetting.Quality.High.ToString())))
            {
                case GameSetting.Quality.High:
                    qualityText.text = GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Option_Quality_High");
                    break;
                case GameSetting.Quality.Medium:
                    qualityText.text = GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Option_Quality_Medium");
                    break;
                case GameSetting.Quality.Low:
                    qualityText.text = GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Option_Quality_Low");
                    break;
            }
        }

        // Outside the editor the language buttons are hidden and Start returns here, so the blocks
        // below run only in the editor.
        if (Application.isEditor == false)
        {
            transform.Find("LanguageKorean_Btn").gameObject.SetActive(false);
            transform.Find("LanguageEnglish_Btn").gameObject.SetActive(false);
            return;
        }

        // For Editor
        {
            Text buttonLabel = transform.Find("LanguageKorean_Btn/Text").GetComponent<Text>();
            // Each button's label is read from its own language's table rather than the current
            // one, so it stays the same whichever language is active.
            buttonLabel.text = GenericSingleton<LocalizationManager>.instance.GetLocalizedValue(SystemLanguage.Korean, "Language_Name");
            transform.Find("LanguageKorean_Btn").GetComponent<Button>().onClick.AddListener(
                () =>
                {
                    // Only currentLanguage changes; strings that were cached earlier, such as
                    // Office's popup texts, keep their old values.
                    GenericSingleton<LocalizationManager>.instance.currentLanguage = SystemLanguage.Korean;
                }
            );
        }

        {
            Text buttonLabel = transform.Find("LanguageEnglish_Btn/Text").GetComponent<Text>();
            buttonLabel.text = GenericSingleton<LocalizationManager>.instance.GetLocalizedValue(SystemLanguage.English, "Language_Name");
            transform.Find("LanguageEnglish_Btn").GetComponent<Button>().onClick.AddListener(
                () =>
                {
                    GenericSingleton<LocalizationManager>.instance.currentLanguage = SystemLanguage.English;
                }
            );
        }
    }
}
