// Stand-in for the WordPress site's login endpoint that the WordPress login client (MBS) talks to:
// accounts kept in memory; login, registration, password change, password reset and logout over HTTP,
// the session in a cookie. Replies are form-encoded: success, message and the fields asked for.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;

namespace StandIns
{
    /// <summary>
    /// Keeps accounts and session tokens in memory for the life of the server; Handle reads the
    /// action and its fields from a POST body or the query, resolves the caller's session from the
    /// cookie, runs one action, and always answers form-encoded success and message plus any
    /// account fields that a login or registration asked for in fetch.
    /// </summary>
    public class WordPressStandInServer : StandInServer
    {
        public const string SessionCookie = "wordpress_logged_in";

        class Account { public string username, email, password, registered; }

        readonly List<Account> accounts = new List<Account>();
        readonly Dictionary<string, Account> sessions = new Dictionary<string, Account>();

        /// <summary>The mails the site sent (password resets), as "address: subject".</summary>
        public readonly List<string> sentMail = new List<string>();

        public WordPressStandInServer(int port = 0) : base(port) { }

        protected override byte[] Handle(HttpListenerRequest request, HttpListenerResponse response)
        {
            var fields = ParseForm(request.HttpMethod == "POST" ? ReadBody(request) : request.Url.Query);
            Account user;
            var cookie = request.Cookies[SessionCookie];
            sessions.TryGetValue(cookie == null ? "" : cookie.Value, out user);
            var reply = new Dictionary<string, string>();
            string error = null;
            Account account;
            switch (Field(fields, "action"))
            {
                case "login":
                    account = Find(Field(fields, "username"));
                    if (account == null || account.password != Field(fields, "password")) error = "Invalid username or password";
                    else StartSession(account, fields, reply, response);
                    break;
                case "register":
                    if (Field(fields, "username") == "" || Field(fields, "email") == "" || Field(fields, "password") == "") error = "All fields are required";
                    else if (Find(Field(fields, "username")) != null) error = "Sorry, that username already exists!";
                    else if (Find(Field(fields, "email")) != null) error = "Sorry, that email address is already used!";
                    else
                    {
                        account = new Account { username = Field(fields, "username"), email = Field(fields, "email"), password = Field(fields, "password"), registered = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss") };
                        accounts.Add(account);
                        StartSession(account, fields, reply, response);
                    }
                    break;
                case "logout":
                    if (user == null) error = "You are not logged in";
                    else
                    {
                        sessions.Remove(cookie.Value);
                        response.AppendHeader("Set-Cookie", SessionCookie + "=; Max-Age=0; Path=/");
                    }
                    break;
                case "change_password":
                    if (user == null) error = "You are not logged in";
                    else if (user.password != Field(fields, "password")) error = "Your current password is incorrect";
                    else if (Field(fields, "passnew") == "") error = "Please provide a new password";
                    else user.password = Field(fields, "passnew");
                    break;
                case "reset":
                    account = Find(Field(fields, "login"));
                    if (account == null) error = "Invalid username or email";
                    else sentMail.Add(account.email + ": Password Reset");
                    break;
                default:
                    error = "Unknown action";
                    break;
            }
            reply["success"] = error == null ? "true" : "false";
            reply["message"] = error ?? "OK";
            return Encoding.UTF8.GetBytes(string.Join("&", reply.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value))));
        }

        Account Find(string login)
        {
            return login == "" ? null : accounts.FirstOrDefault(a => string.Equals(a.username, login, StringComparison.OrdinalIgnoreCase) || string.Equals(a.email, login, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Opens a session and answers the account fields that the client asked for in "fetch".</summary>
        void StartSession(Account account, Dictionary<string, string> fields, Dictionary<string, string> reply, HttpListenerResponse response)
        {
            string token = Guid.NewGuid().ToString("N");
            sessions[token] = account;
            // Real WordPress names this cookie with a site-specific hash suffix and signs a
            // username, expiry and token in its value; this stub uses the bare name and a random
            // GUID.
            response.AppendHeader("Set-Cookie", SessionCookie + "=" + token + "; Path=/");
            var fetch = Field(fields, "fetch").Split(',');
            if (fetch.Contains("username")) reply["username"] = account.username;
            if (fetch.Contains("display_name")) reply["display_name"] = reply["nickname"] = account.username;
            if (fetch.Contains("url")) reply["user_url"] = "";
            if (fetch.Contains("registration")) reply["user_registered"] = account.registered;
            if (fetch.Contains("roles")) reply["roles"] = "subscriber";
            if (fetch.Contains("gravatar"))
            {
                string hash = Convert.ToHexString(System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(account.email.Trim().ToLowerInvariant()))).ToLowerInvariant();
                reply["gravatar"] = "https://www.gravatar.com/avatar/" + hash + "?d=" + Field(fields, "gravatar_type");
            }
        }

        static string Field(Dictionary<string, string> fields, string key)
        {
            string value;
            return fields.TryGetValue(key, out value) ? value : "";
        }
    }
}
