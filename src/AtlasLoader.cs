using UnityEngine;

/// <summary>
/// 아틀라스(Resources 폴더) 안의 스프라이트를 이름으로 찾아주는 클래스
/// </summary>
public class AtlasLoader
{
    private readonly string atlasPath;

    public AtlasLoader(string atlasPath)
    {
        this.atlasPath = atlasPath;
    }

    public Sprite getAtlas(string spriteName)
    {
        return TextureManager.loadAtlasOfSprite(atlasPath + "|" + spriteName);
    }
}
