/*
 * Creates one object per plant state from a type name built at run time and stores them by
 * PlantStateIndex. It then forwards per-frame updates and event messages to the current state.
 * SetState records the previous state, calls its Exit, then calls Enter on the new one. Until the
 * first SetState there is no current state, so updates and messages are dropped.
 */
using UnityEngine;

public class PlantStateMachineManager : MonoBehaviour
{
    private PlantStateMachine m_currState; 
    private PlantStateMachine m_prevState; 

    private PlantStateMachine[] m_states;  
    
    public void Init(Plant owner)
    {
        PlantStateMachine instance = null;
        string typeName = owner.GetType().Name;

        // The array is fixed at four entries, so the loop below fills indices 0 to 3.
        m_states = new PlantStateMachine[4];

        for (PlantStateIndex i = PlantStateIndex.Idle; (int)i < 4; ++i)
        {
            // The type name is the owner's class name plus the index name. For example, an owner
            // of type Plant with index Normal yields "PlantNormalState".
            Util.CreateInstanceFromString(ref instance, string.Format(typeName + "{0}State", i.ToString()));
            instance.Init(i, owner);

            m_states[(int)i] = instance;
        }
    }

    public void Release()
    {
        m_states = null;
    }

    public void UpdateFrame()
    {
        if (m_currState == null)
            return;

        m_currState.UpdateFrame();
    }

    public virtual void SetState(PlantStateIndex state)
    {
        // The new state is assigned before the old one exits. Setting the state already current
        // calls Exit and then Enter on the same object.
        m_prevState = m_currState;
        m_currState = m_states[(int)state];

        if (m_prevState != null)
            m_prevState.Exit();

        m_currState.Enter();
    }

    public bool IsCurrState(PlantStateIndex state)
    {
        if (m_currState == null)
            return false;

        if (m_currState.GetStateIndex() == state)
            return true;

        return false;
    }

    public bool IsPrevState(PlantStateIndex state)
    {
        if (m_prevState == null)
            return false;

        if (m_prevState.GetStateIndex() == state)
            return true;

        return false;
    }

    public void OccurEventActionMessage(EventMessage msg, params object[] paramList)
    {
        if (m_currState == null)
            return;

        m_currState.OccurEventActionMessage(msg, paramList);
    }
}
