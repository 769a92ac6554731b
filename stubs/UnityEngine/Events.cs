// Stand-in for Unity's events (UnityEngine.Events): UnityEvents that call what was wired to them in the editor
// (persistent calls, copied by Instantiate with their targets remapped to the clones).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    // An editor-wired call: a method on an object of the scene, kept by target and method so a clone calls its own copy.
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public MethodInfo method;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        internal List<PersistentCall> persistentCalls; // internal, not private: the engine copies it into clones

        internal void AddPersistent(Delegate d)
        {
            if (!(d?.Target is Object target)) throw new ArgumentException("A persistent listener must be a method of a UnityEngine.Object.");
            (persistentCalls ??= new List<PersistentCall>()).Add(new PersistentCall { target = target, method = d.Method });
        }

        protected void InvokeAll(params object[] args)
        {
            if (persistentCalls == null) return;
            try
            {
                foreach (PersistentCall call in persistentCalls.ToArray())
                    if (call.target != null) call.method.Invoke(call.target, args);
            }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }
    }

    /// <summary>
    /// Unity's UnityEvent also has runtime AddListener and RemoveListener; here only persistent
    /// calls are kept and invoked.
    /// </summary>
    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void Invoke(T0 arg0) => InvokeAll(arg0);
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void Invoke(T0 arg0, T1 arg1) => InvokeAll(arg0, arg1);
    }
}

namespace UnityEditor.Events
{
    using UnityEngine.Events;

    // What wiring an event in the inspector does: the host (in the editor's place) adds calls that Instantiate copies.
    public static class UnityEventTools
    {
        public static void AddPersistentListener<T0>(UnityEvent<T0> ev, UnityAction<T0> call) => ev.AddPersistent(call);
        public static void AddPersistentListener<T0, T1>(UnityEvent<T0, T1> ev, UnityAction<T0, T1> call) => ev.AddPersistent(call);
    }
}
