// Stand-in for Unity's UnityEngine.Events: UnityAction delegates and UnityEvent with runtime listeners only (no
// persistent, inspector-set calls). Listener lists are not serialized, so a cloned widget starts with no listeners,
// as Unity's runtime listeners behave after Instantiate.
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

        protected void AddCall(Delegate call)
        {
            if (call != null)
            {
                Calls.Add(call);
            }
        }

        protected void RemoveCall(Delegate call)
        {
            int index = Calls.FindIndex(c => c.Equals(call));
            if (index >= 0)
            {
                Calls.RemoveAt(index);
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

        public void RemoveListener(UnityAction call)
        {
            RemoveCall(call);
        }

        public void Invoke()
        {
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

        public void RemoveListener(UnityAction<T0> call)
        {
            RemoveCall(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate call in GetCalls())
            {
                ((UnityAction<T0>)call)(arg0);
            }
        }
    }
}
