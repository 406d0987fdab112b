/*
 * Builds one state object per room state from a name, tracks the current and previous states, and
 * forwards per-frame updates and event messages to the current one. Init must run before SetState,
 * since SetState indexes the built array.
 */
using UnityEngine;

public class RoomStateMachineManager : MonoBehaviour
{
	private RoomStateMachine	m_currState;
	private RoomStateMachine	m_prevState;
	
	private RoomStateMachine[]	m_states = null;
	
	// 초기화.
	public void Init(Room owner)
	{
		RoomStateMachine instance = null;
		
		string typeName = owner.GetType().Name;
		// There are five slots, filled for indices 0 to 4 starting at Idle.
		this.m_states = new RoomStateMachine[5];
		for (RoomStateIndex i = RoomStateIndex.Idle; (int)i < 5; i+=1)
		{
			// The class name joins the owner's type name, the index name and "State". An owner of
			// type Room at index Idle gives "RoomIdleState".
			Util.CreateInstanceFromString(ref instance, string.Format(typeName + "{0}State", i.ToString()));
			instance.Init(i, owner);
			this.m_states[(int)i] = instance;
		}
	}
	
	// 해제.
	public void Release()
	{
		this.m_states = null;
	}
	
	// 데이터 갱신.
	public void UpdateFrame()
	{
		// Nothing runs until the first SetState.
		if (this.m_currState == null)
		{
			return;
		}
	
		this.m_currState.UpdateFrame();
	}
	
	// 상태 설정.
	public virtual void SetState(RoomStateIndex state)
	{
		// The current state is replaced before Exit and Enter run. If an Enter calls SetState
		// itself, the nested call exits the entering state and the last state set stays current.
		this.m_prevState = this.m_currState;
		this.m_currState = this.m_states[(int)state];
		
		if (this.m_prevState != null)
		{
			this.m_prevState.Exit();
		}
		
		this.m_currState.Enter();
	}
	
	// 현재 상태 확인.
	public bool IsCurrState(RoomStateIndex state)
	{
		if (this.m_currState == null)
		{
			return false;
		}
		
		if (this.m_currState.GetStateIndex() == state)
		{
			return true;
		}
		return false;
	}
	
	// 이전 상태 확인.
	public bool IsPrevState(RoomStateIndex state)
	{
		if (this.m_prevState == null)
		{
			return false;
		}
		
		if (this.m_prevState.GetStateIndex() == state)
		{
			return true;
		}
		return false;
	}
	/////////////////////////////////////////////// <Event>
	// 이벤트 처리.
	public void OccurEventActionMessage(EventMessage msg, params object[] paramList)
	{
		if (this.m_currState == null)
		{
			return;
		}
		
		this.m_currState.OccurEventActionMessage(msg, paramList);
	}
	/////////////////////////////////////////////// </Event>

}
