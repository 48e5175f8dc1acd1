using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace VALMEBEX.Tests
{
    /// <summary>
    /// Test helper: an HttpListener on 127.0.0.1 with a free port. GET /echo answers the query,
    /// POST /echo answers the body, any other path is 404, and a WebSocket upgrade echoes every
    /// message (after first sending the X-Test header's value, when the request has one).
    /// </summary>
    public sealed class LoopbackServer : IDisposable
    {
        private readonly HttpListener _Listener = new HttpListener();

        public LoopbackServer()
        {
            Port = FreePort();
            _Listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            _Listener.Start();
            Task.Run(AcceptLoop);
        }

        public int Port { get; private set; }

        public string HttpUrl { get { return "http://127.0.0.1:" + Port + "/"; } }

        public string WsUrl { get { return "ws://127.0.0.1:" + Port + "/"; } }

        public static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private async Task AcceptLoop()
        {
            while (_Listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _Listener.GetContextAsync(); }
                catch { return; }
                _ = Task.Run(() => Handle(context));
            }
        }

        private async Task Handle(HttpListenerContext context)
        {
            if (context.Request.IsWebSocketRequest)
            {
                System.Net.WebSockets.WebSocket socket = (await context.AcceptWebSocketAsync(null)).WebSocket;
                string header = context.Request.Headers["X-Test"];
                if (header != null)
                    await socket.SendAsync(Encoding.UTF8.GetBytes(header), WebSocketMessageType.Text, true, CancellationToken.None);

                byte[] buffer = new byte[65536];
                while (true)
                {
                    WebSocketReceiveResult result = await socket.ReceiveAsync(buffer, CancellationToken.None);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "bye", CancellationToken.None);
                        return;
                    }
                    await socket.SendAsync(new ArraySegment<byte>(buffer, 0, result.Count), result.MessageType, true, CancellationToken.None);
                }
            }

            string body;
            if (context.Request.Url.AbsolutePath != "/echo")
            {
                context.Response.StatusCode = 404;
                body = "missing";
            }
            else if (context.Request.HttpMethod == "POST")
            {
                body = new StreamReader(context.Request.InputStream).ReadToEnd();
            }
            else
            {
                body = context.Request.Url.Query;
            }
            context.Response.Headers["X-Echo"] = context.Request.HttpMethod;
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        /// <summary>
        /// HttpListener's Close can throw for a connection whose client aborted (as a stream timeout
        /// does); the listener is closed all the same.
        /// </summary>
        public void Dispose()
        {
            try { _Listener.Close(); }
            catch (ObjectDisposedException) { }
        }
    }

    public static class Wait
    {
        /// <summary>
        /// The task's result, failing the test if it takes more than ten seconds.
        /// </summary>
        public static T For<T>(TaskCompletionSource<T> source)
        {
            if (!source.Task.Wait(10000))
                throw new TimeoutException("Timed out waiting for a callback.");
            return source.Task.Result;
        }
    }
}
