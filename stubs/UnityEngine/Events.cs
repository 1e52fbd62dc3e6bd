// Stand-in for the Unity engine: UnityEvent and UnityAction. Listeners that a scene wires in the inspector
// are added by the host with AddListener, like the ones that scripts add.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    public enum UnityEventCallState { Off, EditorAndRuntime, RuntimeOnly }

    [Serializable]
    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> m_Calls = new List<Delegate>();

        /// <summary>
        /// Counts every listener, including those a script added, and the persistent getters below
        /// read that same list; Unity counts and reads only the listeners set in the inspector.
        /// </summary>
        public int GetPersistentEventCount() => m_Calls.Count;
        public string GetPersistentMethodName(int index) => m_Calls[index].Method.Name;
        public Object GetPersistentTarget(int index) => m_Calls[index].Target as Object;
        /// <summary>
        /// Ignored here; in Unity a persistent listener set to Off is skipped by Invoke.
        /// </summary>
        public void SetPersistentListenerState(int index, UnityEventCallState state) { }
        public void RemoveAllListeners() => m_Calls.Clear();

        protected void Add(Delegate call) { if (call != null) m_Calls.Add(call); }
        protected void Remove(Delegate call) { int i = m_Calls.LastIndexOf(call); if (i >= 0) m_Calls.RemoveAt(i); }

        protected void InvokeAll(params object[] args)
        {
            foreach (var call in m_Calls.ToArray())
            {
                if (call.Target is Object target && !target) continue;
                try
                {
                    call.DynamicInvoke(args);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e);
                }
            }
        }

        // Instantiate points the copy's listeners at the cloned objects.
        internal void CopyCallsFrom(UnityEventBase other, Func<object, object> map)
        {
            m_Calls.Clear();
            foreach (var call in other.m_Calls)
            {
                object target = call.Target != null ? map(call.Target) : null;
                m_Calls.Add(target != null && target != call.Target ? Delegate.CreateDelegate(call.GetType(), target, call.Method) : call);
            }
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

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1, T2> call) => Remove(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) => InvokeAll(arg0, arg1, arg2);
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2, T3> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2, T3> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1, T2, T3> call) => Remove(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3) => InvokeAll(arg0, arg1, arg2, arg3);
    }
}
