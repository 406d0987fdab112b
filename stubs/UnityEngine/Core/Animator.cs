// Stand-in for Unity's UnityEngine.Animator, StateMachineBehaviour and AnimatorStateInfo: parameters, and states that
// the start gives it (AddState). A state with a parameter is entered when that bool turns true (or its trigger is set);
// one without is entered when the animator becomes enabled; each is left after its length in game time.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string stateName;
        internal float stateLength, elapsed;

        public bool IsName(string name) { return name == stateName || name.EndsWith("." + stateName); }
        public int shortNameHash { get { return Animator.StringToHash(stateName); } }
        public int fullPathHash { get { return Animator.StringToHash("Base Layer." + stateName); } }
        public float length { get { return stateLength; } }
        public float normalizedTime { get { return stateLength > 0f ? elapsed / stateLength : 1f; } }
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

            public AnimatorStateInfo Info
            {
                get { return new AnimatorStateInfo { stateName = name, stateLength = length, elapsed = elapsed }; }
            }
        }

        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        private readonly HashSet<string> triggers = new HashSet<string>();
        private readonly List<State> states = new List<State>();

        public float speed { get; set; } = 1f;

        public static int StringToHash(string name)
        {
            int h = 17;
            foreach (char c in name ?? string.Empty)
            {
                h = h * 31 + c;
            }
            return h;
        }

        public void AddState(string name, float length, string parameter = null, params StateMachineBehaviour[] behaviours)
        {
            // a state with no parameter added to an animator that is already playing starts at once
            states.Add(new State { name = name, length = length, parameter = parameter, behaviours = behaviours ?? new StateMachineBehaviour[0],
                pending = parameter == null && enableCalled });
        }

        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            return states.SelectMany(s => s.behaviours).OfType<T>().FirstOrDefault();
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

        public void SetTrigger(string name)
        {
            triggers.Add(name);
            Mark(name);
        }

        public void ResetTrigger(string name)
        {
            triggers.Remove(name);
        }

        public void SetInteger(string name, int value) { parameters[name] = value; }
        public int GetInteger(string name) { return parameters.TryGetValue(name, out object v) && v is int i ? i : 0; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public float GetFloat(string name) { return parameters.TryGetValue(name, out object v) && v is float f ? f : 0f; }
        private void Mark(string parameter)
        {
            states.Where(s => s.parameter == parameter).ToList().ForEach(s => s.pending = true);
        }

        // ---- states ----
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
        {
            states.Where(s => s.name == stateName).ToList().ForEach(s => { s.active = false; s.pending = true; });
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            State s = states.LastOrDefault(x => x.active);
            return s != null ? s.Info : new AnimatorStateInfo { stateName = string.Empty };
        }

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
                    if (s.parameter == null || GetBool(s.parameter) || triggers.Remove(s.parameter))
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
                    call(b, s.Info);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
