/// <summary>
/// 방 상태 번호 (RoomStateMachineManager 가 Idle 부터 5 미만까지 "Room{이름}State" 클래스를 만든다)
/// </summary>
public enum RoomStateIndex
{
    Idle = 1,
    Normal,
    Complain,
    Blackout
}
