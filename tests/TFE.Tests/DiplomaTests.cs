/*
 * Sends a diploma form through ForieroDiploma.Send to a local test server that records every
 * posted form. Success must hand the texture to the first callback, while a rejected field or an
 * unreachable server must hand only an error to the second.
 */
using System;
using StandIns;
using UnityEngine;
using Xunit;

namespace TFE.Tests
{
    public class DiplomaTests : EngineTest
    {
        readonly DiplomaStandInServer server = new DiplomaStandInServer();
        Texture2D diploma;
        string error;

        public DiplomaTests()
        {
            // Maps the diploma service's host to the server's url, so every request a test sends
            // reaches that server.
            Environment.SetEnvironmentVariable("UNITY_WEB_HOSTS", "diploma-service.example=" + server.url);
        }

        public override void Dispose()
        {
            server.Dispose();
            base.Dispose();
        }

        void Send(string lastname)
        {
            // Clearing both results first lets Until wait for this call's callback, not one left
            // over from an earlier send.
            diploma = null;
            error = null;
            var form = new ForieroDiploma.DiplomaStruct { name = "Ada", lastname = lastname, email = "ada@example.com", background = "blue", result = "98" };
            ForieroDiploma.Send(form, t => diploma = t, e => error = e);
            Until(() => diploma != null || error != null, 5000, 2);
        }

        [Fact]
        public void SendPostsTheFormAndTheImageReachesOnSuccess()
        {
            Send("Lovelace");
            Assert.Null(error);
            Assert.Equal(DiplomaStandInServer.Width, diploma.width);
            Assert.Equal("Lovelace", server.received[0]["lastname"]);
            Assert.Equal(Lang.selectedLanguage.ToString(), server.received[0]["lang"]);
        }

        [Fact]
        public void AnEmptyFieldOrTheServiceDownGivesOnFailTheError()
        {
            Send("");
            Assert.Null(diploma);
            Assert.Contains("400", error);

            // With the server disposed, no status code is asserted, only that some error arrives.
            server.Dispose();
            Send("Lovelace");
            Assert.Null(diploma);
            Assert.False(string.IsNullOrEmpty(error));
        }
    }
}
