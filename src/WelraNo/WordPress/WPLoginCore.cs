/*
 * Static login front end that checks user input, keeps login settings and sends requests through
 * WULogin, whose result events come back to handlers here. Each public Do method trims its input,
 * stops on the first failed check by raising OnFailed and showing a message, and otherwise fills a
 * CMLData with named fields and starts one WULogin request. Init must run first: it clears
 * settings that must not carry over and hooks the handlers, which then update autoLogin and
 * password from the result. The remember-me, username and auto-login flags are kept in
 * PlayerPrefs, while the password lives only in memory.
 */
using System;

using UnityEngine;

using MBS;

namespace WelraNo.WordPress
{
    public static class WPLoginCore
    {
        /// <summary>
        /// PlayerPrefs keys for the values read and written by the properties at the end of the
        /// class, and for the key that Init deletes.
        /// </summary>
        private static readonly string prefsAutologin = "AUTOLOGIN";
        private static readonly string prefsRememberMe = "REMEMBERME";
        private static readonly string prefsUsername = "USERNAME";
        private static readonly string prefsPassword = "PASSWORD";
        /// <summary>
        /// Raised on every local check failure and when auto login is skipped, but never by the
        /// server failure handlers, which only show the returned message.
        /// </summary>
        public static Action OnFailed;

        //MESSAGES
        private static readonly string error_invalid_email = "Please check email address: Invalid email format detected";
        private static readonly string error_all_fields_required = "All fields are required...";
        private static readonly string error_failed_verification = "Password mismatch";
        private static readonly string error_email_required = "Email is a required field";
        private static readonly string error_provide_current_password = "Please provide your current password";
        private static readonly string error_provide_new_password = "Please provide a new password";
        private static readonly string error_need_email_or_username = "Please enter either your username or your email to continue";

        public static void DoAutoLogin()
        {
            // password starts empty and is never loaded from PlayerPrefs, so this branch only runs
            // after a login, registration or password change earlier in the same run set it while
            // rememberMe was on.
            if (!loggedIn && autoLogin && !string.IsNullOrEmpty(userName) && !string.IsNullOrEmpty(password))
            {
                Debug.Log("Trying Auto Login!");
                UIStatusMessage.ShowMessage("Auto Loging, please wait!", -1f, UIStatusMessage.MessageEnum.Normal);
                DoLogin(userName, password);
            }
            else
            {
                // The else branch also runs when a user is already logged in, so OnFailed fires
                // and "Auto Login failed!" shows in that case too.
                if(OnFailed != null)
                    OnFailed();
                UIStatusMessage.ShowMessage("Auto Login failed!", 3f, UIStatusMessage.MessageEnum.Normal);
                UnityEngine.Debug.Log("Auto Login skipped!");
            }
        }

        public static void DoLogin(string pUserName, string pPassword)
        {
            // The trimmed name is saved before any check, so a call that is rejected for an empty
            // password still replaces the stored username. A null argument throws at Trim.
            userName = pUserName.Trim();

            if (string.IsNullOrEmpty(userName))
            {
                if (OnFailed != null)
                    OnFailed();
                UIStatusMessage.ShowMessage("Please fill in your username!", 3f, UIStatusMessage.MessageEnum.Normal);
                return;
            }

            pPassword = pPassword.Trim();

            if (String.IsNullOrEmpty(pPassword))
            {
                if (OnFailed != null)
                    OnFailed();
                UIStatusMessage.ShowMessage("Please fill in your password!", 3f, UIStatusMessage.MessageEnum.Normal);
                return;
            }

            // Without remember-me the in-memory password and the auto-login flag are both cleared,
            // so DoAutoLogin will skip later. The request itself always sends the trimmed
            // password.
            if (rememberMe)
                password = pPassword;
            else
            {
                password = "";
                autoLogin = false;
            }

            var login = new CMLData();
            login.Set("username", userName);
            login.Set("password", pPassword);
            UIStatusMessage.ShowMessage("Loging IN, please wait!", -1f, UIStatusMessage.MessageEnum.Normal);
            WULogin.AttemptToLogin(login);
        }

        public static void DoLogout()
        {
            UIStatusMessage.ShowMessage("Loging OUT, please wait!", -1f, UIStatusMessage.MessageEnum.Normal);
            WULogin.LogOut();
        }

