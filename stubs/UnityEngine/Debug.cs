// Stand-in for the engine's UnityEngine.Debug: writes what the game logs to standard output and error.
namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { System.Console.Out.WriteLine(message); }
        public static void LogWarning(object message) { System.Console.Out.WriteLine("Warning: " + message); }
        public static void LogError(object message) { System.Console.Error.WriteLine("Error: " + message); }
    }
}
