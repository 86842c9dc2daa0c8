// The host's side of the engine stand-in: what the engine's player loop does, called by example/ and the tests.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        // Ends every object, forgets the scenes and starts time, input, random, PlayerPrefs and the platform afresh.
        public static void Reset()
        {
            SceneManager.inFrame = false;
            World.deferWake = 0;
            World.DestroyAll(false);
            Scheduler.Reset();
            SceneManager.Reset();
            Physics.Reset();
            Resources.Reset();
            Time.Reset();
            Input.Reset();
            Random.Reset();
            PlayerPrefs.Reload();
            Application.isQuitting = false;
            Application.platform = Application.system;
        }

        // Calls every static [RuntimeInitializeOnLoadMethod] method of that load type in the assembly.
        public static void RunInitMethods(Assembly assembly, RuntimeInitializeLoadType when)
        {
            Type[] types;
            try { types = assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            foreach (Type t in types)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var a = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                    if (a == null || a.loadType != when || m.GetParameters().Length != 0) continue;
                    try { m.Invoke(null, null); }
                    catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                }
        }

        public static void RegisterScene(string name, Action build) { SceneManager.Register(name, build); }

        // Registers an object built in code as an asset (a prefab) under a Resources path; it leaves the scene.
        public static void RegisterResource(string path, Object asset)
        {
            if (asset is GameObject go) go.isAsset = true;
            Resources.Register(path, asset);
        }

        // Builds a prefab asset in code: every object made inside build is out of the scene (no life cycle,
        // not found by Find) until Instantiate copies it.
        public static GameObject Prefab(Func<GameObject> build)
        {
            World.buildingAssets++;
            try { return build(); }
            finally { World.buildingAssets--; }
        }

        // The engine's start: BeforeSceneLoad methods, the first scene, then AfterSceneLoad methods.
        public static void Boot(Assembly assembly, string firstScene)
        {
            RunInitMethods(assembly, RuntimeInitializeLoadType.BeforeSceneLoad);
            if (firstScene != null && SceneManager.GetSceneByName(firstScene).IsValid()) SceneManager.LoadScene(firstScene);
            RunInitMethods(assembly, RuntimeInitializeLoadType.AfterSceneLoad);
        }

        // One frame of the player loop (what was destroyed between frames, e.g. in a scene's Awake, ends before Start).
        public static void Tick(float deltaTime = 1f / 60f)
        {
            SceneManager.inFrame = true;
            try
            {
                Time.Advance(deltaTime);
                Input.BeginFrame();
                World.DestroyDue();
                World.StartNew(World.Running());
                Physics.Step();
                World.CallEach(World.Running(), "Update");
                Scheduler.RunFrame();
                World.CallEach(World.Running(), "LateUpdate");
                World.CallGui(Input.Events());
                Scheduler.RunEndOfFrame();
                World.DestroyDue();
            }
            finally { SceneManager.inFrame = false; }
            SceneManager.LoadPending();
        }

        public static void PressKey(KeyCode key) { Input.Press(key); }
        public static void ReleaseKey(KeyCode key) { Input.Release(key); }
        // The characters form Input.inputString of the next frame, and their keys are down in it.
        public static void TypeText(string characters) { Input.Type(characters); }
        public static void SetMouse(Vector3 position, bool leftButton) { Input.Mouse(position, leftButton); }
        // Turns the mouse wheel for the next frame (one notch is 0.1, as Input.GetAxis("Mouse ScrollWheel") gives it).
        public static void ScrollMouse(float delta) { Input.Scroll(delta); }
        // Runs the player as built for another platform (Application.platform) until the next Reset.
        public static void SetPlatform(RuntimePlatform platform) { Application.platform = platform; }
    }
}
