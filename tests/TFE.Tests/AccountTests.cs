using StandIns;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace TFE.Tests
{
    public class AccountTests : EngineTest
    {
        readonly WordPressStandInServer server = new WordPressStandInServer();
        readonly WPLoginUI ui;

        // The engine's start, then the account panel as its scene holds it: a screen (with a CanvasGroup) or a UI control a field.
        public AccountTests()
        {
            WPServerSettings.instance.localServer = server.url;
            EngineHost.Boot(typeof(WPServerSettings).Assembly, null);
            ui = new GameObject("Account").AddComponent<WPLoginUI>();
            // Public fields only: each GameObject field except active_screen, which the panel sets
            // itself, becomes a hidden screen with the CanvasGroup that Shown checks, and each
            // Component field gets a new object carrying that component.
            foreach (var field in typeof(WPLoginUI).GetFields())
                if (field.FieldType == typeof(GameObject) && field.Name != "active_screen")
                {
                    var screen = new GameObject(field.Name, typeof(CanvasGroup));
                    screen.SetActive(false);
                    field.SetValue(ui, screen);
                }
                else if (typeof(Component).IsAssignableFrom(field.FieldType))
                    field.SetValue(ui, new GameObject(field.Name).AddComponent(field.FieldType));
            Shown(ui.login_screen);
        }

        public override void Dispose()
        {
            server.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// A screen counts as shown when it is the active screen, it is active, its CanvasGroup
        /// takes input and the panel's scale is back to one; a given status must match as well, and
        /// its type is checked after, Success by default.
        /// </summary>
        void Shown(GameObject screen, string status = null, UIStatusMessage.MessageEnum type = UIStatusMessage.MessageEnum.Success)
        {
            Until(() => ui.active_screen == screen && screen.activeSelf && screen.GetComponent<CanvasGroup>().interactable
                && ui.transform.localScale == Vector3.one && (status == null || UIStatusMessage.message == status), 5000, 2);
            if (status != null) Assert.Equal(type, UIStatusMessage.messageType);
        }

        void Register(string name)
        {
            ui.OnLoginScreenRegisterClick();
            Shown(ui.register_screen);
            ui.register_username.text = name;
            ui.register_email.text = name + "@example.com";
            ui.register_password.text = ui.register_verify.text = "secret";
            ui.DoRegistration();
            Shown(ui.logout_screen, "Registration successful...");
        }

        [Fact]
        public void RegistersLogsOutLogsInChangesAndResetsThePassword()
        {
            Register("alice");
            Assert.True(ui.loggedIn);

            ui.DoLogout();
            Shown(ui.login_screen, "\"alice\" logged OUT successfully!");
            Assert.False(ui.loggedIn);

            // The test types no login password, so this login relies on what the panel itself left
            // in the login fields after logout.
            Assert.Equal("alice", ui.login_username.text);
            ui.DoLogin();
            Shown(ui.logout_screen, "\"alice\" logged IN successfully!");
            Assert.Equal("alice", ui.logout_username.text);
            Assert.DoesNotContain("secret", System.IO.File.ReadAllText(System.IO.Path.Combine(DataPath, "PlayerPrefs.json"))); // remembered, the name only

            ui.pass_change_old.text = "secret";
            ui.pass_change_new.text = ui.pass_change_verify.text = "better";
            ui.DoPasswordChange();
            Shown(ui.logout_screen, "Password successfully changed");

            ui.DoLogout();
            Shown(ui.login_screen, "\"alice\" logged OUT successfully!");
            ui.OnLoginScreenPasswordResetClick();
            Shown(ui.password_reset_screen);
            // The spaces around the address must not reach the server, which records the trimmed
            // form asserted below.
            ui.pass_reset_email.text = " alice@example.com ";
            ui.DoPasswordReset();
            Shown(ui.login_screen, "Password reset emailed to your registered email address");
            Assert.Equal(new[] { "alice@example.com: Password Reset" }, server.sentMail);
        }

        [Fact]
        public void AWrongPasswordOrAnEmptyFieldFailsAndLeavesTheScreenUsable()
        {
            Register("bob");
            ui.DoLogout();
            Shown(ui.login_screen, "\"bob\" logged OUT successfully!");

            ui.login_password.text = "wrong";
            ui.DoLogin();
            Shown(ui.login_screen, "Invalid username or password", UIStatusMessage.MessageEnum.Error);
            Assert.False(ui.loggedIn);

            // A lone space counts as no password: the message is checked at once, without waiting,
            // and the screen must still take input.
            ui.login_password.text = " ";
            ui.DoLogin();
            Assert.Equal("Please fill in your password!", UIStatusMessage.message);
            Assert.True(ui.login_screen.GetComponent<CanvasGroup>().interactable);
        }
    }
}
