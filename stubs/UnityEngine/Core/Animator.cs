// Stand-in for Unity's UnityEngine.Animator, StateMachineBehaviour and AnimatorStateInfo: parameters, and states that
// the start gives it (AddState). A state with a parameter is entered when that bool turns true;
// one without is entered when the animator becomes enabled; each is left after its length in game time.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        private class State
        {
            public string name, parameter;
            public float length, elapsed;
            public StateMachineBehaviour[] behaviours;
            public bool active, pending;
        }

        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        private readonly List<State> states = new List<State>();

        public float speed { get; set; } = 1f;

        public void AddState(string name, float length, string parameter = null, params StateMachineBehaviour[] behaviours)
        {
            // a state with no parameter added to an animator that is already playing starts at once
            states.Add(new State { name = name, length = length, parameter = parameter, behaviours = behaviours ?? new StateMachineBehaviour[0],
                pending = parameter == null && enableCalled });
        }

        // ---- parameters ----
        public void SetBool(string name, bool value)
        {
            bool old = GetBool(name);
            parameters[name] = value;
            if (value && !old)
            {
                Mark(name);
            }
        }

        public bool GetBool(string name)
        {
            return parameters.TryGetValue(name, out object v) && v is bool b && b;
        }

        private void Mark(string parameter)
        {
            states.Where(s => s.parameter == parameter).ToList().ForEach(s => s.pending = true);
        }

        // ---- states ----
        internal override void EngineEnable()
        {
            states.Where(s => s.parameter == null).ToList().ForEach(s => { s.active = false; s.pending = true; });
        }

        internal override void EngineDisable()
        {
            states.ForEach(s => s.active = false);
        }

        // Once a frame after LateUpdate: states past their length exit, then pending states enter, then the rest update
        internal void Tick(float deltaTime)
        {
            foreach (State s in states.ToList())
            {
                if (s.active)
                {
                    s.elapsed += deltaTime * speed;
                    if (s.elapsed >= s.length)
                    {
                        s.active = false;
                        Call(s, (b, info) => b.OnStateExit(this, info, 0));
                    }
                }
            }
            foreach (State s in states.ToList())
            {
                if (s.pending && !destroyed && isActiveAndEnabled)
                {
                    s.pending = false;
                    if (s.parameter == null || GetBool(s.parameter))
                    {
                        s.active = true;
                        s.elapsed = 0f;
                        Call(s, (b, info) => b.OnStateEnter(this, info, 0));
                    }
                }
                else if (s.active)
                {
                    Call(s, (b, info) => b.OnStateUpdate(this, info, 0));
                }
            }
        }

        private void Call(State s, Action<StateMachineBehaviour, AnimatorStateInfo> call)
        {
            foreach (StateMachineBehaviour b in s.behaviours)
            {
                try
                {
                    call(b, new AnimatorStateInfo());
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
