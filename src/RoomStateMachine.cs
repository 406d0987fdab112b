/*
 * Base for one room state: it holds the owning room and its state index, and gives empty enter,
 * exit, per-frame and event hooks for each state to override.
 */
using UnityEngine;

public class RoomStateMachine
{
	private int 				m_stateIndex;
	protected Room				m_owner;
	// 상태 개념.
	protected float				m_currTime = 0;

	public RoomStateMachine()
	{
	}

	// 초기화.
	public virtual void Init(RoomStateIndex stateIndex, Room owner)
	{
		// Stored as an int and cast back to RoomStateIndex by GetStateIndex.
		this.m_stateIndex = (int)stateIndex;
		this.m_owner = owner;
	}
	
	// 상태 진입.
	public virtual void Enter()
	{
	}
	// 상태 나감.
	public virtual void Exit()
	{
	}
	
	// 데이터 갱신.
	public virtual void UpdateFrame()
	{
	}
	
	// 얻다.
	public RoomStateIndex GetStateIndex()
	{
		return (RoomStateIndex)this.m_stateIndex;
	}
	/////////////////////////////////////////////// <Event>
	// 이벤트 처리.
	public virtual void OccurEventActionMessage(EventMessage msg, params object[] paramList)
	{
	}
	/////////////////////////////////////////////// </Event>
}
