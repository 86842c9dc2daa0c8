// Stand-in for MBS.WUCookie of the WordPress login client: the WordPress session cookie, sent with every
// request, taken from the server's Set-Cookie replies and kept in PlayerPrefs across runs.
using UnityEngine;

namespace MBS
{
    public static class WUCookie
    {
        const string prefsKey = "WUSS_COOKIE";

        /// <summary>"name=value" as the server set it, or "".</summary>
        internal static string cookie = "";

        public static void LoadStoredCookie() { cookie = PlayerPrefs.GetString(prefsKey, ""); }

        internal static void StoreCookie(string setCookie)
        {
            string pair = setCookie.Split(';')[0].Trim();
            cookie = pair.EndsWith("=") ? "" : pair;
            PlayerPrefs.SetString(prefsKey, cookie);
        }
    }
}
