// Stand-in for the engine's UnityEngine.SceneManagement: scenes are builders the host registered by name.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Only Single exists here; Unity also has Additive.
    /// </summary>
    public enum LoadSceneMode { Single = 0 }

    public partial struct Scene
    {
        internal Scene(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; }
        public string name { get; }
        public int buildIndex { get; }
        public bool IsValid() { return name != null; }
        public static bool operator ==(Scene a, Scene b) { return a.name == b.name && a.buildIndex == b.buildIndex; }
        public static bool operator !=(Scene a, Scene b) { return !(a == b); }
        public override bool Equals(object o) { return o is Scene s && this == s; }
        public override int GetHashCode() { return (name ?? "").GetHashCode() ^ buildIndex; }
    }

    public static partial class SceneManager
    {
        static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        static Scene active = new Scene("", -1);
        static string pending;
        internal static bool inFrame;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        public static Scene GetActiveScene() { return active; }
        /// <summary>
        /// Any registered scene is found here, loaded or not; Unity only finds loaded scenes.
        /// </summary>
        public static Scene GetSceneByName(string name) { int i = IndexOf(name); return i < 0 ? default(Scene) : new Scene(name, i); }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (IndexOf(sceneName) < 0) { Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings"); return; }
            if (inFrame) pending = sceneName; else Load(sceneName);
        }

        static int IndexOf(string name) { return scenes.FindIndex(p => p.Key == name); }

        internal static void Register(string name, Action build)
        {
            int i = IndexOf(name);
            if (i >= 0) scenes[i] = new KeyValuePair<string, Action>(name, build); else scenes.Add(new KeyValuePair<string, Action>(name, build));
        }

        internal static void Reset()
        {
            scenes.Clear();
            pending = null; inFrame = false;
            active = new Scene("", -1);
            sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null;
        }

        // At the end of a frame a scene asked for during it is loaded.
        internal static void LoadPending()
        {
            if (pending == null) return;
            string name = pending;
            pending = null;
            Load(name);
        }

        static void Load(string name)
        {
            Scene old = active;
            World.DestroyAll(true);
            if (old.IsValid() && old.name != "") sceneUnloaded?.Invoke(old);
            active = new Scene(name, IndexOf(name));
            World.deferWake++;
            try { scenes[IndexOf(name)].Value?.Invoke(); }
            finally { World.deferWake--; }
            World.WakeAll();
            activeSceneChanged?.Invoke(old, active);
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }
    }
}
