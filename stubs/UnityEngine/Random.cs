// Stand-in for the engine's UnityEngine.Random: a seedable random source (Range, value, unit circle/sphere).
namespace UnityEngine
{
    public static partial class Random
    {
        static System.Random source = new System.Random();

        public static void InitState(int seed) { source = new System.Random(seed); }
        internal static void Reset() { source = new System.Random(); }

        public static float value { get { return (float)source.NextDouble(); } }
        public static float Range(float min, float max) { return min + (max - min) * (float)source.NextDouble(); }
        public static int Range(int min, int max) { return max <= min ? min : source.Next(min, max); }
        public static Vector2 insideUnitCircle
        {
            get { Vector2 v; do v = new Vector2(Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f); return v; }
        }
        public static Vector3 insideUnitSphere
        {
            get { Vector3 v; do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f); return v; }
        }
        public static Vector3 onUnitSphere { get { Vector3 v; do v = insideUnitSphere; while (v.sqrMagnitude < 1e-6f); return v.normalized; } }
        public static Quaternion rotation { get { return Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f)); } }
        public static Color ColorHSV() { return Color.HSVToRGB(value, value, value); }
    }
}
