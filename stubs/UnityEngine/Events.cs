// Stand-in for the engine's UnityEngine.Events: UnityAction delegates and UnityEvent lists of listeners, invoked in order.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [System.Serializable]
    public abstract class UnityEventCalls<TAction> where TAction : System.Delegate
    {
        protected readonly List<TAction> listeners = new List<TAction>();
        public void AddListener(TAction call) { listeners.Add(call); }
        public void RemoveListener(TAction call) { listeners.Remove(call); }
        // A listener may add or remove listeners while it runs; the call goes to those present when it started.
        protected TAction[] Current() { return listeners.ToArray(); }
    }

    [System.Serializable]
    public class UnityEvent : UnityEventCalls<UnityAction>
    {
        public void Invoke() { foreach (var l in Current()) l(); }
    }

    [System.Serializable]
    public class UnityEvent<T0> : UnityEventCalls<UnityAction<T0>>
    {
        public void Invoke(T0 arg0) { foreach (var l in Current()) l(arg0); }
    }
}
