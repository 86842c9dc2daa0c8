// Stand-in for SRF's SRSingleton<T> (SRF.Components): a MonoBehaviour whose live instance is reachable through
// Instance; Awake registers it, and Instance finds it in the scene when Awake did not (null when none is alive).
using UnityEngine;

namespace SRF.Components
{
    public abstract class SRSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null) instance = FindObjectOfType<T>();
                return instance;
            }
        }

        public static bool HasInstance { get { return Instance != null; } }

        protected virtual void Awake() { instance = this as T; }
    }
}
