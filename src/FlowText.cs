/*
 * Scrolls one line of shuffled localized phrases leftward across a UI Text. The same per-frame
 * loop also refreshes a bonus-multiplier label and a super-bonus countdown. InitText builds and
 * sizes the line, records where it restarts, then starts the Flowing coroutine. Flowing moves the
 * text each frame and sends it back once it has fully passed. Start only switches two logo objects
 * by language when attached to an object named Canvas_Loading.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;
using System.Collections.Generic;

using System;
using System.Text;
using System.Linq;
using Random = System.Random;

using Newtonsoft.Json;



public class FlowText : MonoBehaviour
{
    [SerializeField] private Text text;
    [SerializeField] private Text marketingText;
    [SerializeField] private GameObject superBonusPanel;
    [SerializeField] private Text superBonusText;
    
	private Vector2 originPosition;
	[SerializeField] private string keywordString = string.Empty;
    [SerializeField] private Vector2 movingPosition = Vector2.zero;

    [SerializeField] private int blankCount = 1;

    void Start()
    {
        // Korean and every language other than English show the Kr logo; only English shows the Eg
        // one.
        if (this.gameObject.name == "Canvas_Loading")
        {
            if (GenericSingleton<LocalizationManager>.instance.currentLanguage == SystemLanguage.Korean)
            {
                transform.Find("LoadingPanel/Logo_Kr").gameObject.SetActive(true);
                transform.Find("LoadingPanel/Logo_Eg").gameObject.SetActive(false);
            }
            else if (GenericSingleton<LocalizationManager>.instance.currentLanguage == SystemLanguage.English)
            {
                transform.Find("LoadingPanel/Logo_Eg").gameObject.SetActive(true);
                transform.Find("LoadingPanel/Logo_Kr").gameObject.SetActive(false);
            }
            else
            {
                transform.Find("LoadingPanel/Logo_Kr").gameObject.SetActive(true);
                transform.Find("LoadingPanel/Logo_Eg").gameObject.SetActive(false);
            }
        }
    }

    public void InitText()
	{
		List<string> texts = new List<string>();
		int indexKeyword = 1;

		// Keys come from putting 1, 2, 3, ... into keywordString (a format such as "Key_{0}").
		// Collection stops at the first index with no localized value, so a gap ends the list, and
		// a missing index 1 leaves the text empty.
		while (GenericSingleton<LocalizationManager>.instance.HasLocalizedValue(string.Format(keywordString, indexKeyword)))
			texts.Add(GenericSingleton<LocalizationManager>.instance.GetLocalizedValue(string.Format(keywordString, indexKeyword++)));

		StringBuilder builder = new StringBuilder();

        Random rand = new Random();

		// Ordering by a random number per element shuffles the phrases, so each call gives a new
		// order; each phrase is followed by blankCount spaces.
		foreach (string chatString in texts.OrderBy(o => rand.Next()))
        {
            builder.Append(chatString);
            builder.Append(new string(' ', blankCount));
        }

        string combinationKeywordString = builder.ToString();
		text.text = combinationKeywordString;

		originPosition = text.rectTransform.anchoredPosition;
		// Zeroing x makes every restart begin at the anchor's horizontal origin while keeping the
		// current vertical offset.
		originPosition.x = 0;
		moveToTextPositionAbsolutely(originPosition);

		Vector2 initSize = text.rectTransform.sizeDelta;
		float totalSize = StringUtils.GetSizeOfWord(this.text, combinationKeywordString);

		text.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, totalSize);

		// The final width is the original box width plus the preferred width of the whole string;
		// Flowing uses this width as the distance before wrapping.
		text.rectTransform.sizeDelta = new Vector2(initSize.x + text.preferredWidth, text.preferredHeight);
		
		StartCoroutine(Flowing());
	}

	IEnumerator Flowing()
	{
        // This value is read once when the coroutine starts and truncated to int; it is the length
        // of the super-bonus window in seconds.
        int superBonusDurationSeconds = (int)GenericSingleton<ConstantValueManager>.instance["오픈빨 적용 시간(초)"];

        if (text == null)
			yield break;

		while (true)
		{
            if(this.marketingText != null && GenericSingleton<GameManager>.instance.userData != null)
            {
                // Shows the product of the two rates; for example, 2 and 1.5 give "x3".
                this.marketingText.text = "x" + (GenericSingleton<GameManager>.instance.userData.marketingAllBonusRate * GenericSingleton<GameManager>.instance.userData.superBonusRate).ToString();
            }

            if (this.superBonusText != null && GenericSingleton<GameManager>.instance.userData != null && GenericSingleton<GameManager>.instance.userData.superBonusRate > 1.0f)
            {   
                TimeSpan timeDifference = (GenericSingleton<GlobalTimeServerManager>.instance.GetRealTime - GenericSingleton<GameManager>.instance.userData.superBonusTime);

                // Example: a 3600 s window with 1000 s elapsed since superBonusTime shows 2600
                // through the localized format; once the window has passed, the label is no longer
                // written.
                if (timeDifference.TotalSeconds < superBonusDurationSeconds)
                { 
                    string bonusTimeText = string.Format(GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Buff_Open_Time"), (int)((superBonusDurationSeconds) - (GenericSingleton<GlobalTimeServerManager>.instance.GetRealTime - GenericSingleton<GameManager>.instance.userData.superBonusTime).TotalSeconds));
                    this.superBonusText.text = bonusTimeText;
                }
            }
            moveToTextPositionRelatively(-movingPosition * Time.deltaTime);

			Vector2 currentPosition = text.rectTransform.anchoredPosition;

			// With movingPosition (100, 0) the text drifts left 100 units per second. Once x drops
			// below minus its width, e.g. -800 for an 800-wide rect, it jumps back to
			// originPosition.
			if (currentPosition.x < -text.rectTransform.sizeDelta.x)
				moveToTextPositionAbsolutely(originPosition);

			yield return null;
		}
	}

	void moveToTextPositionAbsolutely(Vector2 absolutePosition)
	{
		text.rectTransform.anchoredPosition = absolutePosition;
	}

	void moveToTextPositionRelatively(Vector2 relativePosition)
	{
		Vector2 currentPosition = text.rectTransform.anchoredPosition;
		currentPosition += relativePosition;

		text.rectTransform.anchoredPosition = currentPosition;
	}
}
