/// <summary>
/// Serializable mapping from each CharacterPosition key to a UI Image value.
/// </summary>
[System.Serializable]
public class CharacterPositionImageDictionary : SerializableDictionary<CharacterPosition, UnityEngine.UI.Image>
{
}
