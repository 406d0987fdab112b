/// <summary>
/// 조건 비교 연산자 (대화 조건의 ">", "<", "=" 조합)
/// </summary>
[System.Flags]
public enum Comparison
{
    Greater = 1,
    Less = 2,
    Equal = 4,
    GreaterOrEqual = Greater | Equal,
    LessOrEqual = Less | Equal,
    NotEqual = Greater | Less
}
