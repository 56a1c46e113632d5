// Stand-in for Unity's UnityEngine.Events: UnityAction delegates and UnityEvent. Runtime listeners are not
// serialized, so a cloned widget starts without them, as in Unity; the persistent calls that a scene or prefab sets
// in the inspector are serialized (target and method name), so Instantiate re-points them at the clone.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] private List<Delegate> m_Calls = new List<Delegate>();
        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        [Serializable]
        private class PersistentCall
        {
            public Object target;
            public string methodName;
            public Object argument;
        }

        /// <summary>A call set in the inspector, with no argument or an object one (the host's scene builders set them
        /// as the scene files would).</summary>
        public void AddPersistentListener(Object target, string methodName, Object argument = null)
        {
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });
        }

        protected void InvokePersistentCalls()
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                if (call.target && call.argument)
                {
                    call.target.GetType().GetMethod(call.methodName, new[] { call.argument.GetType() }).Invoke(call.target, new object[] { call.argument });
                }
                else if (call.target)
                {
                    call.target.GetType().GetMethod(call.methodName, Type.EmptyTypes).Invoke(call.target, null);
                }
            }
        }

        protected void AddCall(Delegate call)
        {
            if (call != null)
            {
                Calls.Add(call);
            }
        }

        protected Delegate[] GetCalls()
        {
            return Calls.ToArray();
        }

        private List<Delegate> Calls
        {
            get { return m_Calls ?? (m_Calls = new List<Delegate>()); }
        }

        public void RemoveAllListeners()
        {
            Calls.Clear();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            AddCall(call);
        }

        public void Invoke()
        {
            InvokePersistentCalls();
            foreach (Delegate call in GetCalls())
            {
                ((UnityAction)call)();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            AddCall(call);
        }

        public void Invoke(T0 arg0)
        {
            InvokePersistentCalls();
            foreach (Delegate call in GetCalls())
            {
                ((UnityAction<T0>)call)(arg0);
            }
        }
    }
}
