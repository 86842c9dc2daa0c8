using UnityEngine;

namespace WelraNo.Settings
{
    /// <summary>
    /// One settings asset per type, loaded on first use from Resources/Settings/ under the type's
    /// name. A type without an asset gets a fresh instance with its field defaults.
    /// </summary>
    public class Settings<T> : ScriptableObject where T : Settings<T>
    {
        private static T _instance;

        public static T instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = Resources.Load<T>("Settings/" + typeof(T).Name);
                    if (_instance == null) _instance = CreateInstance<T>();
                }

                return _instance;
            }
        }
    }
}
