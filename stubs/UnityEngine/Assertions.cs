// Stand-in for the engine's UnityEngine.Assertions: checks that log when they fail.
namespace UnityEngine.Assertions
{
    public static partial class Assert
    {
        public static void IsTrue(bool condition, string message = null) { if (!condition) Debug.LogError("Assertion failed. " + message); }
        public static void IsFalse(bool condition, string message = null) { IsTrue(!condition, message); }
        public static void IsNotNull(object value, string message = null) { IsTrue(!(value == null || value is Object o && !o), message); }
        public static void IsNull(object value, string message = null) { IsTrue(value == null || value is Object o && !o, message); }
        public static void AreEqual<T>(T expected, T actual, string message = null) { IsTrue(Equals(expected, actual), message); }
        public static void AreNotEqual<T>(T expected, T actual, string message = null) { IsTrue(!Equals(expected, actual), message); }
    }
}
