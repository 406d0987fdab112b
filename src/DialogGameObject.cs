/*
 * Groups the scene objects of one dialog window: its panel, character images by position, speech
 * panel, speaker and speech texts, and navigation buttons.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 대화창(일러스트/도트) 하나를 이루는 오브젝트 묶음
/// </summary>
[System.Serializable]
public class DialogGameObject
{
    public GameObject panel;
    public CharacterPositionImageDictionary characterImage;
    public GameObject speechPanel;
    public Text speakerText;
    public Text speechText;
    public Button previousButton;
    public Button nextButton;
    public Button completeButton;
}
