// Stand-in for MBS.WULogin of the WordPress login client: login, registration, password change and
// reset, logout against the WordPress site through WPServer; the account fields that the site answers
// and the success and failure events (a failure carries the reply, its "message" saying why).
using System;

namespace MBS
{
    public static class WULogin
    {
        public static bool logged_in;
        public static string username = "";
        public static string display_name = "";
        public static string nickname = "";

        public static event Action<CML> onLoggedIn, onRegistered, onLoggedOut, onReset, onPasswordChanged;
        public static event Action<CMLData> onLoginFailed, onRegistrationFailed, onLogoutFailed, onResetFailed, onPasswordChangeFail;

        public static void AttemptToLogin(CMLData fields)
        {
            Contact("login", WithFetch(fields), reply => { TakeAccount(reply); onLoggedIn?.Invoke(new CML(reply)); }, reply => onLoginFailed?.Invoke(reply));
        }

        public static void RegisterAccount(CMLData fields)
        {
            Contact("register", WithFetch(fields), reply => { TakeAccount(reply); onRegistered?.Invoke(new CML(reply)); }, reply => onRegistrationFailed?.Invoke(reply));
        }

        public static void LogOut()
        {
            Contact("logout", new CMLData(), reply => { logged_in = false; onLoggedOut?.Invoke(new CML(reply)); }, reply => onLogoutFailed?.Invoke(reply));
        }

        public static void ChangePassword(CMLData fields)
        {
            Contact("change_password", fields, reply => onPasswordChanged?.Invoke(new CML(reply)), reply => onPasswordChangeFail?.Invoke(reply));
        }

        public static void ResetPassword(CMLData fields)
        {
            Contact("reset", fields, reply => onReset?.Invoke(new CML(reply)), reply => onResetFailed?.Invoke(reply));
        }

        static void Contact(string action, CMLData fields, Action<CMLData> succeeded, Action<CMLData> failed)
        {
            fields.Set("action", action);
            WPServer.Instance.ContactServer(fields, reply => (reply.String("success") == "true" ? succeeded : failed)(reply));
        }

        /// <summary>Asks for the account fields that WULoginPrefs chose.</summary>
        static CMLData WithFetch(CMLData fields)
        {
            var prefs = WULoginPrefs.Instance;
            if (!prefs) return fields;
            string fetch = (prefs.fetch_username ? "username," : "") + (prefs.fetch_display_name ? "display_name," : "") + (prefs.fetch_url ? "url," : "")
                + (prefs.fetch_registration ? "registration," : "") + (prefs.fetch_roles ? "roles," : "") + (prefs.fetch_gravatar ? "gravatar," : "");
            fields.Set("fetch", fetch.TrimEnd(','));
            fields.Set("gravatar_type", prefs.gravatar_type.ToString().ToLowerInvariant());
            return fields;
        }

        static void TakeAccount(CMLData reply)
        {
            logged_in = true;
            if (reply.fields.ContainsKey("username")) username = reply.String("username");
            if (reply.fields.ContainsKey("display_name")) display_name = reply.String("display_name");
            if (reply.fields.ContainsKey("nickname")) nickname = reply.String("nickname");
        }
    }
}
