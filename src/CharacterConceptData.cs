/*
 * Holds one character entry: a keyword, a localized name, and the illustrated and dotted image
 * strings.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[System.Serializable]
public class CharacterConceptData
{
    public string keyword { get; set; }
    public string localizedName { get; set; }
    public string illustratedImage { get; set; }
    public string dottedImage { get; set; }
}
