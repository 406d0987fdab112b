/// <summary>
/// 상태 머신에 전달하는 이벤트 메시지
/// </summary>
public enum EventMessage
{
    None
}
