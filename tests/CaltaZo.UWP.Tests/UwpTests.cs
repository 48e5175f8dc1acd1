/*
 * Tests for the UWP WebSocket wrapper and for the app log on UWP. The socket tests start a local
 * TestServer, wait on events with 10-second limits, and check URI validation, a send and receive
 * round trip, reconnecting after a failed connect, and sending before opening. The log test checks
 * that the log lives in the app's local folder.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using Xunit;

namespace CaltaZo.Tests
{
    public class UwpWebSocketTests
    {
        [Theory]
        [InlineData("ws://127.0.0.1:8181/#part", "Error: URI fragments not supported in WebSocket URIs.")]
        [InlineData("http://127.0.0.1:8181/", "Error: WebSockets only support ws:// and wss:// schemes.")]
        [InlineData("not a uri", "Error: Invalid URI")]
        public void RejectsUrisThatAreNotWebSocketUris(string uri, string message)
        {
            // The constructor checks the URI and throws a plain Exception whose message names the
            // problem.
            Exception ex = Assert.Throws<Exception>(() => new TALVIRIA.WebSocket.UWP.WebSocket(uri, "origin"));
            Assert.Equal(message, ex.Message);
        }

        [Fact]
        public void OpensSendsReceivesAndCloses()
        {
            using (TestServer server = new TestServer())
            {
                // Spaces around the URI are accepted.
                TALVIRIA.WebSocket.UWP.WebSocket socket = new TALVIRIA.WebSocket.UWP.WebSocket(" " + server.Url + " ", TestServer.Host);
                ManualResetEventSlim opened = new ManualResetEventSlim();
                ManualResetEventSlim closed = new ManualResetEventSlim();
                // Events arrive off the test thread, so reset events and a blocking collection
                // carry them back with bounded waits.
                BlockingCollection<string> received = new BlockingCollection<string>();
                socket.Opened += (sender, e) => opened.Set();
                socket.Closed += (sender, e) => closed.Set();
                socket.MessageReceived = (sender, e) => received.Add(e.Message);

                socket.Open();
                Assert.True(opened.Wait(10000));
                // This handshake names a different url, and the server answers with statusCode
                // 488.
                socket.Send("{\"__type\":\"HmpElements.Server.TALVIRIASocketHandshake\",\"version\":1,\"url\":\"other.host\"}");
                string reply;
                Assert.True(received.TryTake(out reply, 10000));
                Assert.Contains("\"statusCode\":488", reply);

                socket.Close();
                Assert.True(closed.Wait(10000));
            }
        }

        [Fact]
        public void OpenConnectsAgainAfterAFailedConnectAndOpensOnceWhileConnecting()
        {
            // Disposing the server leaves its port with no listener, so the first Open fails
            // through Error.
            TestServer gone = new TestServer();
            gone.Dispose();
            TALVIRIA.WebSocket.UWP.WebSocket socket = new TALVIRIA.WebSocket.UWP.WebSocket(gone.Url, TestServer.Host);
            ManualResetEventSlim failed = new ManualResetEventSlim();
            int opened = 0;
            BlockingCollection<string> received = new BlockingCollection<string>();
            socket.Error = (sender, e) => failed.Set();
            socket.Opened += (sender, e) => Interlocked.Increment(ref opened);
            socket.MessageReceived = (sender, e) => received.Add(e.Message);
            socket.Open();
            Assert.True(failed.Wait(10000));

            // A new server on the same port lets a later Open succeed on the same socket object.
            using (TestServer server = new TestServer(5, new Uri(gone.Url).Port))
            {
                socket.Open();
                // Calling Open twice while connecting still raises Opened only once, as the count
                // checked below shows.
                socket.Open();
                Client.Eventually(() => opened > 0);
                socket.Send("{\"__type\":\"HmpElements.Server.TALVIRIASocketHandshake\",\"version\":1,\"url\":\"other.host\"}");
                string reply;
                Assert.True(received.TryTake(out reply, 10000));
                Assert.Contains("\"statusCode\":488", reply);
                Assert.Equal(1, opened);
                socket.Close();
            }
        }

        [Fact]
        public void SendBeforeOpenIsReportedThroughError()
        {
            // No connection exists, so Send has nothing to write to.
            TALVIRIA.WebSocket.UWP.WebSocket socket = new TALVIRIA.WebSocket.UWP.WebSocket("ws://127.0.0.1:1/", null);
            Exception error = null;
            socket.Error = (sender, e) => error = e.Exception;
            socket.Send("lost");
            // Send does not throw. The NullReferenceException reaches the Error handler instead.
            Assert.IsType<NullReferenceException>(error);
        }
    }

    public class UwpAppLogTests
    {
        [Fact]
        public void LogsInTheLocalFolder()
        {
            AppLog log = new AppLog();
            log.Init(LogType.Info, true, false);
            string id = Guid.NewGuid().ToString("N");
            log.ForceLogMessage(id);
            // On UWP the log file is in ApplicationData's LocalFolder.
            Assert.Equal(Windows.Storage.ApplicationData.Current.LocalFolder.Path, Path.GetDirectoryName(log.GetLogFile()));
            // The file stays open; each write reaches the disk all the same.
            Assert.Contains(id, File.ReadAllText(log.GetLogFile()));
            log.ForceLogMessage(id + " again");
            Assert.Contains(id + " again", File.ReadAllText(log.GetLogFile()));
            // Close releases the file left open by the writes above.
            log.Close();
        }
    }
}
