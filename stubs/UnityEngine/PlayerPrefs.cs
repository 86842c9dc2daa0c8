// Stand-in for the engine's UnityEngine.PlayerPrefs: small saved values, kept in a JSON file under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static partial class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, float> floats = new Dictionary<string, float>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }
        static Store store;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
        static Store Data { get { if (store == null) Reload(); return store; } }

        internal static void Reload()
        {
            store = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(FilePath)) ?? new Store() : new Store();
        }

        public static void Save() { File.WriteAllText(FilePath, JsonConvert.SerializeObject(Data, Formatting.Indented)); }

        /// <summary>
        /// Every set writes the file at once, where the engine keeps changes in memory until Save
        /// or quit.
        /// </summary>
        public static void SetInt(string key, int value) { DeleteKey(key, false); Data.ints[key] = value; Save(); }
        public static void SetFloat(string key, float value) { DeleteKey(key, false); Data.floats[key] = value; Save(); }
        public static void SetString(string key, string value) { DeleteKey(key, false); Data.strings[key] = value; Save(); }
        public static int GetInt(string key, int defaultValue = 0) { return Data.ints.TryGetValue(key, out int v) ? v : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return Data.floats.TryGetValue(key, out float v) ? v : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Data.strings.TryGetValue(key, out string v) ? v : defaultValue; }
        public static void DeleteKey(string key) { DeleteKey(key, true); }
        static void DeleteKey(string key, bool save)
        {
            Data.ints.Remove(key); Data.floats.Remove(key); Data.strings.Remove(key);
            if (save) Save();
        }
        public static void DeleteAll() { store = new Store(); Save(); }
    }
}
