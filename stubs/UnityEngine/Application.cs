// Stand-in for the engine's UnityEngine.Application, Screen and QualitySettings: facts about the running program.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, LinuxPlayer = 13 }

    public static partial class Application
    {
        // The folder that TFE_PERSISTENT_DATA_PATH names, else one under the temp folder.
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("TFE_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Path.GetTempPath(), "TFE-persistent");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
        // The player's platform: the system this runs on, unless the host runs it as another (EngineHost.SetPlatform).
        internal static readonly RuntimePlatform system = OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : RuntimePlatform.LinuxPlayer;
        public static RuntimePlatform platform { get; internal set; } = system;
        public static bool isQuitting { get; internal set; }

        public static void Quit() { Quit(0); }
        public static void Quit(int exitCode)
        {
            if (isQuitting) return;
            isQuitting = true;
            foreach (MonoBehaviour mb in World.Running()) World.Call(mb, "OnApplicationQuit");
        }
    }

    public static partial class Screen
    {
        public static int width { get; internal set; } = 1920;
        public static int height { get; internal set; } = 1080;
    }

    public static partial class QualitySettings
    {
        static int level;
        public static int GetQualityLevel() { return level; }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = index; }
    }
}
