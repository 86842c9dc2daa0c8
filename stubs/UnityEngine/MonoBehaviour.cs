// Stand-in for the engine's UnityEngine.MonoBehaviour: the base of the game's scripts; coroutines and Invoke.
using System.Collections;

namespace UnityEngine
{
    public partial class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, onEnableCalled;

        public Coroutine StartCoroutine(IEnumerator routine) { return Scheduler.Start(this, routine); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value) { return Scheduler.Start(this, (IEnumerator)World.CallNamed(this, methodName, value), methodName); }
        public void StopCoroutine(Coroutine routine) { Scheduler.Stop(routine); }

        public void Invoke(string methodName, float time) { Scheduler.Invoke(this, methodName, time, -1f); }
        public void CancelInvoke() { Scheduler.CancelInvoke(this, null); }

        public static void print(object message) { Debug.Log(message); }
    }
}
