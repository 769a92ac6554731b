// Stand-in for Unity's events (UnityEngine.Events): UnityAction delegates and UnityEvent with runtime listeners
// (not copied by Instantiate) and editor-wired persistent calls (copied, targets remapped to the clones).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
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
        // Runtime listeners live outside the event's fields, so a copied event starts without them (as in Unity).
        static readonly ConditionalWeakTable<UnityEventBase, List<Delegate>> runtime = new ConditionalWeakTable<UnityEventBase, List<Delegate>>();
        internal List<PersistentCall> persistentCalls; // internal, not private: the engine copies it into clones

        List<Delegate> Listeners => runtime.GetValue(this, _ => new List<Delegate>());
        protected void Add(Delegate d) { if (d != null) Listeners.Add(d); }
        protected void Remove(Delegate d) => Listeners.Remove(d);
        public void RemoveAllListeners() => Listeners.Clear();

        internal void AddPersistent(Delegate d)
        {
            if (!(d?.Target is Object target)) throw new ArgumentException("A persistent listener must be a method of a UnityEngine.Object.");
            (persistentCalls ??= new List<PersistentCall>()).Add(new PersistentCall { target = target, method = d.Method });
        }

        protected void InvokeAll(params object[] args)
        {
            try
            {
                if (persistentCalls != null)
                    foreach (PersistentCall call in persistentCalls.ToArray())
                        if (call.target != null) call.method.Invoke(call.target, args);
                foreach (Delegate d in Listeners.ToArray()) d.DynamicInvoke(args);
            }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() => InvokeAll();
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) => InvokeAll(arg0);
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);
        public void Invoke(T0 arg0, T1 arg1) => InvokeAll(arg0, arg1);
    }
}

namespace UnityEditor.Events
{
    using UnityEngine.Events;

    // What wiring an event in the inspector does: the host (in the editor's place) adds calls that Instantiate copies.
    public static class UnityEventTools
    {
        public static void AddPersistentListener(UnityEvent ev, UnityAction call) => ev.AddPersistent(call);
        public static void AddPersistentListener<T0>(UnityEvent<T0> ev, UnityAction<T0> call) => ev.AddPersistent(call);
        public static void AddPersistentListener<T0, T1>(UnityEvent<T0, T1> ev, UnityAction<T0, T1> call) => ev.AddPersistent(call);
    }
}
