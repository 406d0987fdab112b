/// <summary>
/// 강화 종류 (ReinforceConcept 인덱스 / 10000000)
/// </summary>
public enum ReinforceType
{
    NONE,
    Basic,
    Advance
}
