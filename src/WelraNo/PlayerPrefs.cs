namespace WelraNo
{
    /// <summary>
    /// The engine's PlayerPrefs with typed keys: a value is stored under its type and name, so the
    /// same name can hold an int and a string apart, and a key is deleted by its type.
    /// </summary>
    public static class PlayerPrefs
    {
        private static string Key<T>(string key)
        {
            return typeof(T).Name + "." + key;
        }

        public static int GetInt(string key, int defaultValue = 0) { return UnityEngine.PlayerPrefs.GetInt(Key<int>(key), defaultValue); }
        public static void SetInt(string key, int value) { UnityEngine.PlayerPrefs.SetInt(Key<int>(key), value); }

        public static float GetFloat(string key, float defaultValue = 0f) { return UnityEngine.PlayerPrefs.GetFloat(Key<float>(key), defaultValue); }
        public static void SetFloat(string key, float value) { UnityEngine.PlayerPrefs.SetFloat(Key<float>(key), value); }

        public static string GetString(string key, string defaultValue = "") { return UnityEngine.PlayerPrefs.GetString(Key<string>(key), defaultValue); }
        public static void SetString(string key, string value) { UnityEngine.PlayerPrefs.SetString(Key<string>(key), value); }

        public static bool GetBool(string key, bool defaultValue = false) { return UnityEngine.PlayerPrefs.GetInt(Key<bool>(key), defaultValue ? 1 : 0) == 1; }
        public static void SetBool(string key, bool value) { UnityEngine.PlayerPrefs.SetInt(Key<bool>(key), value ? 1 : 0); }

        public static void DeleteKey<T>(string key) { UnityEngine.PlayerPrefs.DeleteKey(Key<T>(key)); }

        public static void DeleteAll() { UnityEngine.PlayerPrefs.DeleteAll(); }

        public static void Save() { UnityEngine.PlayerPrefs.Save(); }
    }
}
