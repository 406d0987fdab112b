/// <summary>
/// 식물 상태 번호 (PlantStateMachineManager 가 Idle 부터 4 미만까지 "Plant{이름}State" 클래스를 만든다)
/// </summary>
public enum PlantStateIndex
{
    Idle = 1,
    Normal,
    Complain
}
