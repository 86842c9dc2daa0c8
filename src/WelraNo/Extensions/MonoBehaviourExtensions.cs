using System;
using System.Collections;
using UnityEngine;

namespace WelraNo.Extensions
{
    /// <summary>
    /// Delayed calls run as coroutines of the calling behaviour, so they stop with it.
    /// </summary>
    public static class MonoBehaviourExtensions
    {
        /// <summary>
        /// Calls action after delay seconds of game time.
        /// </summary>
        public static Coroutine FireAction(this MonoBehaviour behaviour, float delay, Action action)
        {
            return behaviour.StartCoroutine(Fire(delay, action));
        }

        private static IEnumerator Fire(float delay, Action action)
        {
            yield return new WaitForSeconds(delay);
            action();
        }
    }
}