        public static void DoRegistration(string pUserName, string pEmail, string pPassword, string pPasswordVerify)
        {
            userName = pUserName.Trim();
            pEmail = pEmail.Trim();
            pPassword = pPassword.Trim();
            pPasswordVerify = pPasswordVerify.Trim();

            // The verify field is not tested here, but an empty verify value fails the mismatch
            // check below, because the password is known to be non-empty by then.
            if (string.IsNullOrEmpty(pEmail) ||
               string.IsNullOrEmpty(pPassword) ||
               string.IsNullOrEmpty(userName))
            {
                if(OnFailed != null)
                    OnFailed();
                UIStatusMessage.ShowMessage(error_all_fields_required, 5f, UIStatusMessage.MessageEnum.Normal);
                return;
            }

            if (pPasswordVerify != pPassword)
            {
                if (OnFailed != null)
                    OnFailed();
                UIStatusMessage.ShowMessage(error_failed_verification, 5f, UIStatusMessage.MessageEnum.Normal);
                return;
            }

            if (!Foriero.IsEmailValid(pEmail))
            {
                if (OnFailed != null)
                    OnFailed();
                UIStatusMessage.ShowMessage(error_invalid_email, 5f, UIStatusMessage.MessageEnum.Normal);
                return;
            }

            // The password is kept before the server answers. The failure handlers clear it again.
            if (rememberMe)
                password = pPassword;
            else
            {
                password = "";
                autoLogin = false;
            }

            var register = new CMLData();
            register.Set("username", userName);
            register.Set("email", pEmail);
            register.Set("password", pPassword);
            UIStatusMessage.ShowMessage("Registering, please wait!", -1f, UIStatusMessage.MessageEnum.Normal);
            WULogin.RegisterAccount(register);
        }

        public static void DoPasswordChange(string oldPassword, string newPassword, string newPasswordVerify)
        {
            oldPassword = oldPassword.Trim();
            newPassword = newPassword.Trim();
            newPasswordVerify = newPasswordVerify.Trim();

            // After Trim this works the same as IsNullOrEmpty, because a null argument would
            // already have thrown at Trim.
            if (oldPassword == string.Empty)
            {
                if (OnFailed != null)
                    OnFailed();
                UIStatusMessage.ShowMessage(error_provide_current_password, 5f, UIStatusMessage.MessageEnum.Normal);
                return;
            }
            if (string.IsNullOrEmpty(newPassword))
            {
                if (OnFailed != null)
                    OnFailed();
                UIStatusMessage.ShowMessage(error_provide_new_password, 5f, UIStatusMessage.MessageEnum.Normal);
                return;
            }
            if (newPassword != newPasswordVerify)
            {
                if (OnFailed != null)
                    OnFailed();
                UIStatusMessage.ShowMessage(error_failed_verification, 5f, UIStatusMessage.MessageEnum.Normal);
                return;
            }

            // As in login, the new password is kept before the server confirms it, and
            // OnPasswordChangeFailed clears it if the change is rejected.
            if (rememberMe)
                password = newPassword;
            else
            {
                password = "";
                autoLogin = false;
            }
            var change = new CMLData();
            // The request sends the old password under "password" and the new one under "passnew".
            change.Set("password", oldPassword);
            change.Set("passnew", newPassword);

            UIStatusMessage.ShowMessage("Changing password, please wait!", -1f, UIStatusMessage.MessageEnum.Normal);
            WULogin.ChangePassword(change);
        }

        public static void DoPasswordReset(string username, string email)
        {
            username = username.Trim();
            email = email.Trim();

            if (string.IsNullOrEmpty(email) && string.IsNullOrEmpty(username))
            {
                if (OnFailed != null)
                    OnFailed();
                UIStatusMessage.ShowMessage(error_need_email_or_username, 5f, UIStatusMessage.MessageEnum.Normal);
                return;
            }
            var usernameEmail = string.IsNullOrEmpty(email) ? username : email;
            if (!string.IsNullOrEmpty(email) && !Foriero.IsEmailValid(email))
            {
                if (OnFailed != null)
                    OnFailed();
                UIStatusMessage.ShowMessage(error_invalid_email, 5f, UIStatusMessage.MessageEnum.Normal);
                return;
            }

            // A reset always clears the stored password and turns off auto login, whatever
            // rememberMe says.
            password = "";
            autoLogin = false;

            var reset = new CMLData();
            reset.Set("login", usernameEmail);
            UIStatusMessage.ShowMessage("Reseting password, please wait!", -1f, UIStatusMessage.MessageEnum.Normal);
            WULogin.ResetPassword(reset);
        }

        /// <summary>
        /// Called only from Init. Delegate += adds duplicates, so calling Init twice makes each
        /// handler run twice per event.
        /// </summary>
        private static void SubscribeEvents()
        {
            WULogin.onRegistered += OnRegistered;
            WULogin.onRegistrationFailed += OnRegistrationFailed;
            WULogin.onLoggedIn += OnLoggedIn;
            WULogin.onLoginFailed += OnLoginFailed;
            WULogin.onLoggedOut += OnLoggedOut;
            WULogin.onLogoutFailed += OnLogoutFailed;
            WULogin.onReset += OnReset;
            WULogin.onResetFailed += OnResetFailed;
            WULogin.onPasswordChanged += OnPasswordChanged;
            WULogin.onPasswordChangeFail += OnPasswordChangeFailed;
        }

        private static void UnsubscribeEvents()
        {
            WULogin.onRegistered -= OnRegistered;
            WULogin.onRegistrationFailed -= OnRegistrationFailed;
            WULogin.onLoggedIn -= OnLoggedIn;
            WULogin.onLoginFailed -= OnLoginFailed;
            WULogin.onLoggedOut -= OnLoggedOut;
            WULogin.onLogoutFailed -= OnLogoutFailed;
            WULogin.onReset -= OnReset;
            WULogin.onResetFailed -= OnResetFailed;
            WULogin.onPasswordChanged -= OnPasswordChanged;
            WULogin.onPasswordChangeFail -= OnPasswordChangeFailed;
        }

