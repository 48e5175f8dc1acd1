/*
 * Runs the HTTP, WebSocket, TCP, UDP and DNS layers against real loopback endpoints. xUnit makes a
 * new class instance for each test, so each HTTP and WebSocket test gets its own LoopbackServer
 * and disposes it afterwards, while the socket tests bind their own ports. Callbacks are turned
 * into blocking checks through TaskCompletionSource with Wait.For, or through BlockingQueue when
 * several messages must arrive in order, so every wait is capped at ten seconds instead of hanging
 * the run. Tests that need a port with no listener take one from LoopbackServer.FreePort, whose
 * probe is stopped before the port is used.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace VALMEBEX.Tests
{
    public class HttpTests : IDisposable
    {
        /// <summary>
        /// Made once per test instance, so each test has its own listener on its own port; Dispose
        /// closes it.
        /// </summary>
        private readonly LoopbackServer _Server = new LoopbackServer();

        public void Dispose() { _Server.Dispose(); }

        /// <summary>
        /// The path may already carry a query, as AddQueryToUrl output does.
        /// </summary>
        private HttpRequestArgs Get(string path)
        {
            return new HttpRequestArgs { Method = HttpMethod.Get, Url = _Server.HttpUrl + path };
        }

        [Fact]
        public void SyncSendsGetWithQueryPostAndReportsNotFound()
        {
            HttpTransfer transfer = HttpTransferFactory.GetHttpTransfer();

            // The server echoes the raw query for GET, so the expected text shows how
            // AddQueryToUrl escapes: the space in the key becomes %20 and the ampersand in the
            // value becomes %26, keeping 'c&d' as one value instead of starting a second pair.
            HttpResponseArgs get = transfer.Send(Get(HttpTransfer.AddQueryToUrl("echo", "a b", "c&d")));
            Assert.Null(get.Exception);
            Assert.Equal(200, get.StatusCode);
            Assert.Equal("?a%20b=c%26d", get.TextContent);
            // X-Echo carries the request method back, confirming that Method = Get went out as
            // GET.
            Assert.Equal("GET", get.Headers["X-Echo"]);

            // No Method is set, yet only the server's POST branch returns the body, so a request
            // with TextContent must go out as POST; the é checks that the body survives UTF-8
            // encoding in both directions.
            HttpResponseArgs post = transfer.Send(new HttpRequestArgs { Url = _Server.HttpUrl + "echo", TextContent = "héllo" });
            Assert.Equal(200, post.StatusCode);
            Assert.Equal("héllo", post.TextContent);

            // Any path other than /echo gets 404 with the body 'missing', and both still come back
            // in the response.
            HttpResponseArgs missing = transfer.Send(Get("nothing"));
            Assert.Equal(404, missing.StatusCode);
            Assert.Equal("missing", missing.TextContent);
        }

        [Fact]
        public void AsyncSendsGetAndPostAndReportsNotFound()
        {
            HttpTransfer transfer = new HttpWebRequestTransfer();
            TaskCompletionSource<HttpResponseArgs> get = new TaskCompletionSource<HttpResponseArgs>();
            TaskCompletionSource<HttpResponseArgs> post = new TaskCompletionSource<HttpResponseArgs>();
            TaskCompletionSource<HttpResponseArgs> missing = new TaskCompletionSource<HttpResponseArgs>();

            // The URL already has a query, so AddQueryToUrl has to join with '&': 'echo?x=1' plus
            // y=2 gives '?x=1&y=2', as asserted below.
            transfer.SendAsync(Get(HttpTransfer.AddQueryToUrl("echo?x=1", "y", "2")), (e) => get.SetResult(e));
            transfer.SendAsync(new HttpRequestArgs { Url = _Server.HttpUrl + "echo", TextContent = "body" }, (e) => post.SetResult(e));
            // All three requests start before any wait, so they may finish in any order; each has
            // its own completion source.
            transfer.SendAsync(Get("nothing"), (e) => missing.SetResult(e));

            // Wait.For can be called again on the same source because the completed task keeps its
            // result.
            Assert.Equal(200, Wait.For(get).StatusCode);
            Assert.Equal("?x=1&y=2", Wait.For(get).TextContent);
            Assert.Equal("body", Wait.For(post).TextContent);
            Assert.Equal(404, Wait.For(missing).StatusCode);
        }

        [Fact]
        public void AsyncFailureBeforeSendingCallsBackOnceAndFinishesTheRequest()
        {
            // OnSendFinish is static, so a fresh object marks this request and the counter ignores
            // finish events raised by other tests.
            object sender = new object();
            int finished = 0;
            SingleAction<HttpSendFinishArgs> onFinish = (e) => { if (e.Sender == sender) finished++; };
            HttpTransfer.OnSendFinish += onFinish;
            try
            {
                List<HttpResponseArgs> responses = new List<HttpResponseArgs>();
                // 'not a url' fails when it is parsed, before any network traffic. The responses
                // are checked right after SendAsync returns, with no wait, so the failure callback
                // is expected to run on the calling thread before SendAsync returns.
                new HttpWebRequestTransfer().SendAsync(new HttpRequestArgs { Url = "not a url", Sender = sender }, responses.Add);
                Assert.IsType<UriFormatException>(Assert.Single(responses).Exception);
                // Exactly one finish event is raised for this sender, even though the request
                // never reached the network.
                Assert.Equal(1, finished);
            }
            finally
            {
                // Unsubscribing in finally keeps the static handler from leaking into later tests
                // when an assertion fails.
                HttpTransfer.OnSendFinish -= onFinish;
            }
        }

        [Fact]
        public void ConnectionFailureComesBackAsException()
        {
            // Nothing listens on the freed port, so the connection fails; the failure comes back
            // in Exception with StatusCode 0 instead of being thrown.
            HttpResponseArgs response = new HttpWebRequestTransfer().Send(new HttpRequestArgs { Method = HttpMethod.Get, Url = "http://127.0.0.1:" + LoopbackServer.FreePort() + "/" });
            Assert.NotNull(response.Exception);
            Assert.Equal(0, response.StatusCode);
        }
    }

    public class WebSocketTests : IDisposable
    {
        private readonly LoopbackServer _Server = new LoopbackServer();

        public void Dispose() { _Server.Dispose(); }

        [Fact]
        public void OpensSendsTextAndBinaryAndCloses()
        {
            // WebSocket is the VALMEBEX class here, because System.Net.WebSockets is not imported
            // in this file.
            WebSocket socket = new WebSocket(_Server.WsUrl);
            TaskCompletionSource<bool> opened = new TaskCompletionSource<bool>();
            BlockingQueue<WebSocketReceiveArgs> received = new BlockingQueue<WebSocketReceiveArgs>();
            NameValueCollection headers = new NameValueCollection();
            // The server sends this header value back as its first message, which shows that
            // custom headers reach the handshake.
            headers["X-Test"] = "header seen";

            socket.Open(new WebSocketOpenArgs
            {
                Headers = headers,
                OnSuccess = (e) => opened.SetResult(true),
                OnFailure = (e) => opened.SetException(e.Exception),
                OnReceive = received.Add
            });
            // OnFailure faults the task, so Wait.For rethrows the open error as an
            // AggregateException instead of timing out.
            Assert.True(Wait.For(opened));
            Assert.True(socket.IsOpen);
            // This must be taken before the echoes, because the server sends the header text
            // before it enters its echo loop.
            Assert.Equal("header seen", received.Take().TextMessage);

            socket.Send(new WebSocketSendArgs { TextMessage = "hello" });
            socket.Send(new WebSocketSendArgs { BinaryMessage = new byte[] { 1, 2, 3 } });
            // The server echoes each message with its original type, so both the order and the
            // text or binary kind are kept.
            Assert.Equal("hello", received.Take().TextMessage);
            WebSocketReceiveArgs binary = received.Take();
            Assert.False(binary.IsText);
            Assert.Equal(new byte[] { 1, 2, 3 }, binary.BinaryMessage);
            // Both echoes have arrived, so nothing queued by Send should remain unsent.
            Assert.Equal(0, socket.BufferedAmount);

            TaskCompletionSource<WebSocketCloseCompleteArgs> closed = new TaskCompletionSource<WebSocketCloseCompleteArgs>();
            // The client closes with GoingAway, but the server replies with NormalClosure, and the
            // completion args report the server's code, Normal.
            socket.Close(new WebSocketCloseArgs { StatusCode = WebSocketStatusCode.GoingAway, Reason = "done", OnComplete = closed.SetResult });
            Assert.Equal(WebSocketStatusCode.Normal, Wait.For(closed).StatusCode);
            Assert.False(socket.IsOpen);
        }

        [Fact]
        public void SilentServerEndsTheStreamOnlyWhenStreamTimeoutIsSet()
        {
            // Neither socket sends an X-Test header, so the server never sends anything and both
            // streams stay idle.
            WebSocket timed = new WebSocket(_Server.WsUrl);
            WebSocket untimed = new WebSocket(_Server.WsUrl);
            TaskCompletionSource<WebSocketStreamFailureArgs> timedFailure = new TaskCompletionSource<WebSocketStreamFailureArgs>();
            TaskCompletionSource<WebSocketStreamFailureArgs> untimedFailure = new TaskCompletionSource<WebSocketStreamFailureArgs>();
            // A StreamTimeout of 300 ends the idle stream through OnStreamFailure. A value of 0
            // leaves the stream open, as the assertions on the untimed socket show.
            timed.Open(new WebSocketOpenArgs { StreamTimeout = 300, OnSuccess = (e) => { }, OnStreamFailure = timedFailure.SetResult });
            untimed.Open(new WebSocketOpenArgs { StreamTimeout = 0, OnSuccess = (e) => { }, OnStreamFailure = untimedFailure.SetResult });

            // 1.5 seconds is several times the 300 timeout, which gives the timed socket time to
            // fail while the untimed one must still be open.
            Thread.Sleep(1500);
            Assert.Contains("timed out", Wait.For(timedFailure).Exception.Message);
            Assert.False(timed.IsOpen);
            Assert.False(untimedFailure.Task.IsCompleted);
            Assert.True(untimed.IsOpen);
            // Only the untimed socket needs closing, because the timed one has already shut down.
            untimed.Close();
        }

        [Fact]
        public void OpenFailureReachesOnFailure()
        {
            // Nothing listens on the freed port, so the handshake fails and OnFailure must fire.
            WebSocket socket = new WebSocket("ws://127.0.0.1:" + LoopbackServer.FreePort() + "/");
            TaskCompletionSource<WebSocketOpenFailureArgs> failed = new TaskCompletionSource<WebSocketOpenFailureArgs>();
            socket.Open(new WebSocketOpenArgs { OnSuccess = (e) => { }, OnFailure = failed.SetResult });
            Assert.NotNull(Wait.For(failed).Exception);
        }

        [Fact]
        public void TransferCarriesRequestsAsMessages()
        {
            WebSocketTransfer transfer = WebSocketTransferFactory.GetWebSocketTransfer(_Server.HttpUrl);
            Assert.Equal(_Server.WsUrl, transfer.Url);
            bool opened = false;
            transfer.OnOpenSuccess = (e) => opened = true;
            // The open callback has run by the time Open returns, because opened is checked right
            // after the call without any wait.
            transfer.Open(null);
            Assert.True(opened);

            // The server echoes the message, and the transfer returns that echo as this request's
            // response with status 200, so the JSON text comes back unchanged.
            HttpResponseArgs reply = transfer.Send(new HttpRequestArgs { TextContent = "{\"n\":1}" });
            Assert.Null(reply.Exception);
            Assert.Equal(200, reply.StatusCode);
            Assert.Equal("{\"n\":1}", reply.TextContent);

            TaskCompletionSource<HttpResponseArgs> binary = new TaskCompletionSource<HttpResponseArgs>();
            // Binary content goes out as a binary message, and its echo returns in BinaryContent.
            transfer.SendAsync(new HttpRequestArgs { BinaryContent = new byte[] { 9, 8 } }, binary.SetResult);
            Assert.Equal(new byte[] { 9, 8 }, Wait.For(binary).BinaryContent);
            transfer.Shutdown();
        }
    }

    public class SocketTests
    {
        [Fact]
        public void TcpServerAcceptsAndBothEndsExchangeBytes()
        {
            // In these tests the first flag is true only for sockets that later Bind or accept.
            TcpSocket server = new TcpSocket(true, false, false);
            bool inUse;
            // Port 0 lets the operating system pick a free port, which is read back through
            // LocalPort; inUse reports an address conflict instead of throwing.
            server.Bind("127.0.0.1", 0, out inUse);
            Assert.False(inUse);

            TaskCompletionSource<TcpSocket> accepted = new TaskCompletionSource<TcpSocket>();
            // The accept is started before the client connects, so the incoming connection has a
            // pending accept to complete.
            server.AcceptAsync(new TcpAcceptArgs(null) { OnSuccess = (e) => accepted.SetResult(e.AcceptSocket), OnFailure = (e) => accepted.SetException(e.Exception) });

            TcpSocket client = new TcpSocket(false, false, false);
            TaskCompletionSource<bool> connected = new TaskCompletionSource<bool>();
            client.ConnectAsync(new TcpConnectArgs("127.0.0.1", server.LocalPort, null, 5000) { OnSuccess = (e) => connected.SetResult(true), OnFailure = (e) => connected.SetException(e.Exception) });
            Assert.True(Wait.For(connected));
            // The accepted socket is the server-side end of the client's connection.
            TcpSocket peer = Wait.For(accepted);

            // The test expects the four bytes to arrive in a single receive.
            client.Send(Encoding.ASCII.GetBytes("ping"));
            Assert.Equal("ping", Receive(peer));

            TaskCompletionSource<bool> sent = new TaskCompletionSource<bool>();
            peer.SendAsync(new TcpSendArgs(Encoding.ASCII.GetBytes("pong"), null, 5000) { OnSuccess = (e) => sent.SetResult(true), OnFailure = (e) => sent.SetException(e.Exception) });
            Assert.True(Wait.For(sent));
            Assert.Equal("pong", Receive(client));

            // After a receive times out, the next receive gets what comes later, whether it comes
            // before or after that receive is made.
            TimeOutReceive(client);
            // This data is sent after the timed-out receive has finished, and the sleep lets it
            // arrive before the next receive starts.
            peer.Send(Encoding.ASCII.GetBytes("late"));
            Thread.Sleep(300);
            Assert.Equal("late", Receive(client));
            TimeOutReceive(client);
            // This time the receive is pending first and the data comes afterwards, which covers
            // the other order.
            TaskCompletionSource<byte[]> waiting = new TaskCompletionSource<byte[]>();
            client.ReceiveAsync(new TcpReceiveArgs(null, 5000) { OnSuccess = (e) => waiting.SetResult(e.Buffer), OnFailure = (e) => waiting.SetException(e.Exception) });
            peer.Send(Encoding.ASCII.GetBytes("later"));
            Assert.Equal("later", Encoding.ASCII.GetString(Wait.For(waiting)));

            peer.Close();
            client.Close();
            server.Close();
            Assert.True(client.IsClosed);
        }

        private static string Receive(TcpSocket socket)
        {
            TaskCompletionSource<byte[]> received = new TaskCompletionSource<byte[]>();
            socket.ReceiveAsync(new TcpReceiveArgs(null, 5000) { OnSuccess = (e) => received.SetResult(e.Buffer), OnFailure = (e) => received.SetException(e.Exception) });
            return Encoding.ASCII.GetString(Wait.For(received));
        }

        private static void TimeOutReceive(TcpSocket socket)
        {
            TaskCompletionSource<bool> timedOut = new TaskCompletionSource<bool>();
            // A timeout reaches OnFailure with TimedOut set. Success maps to false, so unexpected
            // data fails the assertion instead of hanging.
            socket.ReceiveAsync(new TcpReceiveArgs(null, 200) { OnSuccess = (e) => timedOut.SetResult(false), OnFailure = (e) => timedOut.SetResult(e.TimedOut) });
            Assert.True(Wait.For(timedOut));
        }

        [Fact]
        public void BindReportsAddressInUse()
        {
            // Binding a loopback port that is already taken must set inUse rather than throw, for
            // TCP and for UDP.
            TcpSocket first = new TcpSocket(true, false, false);
            bool inUse;
            first.Bind("127.0.0.1", 0, out inUse);
            new TcpSocket(true, false, false).Bind("127.0.0.1", first.LocalPort, out inUse);
            Assert.True(inUse);

            UdpSocket udp = new UdpSocket(false);
            udp.Bind("127.0.0.1", 0, out inUse);
            new UdpSocket(false).Bind("127.0.0.1", udp.LocalPort, out inUse);
            Assert.True(inUse);
            first.Close();
            udp.Close();
        }

        [Fact]
        public void TcpConnectToClosedPortFails()
        {
            TaskCompletionSource<TcpConnectFailureArgs> failed = new TaskCompletionSource<TcpConnectFailureArgs>();
            new TcpSocket(false, false, false).ConnectAsync(new TcpConnectArgs("127.0.0.1", LoopbackServer.FreePort(), null, 5000) { OnFailure = failed.SetResult });
            // A refused connection is reported as a failure that is not a timeout.
            Assert.False(Wait.For(failed).TimedOut);
        }

        [Fact]
        public void UdpSendsAndReceivesOnLoopback()
        {
            UdpSocket receiver = new UdpSocket(false);
            UdpSocket sender = new UdpSocket(false);
            bool inUse;
            receiver.Bind("127.0.0.1", 0, out inUse);
            sender.Bind("127.0.0.1", 0, out inUse);

            TaskCompletionSource<UdpReceiveSuccessArgs> received = new TaskCompletionSource<UdpReceiveSuccessArgs>();
            UdpReceiveSuccessArgs success;
            UdpReceiveFailureArgs failure;
            UdpReceiveCompleteArgs complete;
            // Nothing has been sent yet, so ReceiveAsync is expected to return false and deliver
            // the datagram later through OnSuccess; the out arguments go unused.
            Assert.False(receiver.ReceiveAsync(new UdpReceiveArgs(null) { OnSuccess = received.SetResult }, out success, out failure, out complete));

            TaskCompletionSource<bool> sent = new TaskCompletionSource<bool>();
            sender.SendAsync(new UdpSendArgs(new byte[] { 7, 7 }, "127.0.0.1", receiver.LocalPort, null) { OnSuccess = (e) => sent.SetResult(true) });
            Assert.True(Wait.For(sent));

            UdpReceiveSuccessArgs datagram = Wait.For(received);
            Assert.Equal(new byte[] { 7, 7 }, datagram.Buffer);
            Assert.Equal(sender.LocalPort, datagram.RemotePort);
            receiver.Close();
            sender.Close();
        }

        [Fact]
        public void DnsResolvesLocalhost()
        {
            TaskCompletionSource<string[]> resolved = new TaskCompletionSource<string[]>();
            // This is the library's callback-based resolver, because System.Net is not imported
            // here; it returns addresses as strings.
            Dns.Resolve("localhost", (addresses, state) => resolved.SetResult(addresses), null);
            Assert.Contains("127.0.0.1", Wait.For(resolved));
        }
    }

    /// <summary>
    /// Test helper: callbacks add, the test takes in order with a ten-second limit.
    /// </summary>
    public sealed class BlockingQueue<T>
    {
        private readonly System.Collections.Concurrent.BlockingCollection<T> _Items = new System.Collections.Concurrent.BlockingCollection<T>();

        public void Add(T item) { _Items.Add(item); }

        /// <summary>
        /// It waits up to ten seconds and throws instead of returning default, so a message that
        /// never arrives cannot pass unnoticed.
        /// </summary>
        public T Take()
        {
            T item;
            if (!_Items.TryTake(out item, 10000))
                throw new TimeoutException("Nothing arrived.");
            return item;
        }
    }
}
