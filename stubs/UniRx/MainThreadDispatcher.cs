// Stand-in for UniRx's MainThreadDispatcher: starts coroutines on a hidden object kept across scenes, and runs
// actions posted from any thread in that object's Update on the main thread.
using System;
using System.Collections;
using System.Collections.Concurrent;
using UnityEngine;

namespace UniRx
{
    public sealed class MainThreadDispatcher : MonoBehaviour
    {
        static MainThreadDispatcher instance;
        static readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();

        /// <summary>Makes the hidden object when there is none (the first call, or after the engine was reset).</summary>
        internal static MainThreadDispatcher Ensure()
        {
            if (instance == null)
            {
                while (queue.TryDequeue(out _)) { }
                var go = new GameObject("MainThreadDispatcher");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<MainThreadDispatcher>();
            }
            return instance;
        }

        public static new Coroutine StartCoroutine(IEnumerator routine)
        {
            return ((MonoBehaviour)Ensure()).StartCoroutine(routine);
        }

        internal static void Post(Action action) { queue.Enqueue(action); }

        void Update()
        {
            int n = queue.Count;
            while (n-- > 0 && queue.TryDequeue(out var action))
            {
                try { action(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
