using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using Xunit;

// MediaLink, CommonHelper and AppLog share process-wide state, so these tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CaltaZo.Tests
{
    public static class TestSetup
    {
        /// <summary>
        /// The iOS flavour keeps its log in the documents folder; here that is a fresh temporary
        /// folder, set before anything asks for it.
        /// </summary>
        [ModuleInitializer]
        public static void PointDocumentsAtTemporaryFolder()
        {
            string documents = Path.Combine(Path.GetTempPath(), "caltazo-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(documents);
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", documents);
        }
    }

    /// <summary>
    /// The media server stand-in, in-process on a free loopback port.
    /// </summary>
    public sealed class TestServer : IDisposable
    {
        public const string Host = "caltazo.test";

        public TestServer(int maxSessions = 5, int port = 0)
        {
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }

            Server = new MediaServer.MediaServer(port, new Dictionary<string, string> { { "alice", "secret" }, { "bob", "b0b" } }, new[] { Host }, maxSessions);
            Server.Start();
            Url = "ws://localhost:" + port + "/";
        }

        public MediaServer.MediaServer Server { get; private set; }
        public string Url { get; private set; }

        public void Media(string option)
        {
            Server.Broadcast("{\"__type\":\"HmpElements.Server.TALVIRIASocketModifyMedia\",\"version\":1,\"mediaOption\":\"" + option + "\",\"mediaType\":\"Audio\"}");
        }

        public void Dispose() { Server.Dispose(); }
    }

    /// <summary>
    /// A MediaLink on the test server that records what it raises.
    /// </summary>
    public sealed class Client
    {
        private readonly BlockingCollection<string> m_statuses = new BlockingCollection<string>();
        public readonly List<string> Statuses = new List<string>();
        public readonly List<string> Errors = new List<string>();
        public readonly List<string> StatusesFlaggedAsErrors = new List<string>();
        public readonly BlockingCollection<KeyValuePair<string, Dictionary<string, string>>> ApplicationMessages = new BlockingCollection<KeyValuePair<string, Dictionary<string, string>>>();

        public Client(TestServer server, string host = TestServer.Host)
        {
            Link = new MediaLink(server.Url, host, "127.0.0.1:3478");
            Link.OnConnectionStatus += (connected, status, isError) => { lock (Statuses) { Statuses.Add(status); if (isError) StatusesFlaggedAsErrors.Add(status); } m_statuses.Add(status); };
            Link.OnError += (message) => { lock (Errors) Errors.Add(message); };
            Link.OnApplicationMessage += (message, properties) => ApplicationMessages.Add(new KeyValuePair<string, Dictionary<string, string>>(message, properties));
        }

        public MediaLink Link { get; private set; }

        public static void Eventually(Func<bool> condition)
        {
            for (int i = 0; i < 150 && !condition(); i++)
                System.Threading.Thread.Sleep(100);
            Assert.True(condition());
        }

        /// <summary>
        /// Waits for the status, failing with what came instead.
        /// </summary>
        public void WaitFor(string status)
        {
            string next;
            while (m_statuses.TryTake(out next, 15000))
            {
                if (next == status)
                    return;
            }
            lock (Statuses)
                Assert.Fail("No status '" + status + "'; saw: " + string.Join(" | ", Statuses));
        }

        public static Client Connected(TestServer server, string user = "alice", string password = "secret")
        {
            Client client = new Client(server);
            client.Link.Connect(user, password);
            client.WaitFor("Connected");
            return client;
        }

        /// <summary>
        /// Everything MediaLink holds is let go (a refusal's status comes just before its clean-up).
        /// </summary>
        public void AssertCleanedUp()
        {
            Eventually(() => Link.m_localMediaStream == null && Link.m_conference == null);
            Assert.False(Link.Connected);
            Assert.Null(Link.m_conference);
            Assert.Null(Link.m_localMediaStream);
            Assert.Null(Link.m_audioStream);
        }
    }

    /// <summary>
    /// Collects VALMEBEX.Log lines (the conference stand-in logs each step there).
    /// </summary>
    public sealed class LogCapture : IDisposable
    {
        private readonly VALMEBEX.TextLogProvider m_provider = new VALMEBEX.TextLogProvider(VALMEBEX.LogLevel.Debug);

        public LogCapture() { VALMEBEX.Log.Provider = m_provider; }

        public string Text { get { return m_provider.Text; } }

        public void Dispose() { VALMEBEX.Log.Provider = null; }
    }
}
