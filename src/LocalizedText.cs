/*
 * Keeps the Text on its own GameObject showing the current language's value for key. It registers
 * with LocalizationManager in Start and is refreshed again whenever the language changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizedText : MonoBehaviour {
    public string key;

    private Text linkedText { get; set; }

    private void Start(){
        linkedText = gameObject.GetComponent<Text>();
        LocalizationManager.instance.texts.Add(this);

        UpdateLocalizedText();
    }

    public void UpdateLocalizedText() {
        LocalizationConceptInfo info = LocalizationManager.instance.GetLocalizedInfo();
        // Only a loaded font replaces the label's font.
        if(info.font != null){ 
            linkedText.font = info.font; 
        }

        string localizedValue = LocalizationManager.instance.GetLocalizedValue(key);
        linkedText.text = localizedValue;
    }
}
