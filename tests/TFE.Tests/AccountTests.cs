using StandIns;
using UnityEngine;
using WelraNo.WordPress;
using Xunit;

namespace TFE.Tests
{
    public class AccountTests : ServerTest
    {
        readonly WordPressStandInServer server = new WordPressStandInServer();

        public AccountTests()
        {
            WPServerSettings.instance.localServer = server.url;
            EngineHost.Boot(typeof(WPServerSettings).Assembly, null);
        }

        public override void Dispose()
        {
            server.Dispose();
            base.Dispose();
        }

        static void Status(string message, UIStatusMessage.MessageEnum type = UIStatusMessage.MessageEnum.Success)
        {
            Until(() => UIStatusMessage.message == message);
            Assert.Equal(type, UIStatusMessage.messageType);
        }

        [Fact]
        public void RegistersLogsOutLogsInChangesAndResetsThePassword()
        {
            WPLoginCore.DoRegistration("alice", "alice@example.com", "secret", "secret");
            Status("Registration successful...");
            Assert.True(WPLoginCore.loggedIn);

            WPLoginCore.DoLogout();
            Status("\"alice\" logged OUT successfully!");
            Assert.False(WPLoginCore.loggedIn);

            WPLoginCore.DoLogin("alice", "secret");
            Status("\"alice\" logged IN successfully!");
            Assert.True(WPLoginCore.loggedIn);

            WPLoginCore.DoPasswordChange("secret", "better", "better");
            Status("Password successfully changed");

            WPLoginCore.DoPasswordReset("", "alice@example.com");
            Status("Password reset emailed to your registered email address");
            Assert.Equal(new[] { "alice@example.com: Password Reset" }, server.sentMail);
        }

        [Fact]
        public void AWrongPasswordOrAnEmptyFieldFails()
        {
            WPLoginCore.DoRegistration("bob", "bob@example.com", "secret", "secret");
            Status("Registration successful...");
            WPLoginCore.DoLogout();
            Status("\"bob\" logged OUT successfully!");

            WPLoginCore.DoLogin("bob", "wrong");
            Status("Invalid username or password", UIStatusMessage.MessageEnum.Error);
            Assert.False(WPLoginCore.loggedIn);

            WPLoginCore.DoLogin("bob", " ");
            Assert.Equal("Please fill in your password!", UIStatusMessage.message);
        }
    }
}
