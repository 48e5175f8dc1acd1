using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CaltaZo.Tests
{
    public class MediaLinkTests
    {
        [Fact]
        public void ConnectAuthenticatesThenLinksAudio()
        {
            using (TestServer server = new TestServer())
            using (LogCapture log = new LogCapture())
            {
                Client client = Client.Connected(server);

                Assert.True(client.Link.Connected);
                Assert.Equal(new[] { "Opening microphone...", "Opened microphone; Connecting to server...", "Connecting...", "Connected to server", "Authenticating...", "Authenticated", "Connected" }, client.Statuses);
                Assert.Empty(client.StatusesFlaggedAsErrors);
                Assert.Single(client.Link.m_conference.GetLinks());
                Assert.Contains("link to peer", log.Text);
                Assert.Contains(" is up.", log.Text);
                client.Link.Disconnect();
            }
        }

        [Fact]
        public void ConnectWithoutAudioOpensOnlyTheSocket()
        {
            using (TestServer server = new TestServer())
            {
                Client client = new Client(server);
                client.Link.ConnectWithoutAudio("alice", "secret");
                client.WaitFor("Authenticated");
                Thread.Sleep(300);

                Assert.True(client.Link.Connected);
                Assert.Null(client.Link.m_localMediaStream);
                Assert.Null(client.Link.m_conference);
                Assert.DoesNotContain("Connected", client.Statuses);
                client.Link.Disconnect();
                Assert.False(client.Link.Connected);

                client.Link.Connect("alice", "secret");
                client.WaitFor("Connected");
                client.Link.Disconnect();
            }
        }

        [Theory]
        [InlineData("alice", "wrong", TestServer.Host, "ERROR: Could not connect to server (socket error)")]
        [InlineData("alice", "secret", "other.host", "ERROR: Could not connect to server (this application is not allowed)")]
        public void RefusalsReportAnErrorAndCleanUp(string user, string password, string host, string error)
        {
            using (TestServer server = new TestServer())
            {
                Client client = new Client(server, host);
                client.Link.Connect(user, password);
                client.WaitFor(error);
                client.AssertCleanedUp();
                Assert.Equal(new[] { error }, client.StatusesFlaggedAsErrors);
            }
        }

        [Fact]
        public void ResponseWithoutStatusCodeIsNotSuccess()
        {
            using (TestServer server = new TestServer())
            {
                Client client = Client.Connected(server);
                server.Server.Broadcast("{\"__type\":\"HmpElements.Server.TALVIRIASocketResponse\",\"version\":1}");
                client.WaitFor("ERROR: Could not connect to server (socket error 0)");
                client.AssertCleanedUp();
            }
        }

        [Fact]
        public void BusyServerRefusesTheSessionOverItsLimit()
        {
            using (TestServer server = new TestServer(1))
            {
                Client first = Client.Connected(server, "bob", "b0b");
                Client second = new Client(server);
                second.Link.Connect("alice", "secret");
                second.WaitFor("ERROR: Could not connect to server (all circuits busy)");
                second.AssertCleanedUp();
                Assert.True(first.Link.Connected);
                first.Link.Disconnect();
            }
        }

        [Fact]
        public void SocketErrorCleansUp()
        {
            TestServer server = new TestServer();
            Client client = Client.Connected(server);
            server.Dispose();
            client.AssertCleanedUp();
#if UWP
            // The UWP socket reports the lost connection as an error.
            Assert.Equal("ERROR: Error talking to server", client.Statuses[client.Statuses.Count - 1]);
#else
            // WebSocket4Net reports the lost connection as closed.
            Assert.Equal("Disconnected", client.Statuses[client.Statuses.Count - 1]);
#endif
        }

        [Fact]
        public void NothingListeningReportsAnErrorAndCleansUp()
        {
            TestServer server = new TestServer();
            server.Dispose();
            Client client = new Client(server);
            client.Link.Connect("alice", "secret");
            client.WaitFor("ERROR: Error talking to server");
            client.AssertCleanedUp();
        }

        [Fact]
        public void SendMessageReachesAnotherSessionWithEveryProperty()
        {
            using (TestServer server = new TestServer())
            {
                Client alice = Client.Connected(server);
                Client bob = new Client(server);
                bob.Link.ConnectWithoutAudio("bob", "b0b");
                bob.WaitFor("Authenticated");

                alice.Link.SendMessage(new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("version", "2"), new KeyValuePair<string, string>("text", "hi there") });
                KeyValuePair<string, Dictionary<string, string>> received;
                Assert.True(bob.ApplicationMessages.TryTake(out received, 10000));
                JObject inner = JObject.Parse(received.Key);
                Assert.Equal(JTokenType.Integer, inner["version"].Type);
                Assert.Equal(2, (int)inner["version"]);
                Assert.Equal("hi there", (string)inner["text"]);
                Assert.Equal("HmpElements.Server.TALVIRIAApplicationMessage", received.Value["__type"]);
                Assert.Equal("1", received.Value["version"]);
                Assert.Equal(received.Key, received.Value["message"]);

                server.Server.Broadcast("{\"__type\":\"HmpElements.Server.TALVIRIAApplicationMessage\",\"version\":1,\"message\":\" \"}");
                Assert.False(bob.ApplicationMessages.TryTake(out received, 500));
                alice.Link.Disconnect();
                bob.Link.Disconnect();
            }
        }

        [Fact]
        public void MuteAndUnMuteReachTheLocalStream()
        {
            using (TestServer server = new TestServer())
            using (LogCapture log = new LogCapture())
            {
                Client client = Client.Connected(server);
                client.Link.Mute();
                client.Link.UnMute();
                int muted = log.Text.IndexOf("local audio muted.");
                Assert.True(muted >= 0);
                Assert.True(log.Text.IndexOf("local audio unmuted.") > muted);
                client.Link.Disconnect();
            }
        }

        [Fact]
        public void StopAudioKeepsTheSocketForTheServersStartAndStop()
        {
            using (TestServer server = new TestServer())
            {
                Client client = Client.Connected(server);
                client.Link.StopAudio();
                Assert.False(client.Link.Connected);
                Assert.Null(client.Link.m_conference);
                Assert.Null(client.Link.m_localMediaStream);

                server.Media("Start");
                client.WaitFor("Opened microphone; Connecting to server...");
                client.WaitFor("Connected");
                Assert.True(client.Link.Connected);

                server.Media("Stop");
                Client.Eventually(() => !client.Link.Connected);
                Assert.Empty(client.Link.m_conference.GetLinks());

                server.Media("Start");
                client.WaitFor("Connected");
                Assert.Single(client.Link.m_conference.GetLinks());
                client.Link.Disconnect();
            }
        }

        [Fact]
        public void ByeAndDisconnectCleanUp()
        {
            using (TestServer server = new TestServer())
            {
                Client bye = Client.Connected(server);
                server.Server.Broadcast("{\"__type\":\"HmpElements.Server.TALVIRIASocketBye\",\"version\":1}");
                bye.WaitFor("Disconnected");
                bye.AssertCleanedUp();

                Client disconnect = Client.Connected(server);
                disconnect.Link.Disconnect();
                Assert.Equal("Disconnected", disconnect.Statuses[disconnect.Statuses.Count - 1]);
                disconnect.AssertCleanedUp();
            }
        }

        [Fact]
        public void EncryptPasswordCanBeDecryptedWithTheMatchingKey()
        {
            using (RSA rsa = RSA.Create(1024))
            {
                RSAParameters key = rsa.ExportParameters(false);
                MediaLink link = new MediaLink("ws://127.0.0.1:1/", TestServer.Host);
                link.m_password = "pässword";
                string encrypted = link.EncryptPassword(Convert.ToBase64String(key.Modulus), Convert.ToBase64String(key.Exponent));
                Assert.Equal("pässword", Encoding.UTF8.GetString(rsa.Decrypt(Convert.FromBase64String(encrypted), RSAEncryptionPadding.Pkcs1)));
                Assert.Throws<FormatException>(() => link.EncryptPassword("not base 64!", "AQAB"));
            }
        }

        [Fact]
        public void MessageHelpersReadTopLevelValues()
        {
            MediaLink link = new MediaLink("ws://127.0.0.1:1/", TestServer.Host);
            JObject message = JObject.Parse("{\"s\":\"x\",\"n\":\"42\",\"b\":\"true\",\"d\":\"2024-03-05T07:08:09\",\"l\":[1,2]}");
            Assert.Equal("x", link.GetMessageValue(message, "s"));
            Assert.Equal(string.Empty, link.GetMessageValue(message, "missing"));
            Assert.Null(link.GetMessageValue((JObject)null, "s"));
            Assert.Equal(42, link.GetMessageIntValue(message, "n"));
            Assert.Equal(-1, link.GetMessageIntValue(message, "s"));
            Assert.Equal(-1, link.GetMessageIntValue((JToken)message, "missing"));
            Assert.True(link.GetMessageBoolValue((JToken)message, "b"));
            Assert.Equal(new DateTime(2024, 3, 5, 7, 8, 9, DateTimeKind.Utc), link.GetMessageDateTimeValue(message, "d").ToUniversalTime());
            Assert.Equal(2, link.GetMessageListValue(message, "l").Count);
            Assert.Null(link.GetMessageListValue(message, "s"));
        }
    }
}
