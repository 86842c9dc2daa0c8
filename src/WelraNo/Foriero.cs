using System.Text.RegularExpressions;

namespace WelraNo
{
    /// <summary>
    /// Framework-wide debug switches, restored from PlayerPrefs, and small shared checks.
    /// </summary>
    public static class Foriero
    {
        public static bool debug = PlayerPrefs.GetBool("debug");
        public static bool debugLanguages = PlayerPrefs.GetBool("debugLanguages");

        private static readonly Regex email = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        public static bool IsEmailValid(string address)
        {
            return !string.IsNullOrEmpty(address) && email.IsMatch(address);
        }
    }
}
