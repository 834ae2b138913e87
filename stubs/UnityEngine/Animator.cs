// Stand-in for Animator: named states with lengths, next state, StateMachineBehaviours, animation events, triggers and parameters.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        internal float time, stateLength;
        /// <summary>
        /// Only the bare name or a "Base Layer." prefix matches; Unity also matches other layer and
        /// sub-state paths.
        /// </summary>
        public bool IsName(string name) { return name == stateName || name == "Base Layer." + stateName; }
        public float length { get { return stateLength; } }
        public float normalizedTime { get { return stateLength > 0 ? time / stateLength : 0f; } }
    }

    /// <summary>A state the scene gives an animator (no clips: a length, the state after it, behaviours and events).</summary>
    public class AnimatorState
    {
        public string name;
        public float length;
        public string next;
        public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        public List<AnimationEvent> events = new List<AnimationEvent>();

        /// <summary>When the state has run `time` seconds, `method` is called on every component of the animator's object that has it.</summary>
        public AnimatorState AddEvent(float time, string method, object arg = null)
        {
            events.Add(new AnimationEvent { time = time, functionName = method, arg = arg });
            return this;
        }
    }

    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public object arg;
    }

    public class Animator : Behaviour
    {
        public List<AnimatorState> states = new List<AnimatorState>();
        public float speed = 1f;
        [NonSerialized] AnimatorState current;
        [NonSerialized] float stateTime;
        [NonSerialized] bool initialized;
        [NonSerialized] readonly HashSet<string> triggers = new HashSet<string>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, int> ints = new Dictionary<string, int>();

        /// <summary>Scene setup: the first added state is the entry state.</summary>
        public AnimatorState AddState(string name, float length = 0f, string next = null)
        {
            var s = new AnimatorState { name = name, length = length, next = next };
            states.Add(s);
            return s;
        }

        public bool isInitialized { get { return initialized && isActiveAndEnabled; } }

        /// <summary>Name of the state playing now (for tests), null before the object is active.</summary>
        public string currentStateName { get { return current == null ? null : current.name; } }

        /// <summary>
        /// A trigger acts only when it equals a state's name: the next tick enters that state and
        /// removes the trigger. Unity instead tests triggers in transition conditions. A trigger
        /// that names no state stays set until the object is enabled again.
        /// </summary>
        public void SetTrigger(string name) { triggers.Add(name); }
        /// <summary>
        /// Floats and integers are only stored, so unlike Unity they drive no transitions.
        /// </summary>
        public void SetFloat(string name, float value) { floats[name] = value; }
        public void SetInteger(string name, int value) { ints[name] = value; }

        /// <summary>
        /// The layer and normalized time are ignored: the state always starts at time zero.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
        {
            var s = states.Find(x => x.name == stateName);
            if (s != null && isActiveAndEnabled) Enter(s);
        }

        /// <summary>
        /// layerIndex is ignored because there is a single layer.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return Info(current); }

        AnimatorStateInfo Info(AnimatorState s)
        {
            return new AnimatorStateInfo { stateName = s == null ? null : s.name, time = stateTime, stateLength = s == null ? 0 : s.length };
        }

        internal override void EngineEnable()
        {
            initialized = true;
            triggers.Clear();
            current = null;
            if (states.Count > 0) Enter(states[0]);
        }

        internal override void EngineDisable() { }

        void Enter(AnimatorState s)
        {
            var old = current;
            if (old != null)
            {
                var info = Info(old);
                foreach (var b in old.behaviours.ToArray()) Call(() => b.OnStateExit(this, info, 0), b, "OnStateExit");
            }
            current = s;
            stateTime = 0f;
            firedUpTo = -1f;
            if (!isActiveAndEnabled || current != s) return;
            var ni = Info(s);
            foreach (var b in s.behaviours.ToArray()) Call(() => b.OnStateEnter(this, ni, 0), b, "OnStateEnter");
        }

        [NonSerialized] float firedUpTo = -1f;

        static void Call(Action a, object who, string what)
        {
            try { a(); }
            catch (Exception e) { Engine.LogException(who.GetType().Name + "." + what, e); }
        }

        /// <summary>Each frame: consume triggers that name a state, run events, move on to next after the state's length.</summary>
        internal override void EngineTick(float dt)
        {
            if (!isActiveAndEnabled) return;
            if (current == null && states.Count > 0) Enter(states[0]);
            foreach (var t in new List<string>(triggers))
            {
                var s = states.Find(x => x.name == t);
                if (s == null) continue;
                triggers.Remove(t);
                Enter(s);
                if (!isActiveAndEnabled) return;
            }
            if (current == null) return;
            var st = current;
            stateTime += dt * speed;
            foreach (var ev in st.events.ToArray())
            {
                if (ev.time > firedUpTo && ev.time <= stateTime)
                {
                    FireEvent(ev);
                    if (current != st || !isActiveAndEnabled) return;
                }
            }
            firedUpTo = stateTime;
            var info = Info(st);
            foreach (var b in st.behaviours.ToArray()) Call(() => b.OnStateUpdate(this, info, 0), b, "OnStateUpdate");
            if (current == st && isActiveAndEnabled && st.length > 0 && stateTime >= st.length && st.next != null)
            {
                var n = states.Find(x => x.name == st.next);
                if (n != null) Enter(n);
            }
        }

        /// <summary>
        /// A component without the method is skipped silently, where Unity logs that the event has
        /// no receiver.
        /// </summary>
        void FireEvent(AnimationEvent ev)
        {
            foreach (var c in gameObject.comps.ToArray())
            {
                if (c.destroyed || !(c is MonoBehaviour)) continue;
                var m = Lifecycle.Find(c.GetType(), ev.functionName);
                if (m == null) continue;
                Lifecycle.Send(c, ev.functionName, ev.arg);
            }
        }
    }
}
