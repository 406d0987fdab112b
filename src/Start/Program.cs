using UnityEngine;

/// <summary>
/// 진입점: 게임 씬을 코드로 만들어 호스트 루프에 넘김 (첫 인자가 "samples"면 에셋 샘플 씬)
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        return UnityHost.Run(args.Length > 0 && args[0] == "samples" ? SamplesScene.Build : GameScene.Build);
    }
}
