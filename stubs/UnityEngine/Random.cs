// Stand-in for the engine's UnityEngine.Random: a seedable random source (Range, value).
namespace UnityEngine
{
    public static partial class Random
    {
        static System.Random source = new System.Random();

        public static void InitState(int seed) { source = new System.Random(seed); }
        internal static void Reset() { source = new System.Random(); }

        public static float value { get { return (float)source.NextDouble(); } }
        /// <summary>
        /// Never returns max, which the engine's float Range includes.
        /// </summary>
        public static float Range(float min, float max) { return min + (max - min) * (float)source.NextDouble(); }
        public static int Range(int min, int max) { return max <= min ? min : source.Next(min, max); }
    }
}
