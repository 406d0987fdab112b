/// <summary>
/// 대화 행동 형식 (DialogConcept 의 "형식")
/// </summary>
public enum ActionType
{
    IllustrationScript,
    DottedScript,
    Interaction
}

/// <summary>
/// 연동 방법 (DialogConcept 의 "연동 방법")
/// </summary>
public enum InteractionMethod
{
    Manual,
    Auto
}

/// <summary>
/// 대화창 캐릭터 위치
/// </summary>
public enum CharacterPosition
{
    None,
    Left,
    Center,
    Right
}
