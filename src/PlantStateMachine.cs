/*
 * Base for plant states. Init binds the state's index and its owning Plant. Subclasses override
 * Enter, Exit, UpdateFrame and event handling, whose defaults do nothing.
 */
using UnityEngine;

public class PlantStateMachine
{
    private PlantStateIndex m_stateIndex;      
    protected Plant m_owner;                   
    protected float m_currTime;                

    /// <summary>
    /// Must run before Enter or UpdateFrame, because the states dereference m_owner.
    /// </summary>
    public virtual void Init(PlantStateIndex stateIndex, Plant owner)
    {
        m_stateIndex = stateIndex;
        m_owner = owner;
    }

    public virtual void Enter() { }   
    public virtual void Exit() { }    
    public virtual void UpdateFrame() { }   
    public PlantStateIndex GetStateIndex() { return m_stateIndex; }

    public virtual void OccurEventActionMessage(EventMessage msg, params object[] paramList) { }
}
