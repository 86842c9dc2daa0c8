namespace WelraNo.Extensions
{
    /// <summary>
    /// Fills arrays, as the arrows fill their per-vertex colours.
    /// </summary>
    public static class ArrayExtensions
    {
        public static T[] Populate<T>(this T[] array, T value)
        {
            for (int i = 0; i < array.Length; i++) array[i] = value;
            return array;
        }
    }
}
