// Stand-in for Unity's UnityEvent and UnityEvent<T>, written from the project's callers: runtime
// listeners (AddListener, RemoveListener, Invoke) and persistent listeners, which the inspector would
// add and which the stand-in adds through AddPersistentListener (stand-in only).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class PersistentCall
    {
        public Object m_Target;
        public string m_MethodName;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        public int GetPersistentEventCount() => m_PersistentCalls.Count;
        public Object GetPersistentTarget(int index) => m_PersistentCalls[index].m_Target;

        /// <summary>Stand-in only: adds a listener as the inspector would save it.</summary>
        public void AddPersistentListener(Object target, string methodName)
            => m_PersistentCalls.Add(new PersistentCall { m_Target = target, m_MethodName = methodName });

        protected void InvokePersistent(object[] args)
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                if (call.m_Target) { StandInEngine.SendMessageTo(call.m_Target, call.m_MethodName, args); }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] private List<UnityAction> m_listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => Listeners.Add(call);
        /// <summary>
        /// Removes only the first matching entry of a listener added twice; Unity's RemoveListener
        /// removes every matching one.
        /// </summary>
        public void RemoveListener(UnityAction call) => Listeners.Remove(call);
        private List<UnityAction> Listeners => m_listeners ??= new List<UnityAction>();

        public void Invoke()
        {
            InvokePersistent(new object[0]);
            foreach (UnityAction listener in Listeners.ToArray()) { listener(); }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] private List<UnityAction<T0>> m_listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => Listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => Listeners.Remove(call);
        private List<UnityAction<T0>> Listeners => m_listeners ??= new List<UnityAction<T0>>();

        public void Invoke(T0 arg0)
        {
            InvokePersistent(new object[] { arg0 });
            foreach (UnityAction<T0> listener in Listeners.ToArray()) { listener(arg0); }
        }
    }
}
