namespace WelraNo.Extensions
{
    /// <summary>
    /// String helpers the scene graph calls.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// The last count characters, or the whole string when it is shorter.
        /// </summary>
        public static string GetLast(this string value, int count)
        {
            return count >= value.Length ? value : value.Substring(value.Length - count);
        }
    }
}
