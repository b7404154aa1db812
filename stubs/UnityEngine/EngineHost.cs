// Stand-in for the Unity engine (UnityEngine): the frame loop, time, coroutines and the host's hooks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>Outside Unity's API: what the host (start program, tests) calls to drive the engine.</summary>
    public static class EngineHost
    {
        /// <summary>Raised once a frame after coroutines/Invoke and before LateUpdate.</summary>
        public static event Action Tick;
        /// <summary>Raised after LateUpdate.</summary>
        public static event Action LateTick;
        /// <summary>Raised by Reset; replacements clear their static state here.</summary>
        public static event Action Resetting;
        /// <summary>Set by the host: builds the scene of that name after a load.</summary>
        public static Action<string> SceneBuilder;
        /// <summary>Scene names by build index (SceneManager.LoadScene(int), Application.loadedLevel).</summary>
        public static string[] Scenes = new string[0];
        /// <summary>Every Debug.Log line, OpenURL and Quit of this run (cleared by Reset).</summary>
        public static readonly List<string> Log = new List<string>();

        /// <summary>Runs one frame of the given length (unscaled seconds); a scene load or destroys asked for between frames happen first.</summary>
        public static void Frame(float deltaTime = 1f / 60f)
        {
            Time.Advance(deltaTime);
            World.Flush();
            World.Starts();
            // FixedUpdate is sent exactly once per frame here, whatever fixedDeltaTime or the
            // frame length is. Unity runs it zero or more times a frame to keep a fixed step.
            World.Each("FixedUpdate");
            World.Each("Update");
            World.RunCoroutines(false);
            World.RunInvokes();
            Tick?.Invoke();
            Animator.UpdateAll();
            World.Each("LateUpdate");
            LateTick?.Invoke();
            // OnGUI is sent once per frame here. Unity may call it several times a frame, once for
            // each GUI event such as layout and repaint.
            World.Each("OnGUI");
            World.RunCoroutines(true);
            World.EndFrame();
            Input.EndFrame();
        }

        /// <summary>Sends OnApplicationPause(paused) to the scripts of active objects.</summary>
        public static void ApplicationPause(bool paused)
        {
            foreach (var m in World.behaviours.ToArray()) if (m.awoken && !m.destroyed && m.go.activeInHierarchy) World.Send(m, "OnApplicationPause", paused, true);
        }

        /// <summary>A prefab root: never awoken or found, not in the scene; Instantiate it to get live copies.</summary>
        public static GameObject Prefab(string name) => new GameObject(name, true) { asset = true };

        /// <summary>Destroys every object (OnDisable/OnDestroy); clears time, input, coroutines, invokes, the loaded prefs (the file stays), the scene, the log,
        /// targetFrameRate and systemLanguage (persistentDataPath, Scenes and SceneBuilder stay); then raises Resetting.</summary>
        public static void Reset()
        {
            foreach (var g in World.objects.ToArray()) if (g.transform.par is null) World.DestroyNow(g);
            foreach (var g in World.objects.ToArray()) World.DestroyNow(g);
            World.objects.Clear(); World.behaviours.Clear(); World.coroutines.Clear(); World.invokes.Clear();
            World.pending.Clear(); World.timed.Clear();
            SceneManager.Clear();
            Time.Clear();
            Input.Clear();
            Application.Clear();
            PlayerPrefs.Unload();
            Log.Clear();
            Resetting?.Invoke();
        }
    }

    /// <summary>Frame time; advanced by EngineHost.Frame.</summary>
    public static class Time
    {
        internal static double t, ut;
        public static float time => (float)t;
        /// <summary>
        /// realtimeSinceStartup only grows by the unscaled lengths passed to EngineHost.Frame, so
        /// it is not wall-clock time as in Unity. Two reads within one frame always give the same
        /// value.
        /// </summary>
        public static float realtimeSinceStartup => (float)ut;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            // deltaTime here is dt times timeScale with no upper cap. Unity clamps it to
            // Time.maximumDeltaTime, so a frame of dt 1 at scale 1 gives 1 here, while Unity's
            // default cap gives about 0.33.
            deltaTime = dt * timeScale;
            t += deltaTime; ut += dt;
        }
        internal static void Clear() { t = ut = 0; deltaTime = unscaledDeltaTime = 0f; timeScale = 1f; fixedDeltaTime = 0.02f; frameCount = 0; }
    }

    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal double until;
        internal int stepFrame = -1;
        internal bool done;
    }
    /// <summary>Waits in scaled time.</summary>
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    /// <summary>Done when the operation (e.g. a scene load) has run.</summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }
    /// <summary>A yield that waits while keepWaiting is true (checked once a frame).</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> f;
        public WaitUntil(Func<bool> predicate) { f = predicate; }
        public override bool keepWaiting => !f();
    }
    /// <summary>Waits in unscaled time.</summary>
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float waitTime;
        double end = -1;
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (end < 0) end = Time.ut + waitTime;
                if (Time.ut + 1e-6 >= end) { end = -1; return false; }
                return true;
            }
        }
    }

    /// <summary>The engine's bookkeeping: live objects, scripts, coroutines, invokes, destroys, messages.</summary>
    internal static class World
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<Object> pending = new List<Object>();
        internal static readonly List<KeyValuePair<double, Object>> timed = new List<KeyValuePair<double, Object>>();
        internal class Invocation { public MonoBehaviour owner; public string name; public double at; public float repeatRate; }

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && !mi.IsGenericMethodDefinition && mi.GetParameters().Length <= 1) { m = mi; break; }
            return methods[(type, name)] = m;
        }

        /// <summary>Calls a message by name; an IEnumerator result runs as a coroutine; exceptions are logged as Unity does.</summary>
        internal static void Send(object target, string name, object arg = null, bool withArg = false)
        {
            var m = Find(target.GetType(), name);
            if (m == null) return;
            var ps = m.GetParameters();
            object[] args = null;
            if (ps.Length == 1)
            {
                var a = withArg ? arg : null;
                if (a == null && ps[0].ParameterType.IsValueType) a = Activator.CreateInstance(ps[0].ParameterType);
                args = new[] { a };
            }
            try
            {
                var r = m.Invoke(target, args);
                if (r is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
            catch (ArgumentException ex) { Debug.LogException(ex); }
        }

        internal static void Starts()
        {
            for (bool any = true; any;)
            {
                any = false;
                foreach (var m in behaviours.ToArray())
                    if (m.live && !m.started && !m.destroyed) { m.started = true; any = true; Send(m, "Start"); }
            }
        }
        internal static void Each(string name)
        {
            foreach (var m in behaviours.ToArray())
                if (m.live && m.started && !m.destroyed) Send(m, name);
        }

        internal static void Step(Coroutine c)
        {
            c.stepFrame = Time.frameCount;
            while (!c.done)
            {
                var e = c.stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); Finish(c); return; }
                if (c.done) return;
                if (!c.owner || !c.owner.go.activeInHierarchy) { Finish(c); return; }
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                var y = e.Current;
                if (y is IEnumerator n) { c.stack.Push(n); continue; }
                c.wait = y;
                if (y is WaitForSeconds w) c.until = Time.t + w.seconds;
                return;
            }
        }
        internal static void Finish(Coroutine c) { c.done = true; coroutines.Remove(c); }

        internal static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done) continue;
                bool ready;
                if (c.wait is WaitForEndOfFrame) ready = endOfFrame;
                else if (endOfFrame || c.stepFrame == Time.frameCount) ready = false;
                else if (c.wait is WaitForSeconds) ready = Time.t + 1e-6 >= c.until;
                else if (c.wait is Coroutine w) ready = w.done;
                else if (c.wait is AsyncOperation op) ready = op.isDone;
                else ready = true;
                if (ready) Step(c);
            }
        }

        internal static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (!invokes.Contains(i)) continue;
                if (!i.owner) { invokes.Remove(i); continue; }
                if (Time.t + 1e-6 < i.at) continue;
                if (i.repeatRate > 0f) i.at += i.repeatRate; else invokes.Remove(i);
                Send(i.owner, i.name);
            }
        }

        internal static void Destroy(Object o, float t)
        {
            if (!o) return;
            if (t > 0f) timed.Add(new KeyValuePair<double, Object>(Time.t + t, o));
            else if (!pending.Contains(o)) pending.Add(o);
        }

        internal static void EndFrame()
        {
            foreach (var p in timed.ToArray()) if (Time.t + 1e-6 >= p.Key) { timed.Remove(p); Destroy(p.Value, 0f); }
            Flush();
        }
        /// <summary>Runs a pending scene load and the pending destroys (also at the start of a frame, for calls made between frames).</summary>
        internal static void Flush()
        {
            SceneManager.LoadPending();
            while (pending.Count > 0)
            {
                var l = pending.ToArray();
                pending.Clear();
                foreach (var o in l) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (!o) return;
            if (o is GameObject g)
            {
                if (g.activeInHierarchy) g.Deactivate();
                Kill(g);
                g.transform.par?.kids.Remove(g.transform);
            }
            else if (o is Transform) Debug.LogError("Can't destroy Transform component of '" + o.name + "'.");
            else if (o is Component c)
            {
                if (c is MonoBehaviour m) m.Sleep();
                KillComponent(c);
                c.go.comps.Remove(c);
            }
            else o.destroyed = true;
        }
        static void Kill(GameObject g)
        {
            foreach (var c in g.comps.ToArray()) KillComponent(c);
            g.destroyed = true;
            objects.Remove(g);
            foreach (var k in g.transform.kids.ToArray()) Kill(k.go);
        }
        static void KillComponent(Component c)
        {
            if (c is MonoBehaviour m)
            {
                m.StopAllCoroutines();
                m.CancelInvoke();
                if (m.awoken && !m.destroyed) Send(m, "OnDestroy");
                behaviours.Remove(m);
            }
            c.destroyed = true;
        }
    }
}
