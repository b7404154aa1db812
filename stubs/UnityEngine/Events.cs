// Stand-in for the Unity engine (UnityEngine.Events): plain UnityEvents with runtime and persistent (inspector) listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// Only Off and RuntimeOnly exist in this stub; Unity's enum also has EditorAndRuntime with the
    /// value 1.
    /// </summary>
    public enum UnityEventCallState { Off = 0, RuntimeOnly = 2 }

    /// <summary>Persistent listeners (as set in the inspector, switched by SetPersistentListenerState) run before runtime ones.</summary>
    public abstract class UnityEventBase
    {
        class Persistent { public Delegate call; public UnityEventCallState state; }
        readonly List<Persistent> persistent = new List<Persistent>();
        readonly List<Delegate> runtime = new List<Delegate>();

        protected void AddPersistent(Delegate call) { persistent.Add(new Persistent { call = call, state = UnityEventCallState.RuntimeOnly }); }
        protected void AddRuntime(Delegate call) { runtime.Add(call); }
        protected void RemoveRuntime(Delegate call) { runtime.RemoveAll(d => d.Equals(call)); }

        public void RemoveAllListeners() { runtime.Clear(); }
        public void SetPersistentListenerState(int index, UnityEventCallState state) { persistent[index].state = state; }

        protected List<Delegate> Calls()
        {
            var list = new List<Delegate>();
            foreach (var p in persistent) if (p.state != UnityEventCallState.Off) list.Add(p.call);
            list.AddRange(runtime);
            return list;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddRuntime(call); }
        public void RemoveListener(UnityAction call) { RemoveRuntime(call); }
        /// <summary>Host: adds a persistent listener as the inspector would (state RuntimeOnly).</summary>
        public void AddPersistentListener(UnityAction call) { AddPersistent(call); }
        public void Invoke() { foreach (var c in Calls()) ((UnityAction)c)(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddRuntime(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveRuntime(call); }
        public void Invoke(T0 arg0) { foreach (var c in Calls()) ((UnityAction<T0>)c)(arg0); }
    }
}
