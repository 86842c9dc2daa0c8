/*
 * Keeps one GamePlayer in memory as the current profile. Load reads it by name from PlayerPrefs,
 * and SelectPlayer, AddPlayer and RemovePlayer swap it. The name list is re-read from PlayerPrefs
 * on every access rather than cached. Each setter serializes the whole profile back at once, so
 * Save is needed only for changes made straight to the dictionaries and to flush to disc.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// Game profiles kept in PlayerPrefs: the list of names under PLAYERS and each profile's typed
/// values as JSON under PLAYER.name. Values are written to PlayerPrefs as they are set; Save
/// writes the list and flushes PlayerPrefs to disc. Before any profile is selected, player is an
/// unnamed profile that is not in the list.
/// </summary>
public static class PlayerManager
{
    private static GamePlayer _player;

    public static GamePlayer player
    {
        get
        {
            // The unnamed profile lives under the key "PLAYER." with nothing after the dot.
            if (_player == null) _player = Load("");
            return _player;
        }
    }

    public static List<string> players
    {
        // Each read returns a new list, so changes to it are not stored; a stored JSON null gives
        // an empty list.
        get { return JsonConvert.DeserializeObject<List<string>>(WelraNo.PlayerPrefs.GetString("PLAYERS", "[]")) ?? new List<string>(); }
    }

    public static bool PlayerNameExists(string name)
    {
        return players.Contains(name);
    }

    /// <summary>
    /// Adds a new, empty profile and selects it. An existing name is selected with its values.
    /// </summary>
    public static void AddPlayer(string name)
    {
        var names = players;
        // Duplicates are never added, so the single Remove in RemovePlayer clears a name fully.
        if (!names.Contains(name))
        {
            names.Add(name);
            WelraNo.PlayerPrefs.SetString("PLAYERS", JsonConvert.SerializeObject(names));
        }

        SelectPlayer(name);
        // Writes even an empty profile, so its PLAYER.name key exists right after adding.
        player.Write();
    }

    public static void SelectPlayer(string name)
    {
        _player = Load(name);
    }

    public static void RemovePlayer(string name)
    {
        var names = players;
        names.Remove(name);
        WelraNo.PlayerPrefs.SetString("PLAYERS", JsonConvert.SerializeObject(names));
        WelraNo.PlayerPrefs.DeleteKey<string>("PLAYER." + name);

        // Afterwards player falls back to the unnamed profile, not to another listed one.
        if (_player != null && _player.name == name) _player = null;
    }

    public static void Save()
    {
        player.Write();
        WelraNo.PlayerPrefs.Save();
    }

    private static GamePlayer Load(string name)
    {
        // An absent key reads as an empty string, which Json.NET turns into null, giving a fresh
        // profile. The name is set afterwards and overrides any name in the JSON.
        var loaded = JsonConvert.DeserializeObject<GamePlayer>(WelraNo.PlayerPrefs.GetString("PLAYER." + name, "")) ?? new GamePlayer();
        loaded.name = name;
        return loaded;
    }

    public class GamePlayer
    {
        public enum StoreTypeEnum
        {
            Integers,
            Floats,
            Strings,
            Bools
        }

        public string name;
        public Dictionary<string, int> integers = new Dictionary<string, int>();
        public Dictionary<string, float> floats = new Dictionary<string, float>();
        public Dictionary<string, string> strings = new Dictionary<string, string>();
        public Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public int GetInt(string key, int defaultValue = 0) { return Get(integers, key, defaultValue); }
        /// <summary>
        /// Every setter re-serializes the whole profile into PlayerPrefs; nothing reaches disc
        /// until Save.
        /// </summary>
        public void SetInt(string key, int value) { integers[key] = value; Write(); }

        public string GetString(string key, string defaultValue = "") { return Get(strings, key, defaultValue); }
        public void SetString(string key, string value) { strings[key] = value; Write(); }

        public bool GetBool(string key, bool defaultValue = false) { return Get(bools, key, defaultValue); }
        public void SetBool(string key, bool value) { bools[key] = value; Write(); }

        public void DeleteKey(string key, StoreTypeEnum storeType)
        {
            switch (storeType)
            {
                case StoreTypeEnum.Integers: integers.Remove(key); break;
                case StoreTypeEnum.Floats: floats.Remove(key); break;
                case StoreTypeEnum.Strings: strings.Remove(key); break;
                case StoreTypeEnum.Bools: bools.Remove(key); break;
            }

            // Writes even when the key was absent.
            Write();
        }

        /// <summary>
        /// The profile stays in the list and keeps its key, which now holds empty maps.
        /// </summary>
        public void DeleteAll()
        {
            integers.Clear();
            floats.Clear();
            strings.Clear();
            bools.Clear();
            Write();
        }

        internal void Write()
        {
            WelraNo.PlayerPrefs.SetString("PLAYER." + name, JsonConvert.SerializeObject(this));
        }

        private static TValue Get<TValue>(Dictionary<string, TValue> store, string key, TValue defaultValue)
        {
            TValue value;
            // The default is used only when the key is absent, never for a stored value that
            // equals it.
            return store.TryGetValue(key, out value) ? value : defaultValue;
        }
    }
}
