// Stand-in for the engine's UnityEvent: a list of runtime listeners called in order on Invoke (a copy made by Instantiate starts with none, as in the engine).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> calls = new List<Delegate>();

        public void RemoveAllListeners() { calls.Clear(); }

        internal void Add(Delegate call) { calls.Add(call); }

        internal void Remove(Delegate call) { calls.RemoveAll(c => c.Equals(call)); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }

        public void RemoveListener(UnityAction call) { Remove(call); }

        public void Invoke()
        {
            foreach (Delegate d in calls.ToArray()) ((UnityAction)d)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }

        public void RemoveListener(UnityAction<T0> call) { Remove(call); }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in calls.ToArray()) ((UnityAction<T0>)d)(arg0);
        }
    }
}
