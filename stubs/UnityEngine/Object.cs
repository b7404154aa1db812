// Stand-in for the Unity engine (UnityEngine): objects, components and the lifecycle; plain, no rendering.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Base of engine objects; a destroyed object equals null and is false as a bool.</summary>
    public class Object
    {
        string _name = "";
        internal bool destroyed;
        public virtual string name { get { return _name; } set { _name = value; } }

        static bool Dead(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => a is null || b is null ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);
        public override bool Equals(object o) => o is null ? destroyed : ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().FullName + ")";

        /// <summary>Destroys at the end of the frame, or t seconds (scaled) later.</summary>
        public static void Destroy(Object obj, float t = 0f) => World.Destroy(obj, t);
        public static T Instantiate<T>(T original) where T : Object => Cloner.Instantiate(original, null, false, default, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Cloner.Instantiate(original, null, true, position, rotation);

        /// <summary>
        /// This search looks only at components of active objects. With T as GameObject or a
        /// ScriptableObject type it gives null, where Unity also finds loaded objects of those
        /// types.
        /// </summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var g in World.objects.ToArray())
                if (g.activeInHierarchy) foreach (var c in g.comps) if (c is T t) return t;
            return null;
        }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var l = new List<T>();
            foreach (var g in World.objects.ToArray())
                if (g.activeInHierarchy) foreach (var c in g.comps) if (c is T t) l.Add(t);
            return l.ToArray();
        }
    }

    /// <summary>A part of a GameObject.</summary>
    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get { return go.name; } set { go.name = value; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public bool CompareTag(string t) => go.tag == t;
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type t) => go.GetComponent(t);
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
    }

    /// <summary>A component that can be switched on and off.</summary>
    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour m && !m.destroyed && go.activeInHierarchy)
                {
                    if (value) m.Wake();
                    else m.Disable();
                }
            }
        }
        public bool isActiveAndEnabled => _enabled && go != null && go.activeInHierarchy;
    }

    /// <summary>Game scripts: the engine calls their messages by name (private ones too).</summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, live, started;

        internal void Wake()
        {
            if (!awoken) { awoken = true; World.Send(this, "Awake"); }
            if (enabled && !live && !destroyed && go.activeInHierarchy) { live = true; World.Send(this, "OnEnable"); }
        }
        internal void Sleep()
        {
            StopAllCoroutines();
            Disable();
        }
        internal void Disable() { if (live) { live = false; World.Send(this, "OnDisable"); } }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) return null;
            if (!go.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!"); return null; }
            var c = new Coroutine { owner = this, root = routine };
            c.stack.Push(routine);
            World.coroutines.Add(c);
            World.Step(c);
            return c;
        }
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var c in World.coroutines.ToArray()) if (c.owner == this && c.root == routine) World.Finish(c);
        }
        public void StopAllCoroutines()
        {
            foreach (var c in World.coroutines.ToArray()) if (ReferenceEquals(c.owner, this)) World.Finish(c);
        }

        public void Invoke(string methodName, float time) => World.invokes.Add(new World.Invocation { owner = this, name = methodName, at = Time.t + time });
        public void InvokeRepeating(string methodName, float time, float repeatRate) => World.invokes.Add(new World.Invocation { owner = this, name = methodName, at = Time.t + time, repeatRate = repeatRate });
        public void CancelInvoke() => World.invokes.RemoveAll(i => ReferenceEquals(i.owner, this));
        public void CancelInvoke(string methodName) => World.invokes.RemoveAll(i => ReferenceEquals(i.owner, this) && i.name == methodName);
    }

    /// <summary>Thrown, as in Unity, when a destroyed object is used.</summary>
    public class MissingReferenceException : SystemException { public MissingReferenceException(string message) : base(message) { } }

    /// <summary>A node of the scene: components, a transform, active state.</summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool localActive = true, asset;
        /// <summary>
        /// Any string is accepted as a tag here, whereas Unity throws when a tag not defined in the
        /// project is set.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is accepted as a layer here, whereas Unity reports an error for layers outside 0
        /// to 31. A larger value also makes the 1 &lt;&lt; layer mask test in raycasts wrap around.
        /// </summary>
        public int layer { get; set; }

        public GameObject(string name) : this(name, true) { }
        public GameObject(string name, params Type[] components) : this(name, true) { foreach (var t in components) AddComponent(t); }
        internal GameObject(string name, bool withTransform)
        {
            this.name = name;
            if (withTransform) comps.Add(new Transform { go = this });
            World.objects.Add(this);
        }

        public Transform transform => (Transform)comps[0];
        public GameObject gameObject => this;
        public bool activeSelf => localActive;
        public bool activeInHierarchy
        {
            get
            {
                if (!localActive || destroyed) return false;
                var p = comps.Count > 0 ? transform.par : null;
                return p is null ? !asset : p.go.activeInHierarchy;
            }
        }
        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (destroyed) throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
            if (localActive == value) return;
            bool was = activeInHierarchy;
            localActive = value;
            if (was != activeInHierarchy) { if (value) Activate(); else Deactivate(); }
        }
        internal void Activate()
        {
            foreach (var c in comps.ToArray()) if (c is MonoBehaviour m && !m.destroyed && activeInHierarchy) m.Wake();
            foreach (var k in transform.kids.ToArray()) if (k.go.localActive && activeInHierarchy) k.go.Activate();
        }
        internal void Deactivate()
        {
            foreach (var c in comps.ToArray()) if (c is MonoBehaviour m) m.Sleep();
            foreach (var k in transform.kids.ToArray()) if (k.go.localActive) k.go.Deactivate();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type t)
        {
            if (typeof(Transform).IsAssignableFrom(t))
            {
                if (t.IsInstanceOfType(transform)) return transform;
                var nt = (Transform)Activator.CreateInstance(t, true);
                transform.MoveTo(nt);
                return nt;
            }
            foreach (RequireComponent rc in t.GetCustomAttributes(typeof(RequireComponent), true))
                if (rc.m_Type0 != null && !rc.m_Type0.IsAbstract && !rc.m_Type0.IsInterface && GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
            var c = (Component)Activator.CreateInstance(t, true);
            c.go = this;
            comps.Add(c);
            if (c is MonoBehaviour m) { World.behaviours.Add(m); if (activeInHierarchy) m.Wake(); }
            return c;
        }

        public T GetComponent<T>() { foreach (var c in comps) if (c is T t) return t; return default(T); }
        public Component GetComponent(Type type) { foreach (var c in comps) if (type.IsInstanceOfType(c)) return c; return null; }
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var l = new List<T>(); Collect(l, includeInactive, true); return l.Count > 0 ? l[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var l = new List<T>(); Collect(l, includeInactive, false); return l.ToArray();
        }
        void Collect<T>(List<T> into, bool inactive, bool one)
        {
            if (!inactive && !activeInHierarchy) return;
            foreach (var c in comps) if (c is T t) { into.Add(t); if (one) return; }
            foreach (var k in transform.kids) { k.go.Collect(into, inactive, one); if (one && into.Count > 0) return; }
        }
        public T GetComponentInParent<T>()
        {
            for (var t = transform; !(t is null); t = t.par)
                if (t.go.activeInHierarchy) foreach (var c in t.go.comps) if (c is T r) return r;
            return default(T);
        }

        /// <summary>Calls the named method (0 or 1 parameter) on every MonoBehaviour of this object.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (var c in comps.ToArray()) if (c is MonoBehaviour m && !m.destroyed) World.Send(m, methodName, value, true);
        }
    }

    /// <summary>Data assets; CreateInstance calls Awake and OnEnable by name.</summary>
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type t)
        {
            var o = (ScriptableObject)Activator.CreateInstance(t, true);
            World.Send(o, "Awake"); World.Send(o, "OnEnable");
            return o;
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class RequireComponent : Attribute
    {
        /// <summary>
        /// This stub stores one required type, whereas Unity's attribute also has constructors
        /// taking two or three types.
        /// </summary>
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}
