// Stand-in for the Unity engine (UnityEngine.Events): UnityEvent and UnityAction; listeners are called in the order added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract partial class UnityEventBase
    {
        /// <summary>
        /// Holds only the listeners added in code, while Unity's UnityEvent also calls the ones set
        /// in the inspector.
        /// </summary>
        internal List<Delegate> m_Calls = new List<Delegate>();
        protected void Add(Delegate call) { if (call != null) m_Calls.Add(call); }
        protected Delegate[] Calls => m_Calls.ToArray();
    }

    [Serializable]
    public partial class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void Invoke() { foreach (UnityAction c in Calls) c(); }
    }

    [Serializable]
    public abstract partial class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> c in Calls) c(arg0); }
    }
}
