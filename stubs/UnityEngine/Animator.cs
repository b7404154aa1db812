// Stand-in for the Unity engine (UnityEngine): Animator (parameters, states, state machine behaviours) and legacy Animation; no clips are played.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorUpdateMode { Normal = 0, UnscaledTime = 2 }

    public struct AnimatorStateInfo
    {
        public int shortNameHash { get; internal set; }
        public int tagHash { get; internal set; }
        public float length { get; internal set; }
        public bool IsName(string name) => Animator.StringToHash(name) == shortNameHash;
    }

    /// <summary>Scripts on animator states; the Animator calls them on entering, each frame in, and on leaving a state.</summary>
    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    /// <summary>
    /// Plain animator: parameters by name or hash (triggers read as bools until ResetTrigger); states have a name, tag and length.
    /// Host: AddState (the first is the default, entered at the first update), SetState (moves the controller, as Play does),
    /// AddBehaviour (a StateMachineBehaviour on one state, or on all states when state is null).
    /// </summary>
    public class Animator : Behaviour
    {
        class State { public string name, tag; public float length = 1f; public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>(); }
        readonly Dictionary<string, State> states = new Dictionary<string, State>();
        readonly List<StateMachineBehaviour> everyState = new List<StateMachineBehaviour>();
        readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
        State current, first;

        public AnimatorUpdateMode updateMode { get; set; }

        public static int StringToHash(string name)
        {
            unchecked
            {
                uint h = 2166136261;
                foreach (char c in name) h = (h ^ c) * 16777619;
                return (int)h;
            }
        }

        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id) => parameters[id] = true;
        public void ResetTrigger(string name) => parameters[StringToHash(name)] = false;
        public void SetBool(int id, bool value) => parameters[id] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => parameters.TryGetValue(id, out var v) && v is bool b && b;
        public void SetFloat(int id, float value) => parameters[id] = value;
        public void SetInteger(string name, int value) => parameters[StringToHash(name)] = value;
        public void SetInteger(int id, int value) => parameters[id] = value;
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) => parameters.TryGetValue(id, out var v) && v is int i ? i : 0;

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => SetState(stateName);

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => Info(current);
        AnimatorStateInfo Info(State s) => s == null ? new AnimatorStateInfo { length = 1f } : new AnimatorStateInfo
        {
            shortNameHash = StringToHash(s.name), tagHash = StringToHash(s.tag ?? ""), length = s.length
        };

        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            foreach (var b in AllBehaviours()) if (b is T t) return t;
            return null;
        }
        IEnumerable<StateMachineBehaviour> AllBehaviours()
        {
            foreach (var b in everyState) yield return b;
            foreach (var s in states.Values) foreach (var b in s.behaviours) yield return b;
        }

        /// <summary>Host: defines a state (a second call updates tag and length).</summary>
        public void AddState(string name, string tag = null, float length = 1f) { var s = Get(name); s.tag = tag; s.length = length; }
        State Get(string name)
        {
            if (!states.TryGetValue(name, out var s)) { states[name] = s = new State { name = name }; if (first == null) first = s; }
            return s;
        }
        /// <summary>Host: attaches a new behaviour to a state (defined if new), or to every state when state is null.</summary>
        public T AddBehaviour<T>(string state = null) where T : StateMachineBehaviour
        {
            var b = ScriptableObject.CreateInstance<T>();
            if (state == null) everyState.Add(b);
            else Get(state).behaviours.Add(b);
            return b;
        }
        /// <summary>Host (and Play): leaves the current state (OnStateExit) and enters this one (OnStateEnter) if the animator is active and enabled.</summary>
        public void SetState(string name)
        {
            var s = Get(name);
            var old = current;
            bool run = isActiveAndEnabled;
            if (run && old != null) foreach (var b in BehavioursOf(old)) Safe(() => b.OnStateExit(this, Info(old), 0));
            current = s;
            if (run) foreach (var b in BehavioursOf(s)) Safe(() => b.OnStateEnter(this, Info(s), 0));
        }
        static void Safe(System.Action a) { try { a(); } catch (System.Exception e) { Debug.LogException(e); } }
        List<StateMachineBehaviour> BehavioursOf(State s) { var l = new List<StateMachineBehaviour>(s.behaviours); l.AddRange(everyState); return l; }

        /// <summary>Once a frame: enters the default state, or calls OnStateUpdate of the current one.</summary>
        internal static void UpdateAll()
        {
            foreach (var a in FindObjectsOfType<Animator>())
            {
                if (a.destroyed || !a.isActiveAndEnabled) continue;
                if (a.current == null) { if (a.first != null) a.SetState(a.first.name); continue; }
                var s = a.current;
                foreach (var b in a.BehavioursOf(s)) if (a.current == s && a.isActiveAndEnabled) Safe(() => b.OnStateUpdate(a, a.Info(s), 0));
            }
        }
    }

    /// <summary>Legacy animation: plain state.</summary>
    public class Animation : Behaviour
    {
        public AnimationClip clip { get; set; }
        public bool isPlaying { get; private set; }
        public bool Play() { isPlaying = clip != null; return isPlaying; }
        public void Stop() => isPlaying = false;
    }

    public class AnimationClip : Object
    {
        public float length { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
    }
}
