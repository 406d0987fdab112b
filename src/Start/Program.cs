using UnityEngine;

/// <summary>
/// 진입점: 게임 씬을 코드로 만들어 호스트 루프에 넘김
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        UnityHost.RegisterScene("Game", GameScene.Build);
        return UnityHost.Run(GameScene.Build);
    }
}
