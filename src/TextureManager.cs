/*
 * Loads sprites from Resources in one of three ways: directly, by name out of a sheet, or at
 * random from a sheet.
 */
using System;
using System.Linq;


using UnityEngine;

public static class TextureManager
{
    public static Sprite loadAtlasOfSprite (string resourcePath) 
    {
        if (string.IsNullOrEmpty(resourcePath))
            return null;

        // A path "Sheet|Name" picks the sprite named Name from all sprites at Sheet, or null if
        // none match. A path that yields one part loads resourcePath as given, and three or more
        // parts return null.
        string[] items = resourcePath.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

        Sprite AtlasOfSprite = null;
        if (items.Length == 1)
        {
            AtlasOfSprite = Resources.Load<Sprite>(resourcePath);
        }
        else if (items.Length == 2)
        {
            Sprite[] sprites = Resources.LoadAll<Sprite>(items[0]);
            AtlasOfSprite = sprites.Where((Sprite sprite) => sprite.name == items[1]).FirstOrDefault();
        }

        return AtlasOfSprite;
    }

    public static Sprite loadRandomAtlasOfSprite(string resourcePath)
    {
        if (string.IsNullOrEmpty(resourcePath))
            return null;

        Sprite[] sprites = Resources.LoadAll<Sprite>(resourcePath);
        if (sprites == null || sprites.Length == 0)
            return null;

        // The int Range excludes its upper bound, so every index up to Length - 1 can be picked.
        return sprites[UnityEngine.Random.Range(0, sprites.Length)];
    }
}