        /// <summary>
        /// Every failure handler works the same way: it turns off auto login, clears the password,
        /// and shows the server's "message" field as an error.
        /// </summary>
        static void OnLogoutFailed(CMLData data)
        {
            autoLogin = false;
            password = "";
            ShowStatusMessage(data, UIStatusMessage.MessageEnum.Error);
        }

        static void OnPasswordChangeFailed(CMLData data)
        {
            autoLogin = false;
            password = "";
            ShowStatusMessage(data, UIStatusMessage.MessageEnum.Error);
        }

        static void OnResetFailed(CMLData data)
        {
            autoLogin = false;
            password = "";
            ShowStatusMessage(data, UIStatusMessage.MessageEnum.Error);
        }

        static void OnLoginFailed(CMLData data)
        {
            autoLogin = false;
            password = "";
            ShowStatusMessage(data, UIStatusMessage.MessageEnum.Error);
        }

        static void OnRegistrationFailed(CMLData data)
        {
            autoLogin = false;
            password = "";
            ShowStatusMessage(data, UIStatusMessage.MessageEnum.Error);
        }

        /// <summary>
        /// The success handlers for login, registration and password change turn auto login on only
        /// when rememberMe is set. With rememberMe on, the password kept earlier stays available
        /// for DoAutoLogin.
        /// </summary>
        static void OnPasswordChanged(CML data)
        {
            UIStatusMessage.ShowMessage("Password successfully changed", 5f, UIStatusMessage.MessageEnum.Success);
            autoLogin = rememberMe;
        }

        static void OnReset(CML data)
        {
            UIStatusMessage.ShowMessage("Password reset emailed to your registered email address", 5f, UIStatusMessage.MessageEnum.Success);
            autoLogin = false;
            password = "";
        }

        static void OnLoggedOut(CML data)
        {
            // The name is captured first because wpDisplayUserName reads nickname and
            // display_name, which the next line empties. After that it would fall back to
            // WULogin.username or the stored userName.
            var loggedOutName = wpDisplayUserName;
            WULogin.display_name = WULogin.nickname = String.Empty;
            autoLogin = false;
            password = "";
            UIStatusMessage.ShowMessage("\"" + loggedOutName + "\" logged OUT successfully!", 5f, UIStatusMessage.MessageEnum.Success);
        }

        static void OnLoggedIn(CML data)
        {
            autoLogin = rememberMe;
            UIStatusMessage.ShowMessage("\"" + wpDisplayUserName + "\" logged IN successfully!", 5f, UIStatusMessage.MessageEnum.Success);
        }

        static void OnRegistered(CML data)
        {
            UIStatusMessage.ShowMessage("Registration successful...", 5f, UIStatusMessage.MessageEnum.Success);
            autoLogin = rememberMe;
        }

        private static void ShowStatusMessage(CMLData data, UIStatusMessage.MessageEnum messageEnum = UIStatusMessage.MessageEnum.Normal)
        {
            // The message is read from the "message" field of the server reply and shown for 5
            // seconds.
            UIStatusMessage.ShowMessage(data.String("message"), 5f, messageEnum);
        }

        public static void Init()
        {
            // A saved username only survives a restart while remember-me is on.
            if (rememberMe == false)
            {
                userName = "";
            }
            // The "PASSWORD" key is deleted on every start, so no password is ever read back from
            // PlayerPrefs.
            PlayerPrefs.DeleteKey<string>(prefsPassword);

            SubscribeEvents();
        }

        // WordPress
        public static bool loggedIn { get { return WULogin.logged_in; } }
        /// <summary>
        /// Falls back in order: nickname, display_name, WULogin.username, then the stored userName.
        /// For example, nickname "" and display_name "player1" give "player1".
        /// </summary>
        public static string wpDisplayUserName { get { return !string.IsNullOrEmpty(WULogin.nickname) ? WULogin.nickname : (!string.IsNullOrEmpty(WULogin.display_name) ? WULogin.display_name : (!string.IsNullOrEmpty(WULogin.username) ? WULogin.username : userName)); } }
        /// <summary>
        /// rememberMe defaults to true when nothing is stored, and autoLogin defaults to false.
        /// </summary>
        public static bool rememberMe { get { return PlayerPrefs.GetBool(prefsRememberMe, true); } set { PlayerPrefs.SetBool(prefsRememberMe, value); } }
        public static string userName { get { return PlayerPrefs.GetString(prefsUsername, ""); } set { PlayerPrefs.SetString(prefsUsername, value); } }
        public static bool autoLogin { get { return PlayerPrefs.GetBool(prefsAutologin, false); } set { PlayerPrefs.SetBool(prefsAutologin, value); } }
        /// <summary>
        /// In memory only, starting as "". DoAutoLogin needs it to be non-empty.
        /// </summary>
        internal static string password { get; set; } = "";
    }
}
