// Stand-in for the Windows Runtime MessageWebSocket that CaltaZo's UWP flavour calls
// (Windows.Networking.Sockets), handed on to System.Net.WebSockets.ClientWebSocket. Each buffer
// written to OutputStream goes out as one message. As on Windows, a received message, or a lost
// connection, raises MessageReceived, and GetDataReader then gives the message or throws the
// error; a close frame from the server raises Closed.
using System;
using System.IO;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Windows.Networking.Sockets
{
    /// <summary>
    /// Only Utf8 is declared in this stub; Windows also has Binary, with the value 0.
    /// </summary>
    public enum SocketMessageType
    {
        Utf8 = 1
    }

    /// <summary>
    /// This stub's IWebSocket declares no members, unlike Windows, where it carries ConnectAsync,
    /// OutputStream, SetRequestHeader, Close and the Closed event.
    /// </summary>
    public interface IWebSocket
    {
    }

    public sealed class MessageWebSocketControl
    {
        internal MessageWebSocketControl()
        {
        }

        public SocketMessageType MessageType { get; set; }
    }

    public sealed class WebSocketClosedEventArgs
    {
        internal WebSocketClosedEventArgs()
        {
        }
    }

    public sealed class MessageWebSocketMessageReceivedEventArgs
    {
        private readonly byte[] m_message;
        private readonly Exception m_error;

        internal MessageWebSocketMessageReceivedEventArgs(byte[] message, Exception error)
        {
            m_message = message;
            m_error = error;
        }

        public DataReader GetDataReader()
        {
            // A failed connection throws an IOException here, with the error as its inner
            // exception; Windows instead throws an exception whose HResult carries the failure.
            if (m_error != null)
                throw new IOException("The WebSocket connection failed. " + m_error.Message, m_error);
            return new DataReader(m_message);
        }
    }

    public sealed class MessageWebSocket : IWebSocket
    {
        private readonly ClientWebSocket m_socket = new ClientWebSocket();
        private readonly SemaphoreSlim m_sendLock = new SemaphoreSlim(1, 1);
        private volatile bool m_closing;

        public MessageWebSocket()
        {
            Control = new MessageWebSocketControl();
            OutputStream = new MessageOutputStream(this);
        }

        public MessageWebSocketControl Control { get; private set; }

        public IOutputStream OutputStream { get; private set; }

        public event TypedEventHandler<MessageWebSocket, MessageWebSocketMessageReceivedEventArgs> MessageReceived;

        public event TypedEventHandler<IWebSocket, WebSocketClosedEventArgs> Closed;

        public void SetRequestHeader(string headerName, string headerValue)
        {
            m_socket.Options.SetRequestHeader(headerName, headerValue);
        }

        public async Task ConnectAsync(Uri uri)
        {
            await m_socket.ConnectAsync(uri, CancellationToken.None);
            _ = Task.Run(ReceiveLoop);
        }

        /// <summary>
        /// Starts the close handshake and returns; Closed follows when the server answers it.
        /// </summary>
        public void Close(ushort code, string reason)
        {
            m_closing = true;
            Task.Run(async () =>
            {
                try { await m_socket.CloseOutputAsync((WebSocketCloseStatus)code, reason, CancellationToken.None); }
                catch (Exception) { m_socket.Abort(); }
            });
        }

        internal async Task<uint> Send(byte[] message)
        {
            await m_sendLock.WaitAsync();
            try
            {
                WebSocketMessageType type = Control.MessageType == SocketMessageType.Utf8 ? WebSocketMessageType.Text : WebSocketMessageType.Binary;
                await m_socket.SendAsync(new ArraySegment<byte>(message), type, true, CancellationToken.None);
                return (uint)message.Length;
            }
            finally
            {
                m_sendLock.Release();
            }
        }

        private async Task ReceiveLoop()
        {
            byte[] buffer = new byte[16384];
            MemoryStream message = new MemoryStream();
            try
            {
                while (true)
                {
                    WebSocketReceiveResult result = await m_socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        if (!m_closing)
                            await m_socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
                        TypedEventHandler<IWebSocket, WebSocketClosedEventArgs> closed = Closed;
                        if (closed != null)
                            closed(this, new WebSocketClosedEventArgs());
                        return;
                    }

                    message.Write(buffer, 0, result.Count);
                    if (result.EndOfMessage)
                    {
                        byte[] bytes = message.ToArray();
                        message.SetLength(0);
                        Raise(new MessageWebSocketMessageReceivedEventArgs(bytes, null));
                    }
                }
            }
            catch (Exception ex)
            {
                if (!m_closing)
                    Raise(new MessageWebSocketMessageReceivedEventArgs(null, ex));
            }
        }

        private void Raise(MessageWebSocketMessageReceivedEventArgs args)
        {
            TypedEventHandler<MessageWebSocket, MessageWebSocketMessageReceivedEventArgs> received = MessageReceived;
            if (received != null)
                received(this, args);
        }

        private sealed class MessageOutputStream : IOutputStream
        {
            private readonly MessageWebSocket m_owner;

            public MessageOutputStream(MessageWebSocket owner)
            {
                m_owner = owner;
            }

            public Task<uint> WriteAsync(IBuffer buffer)
            {
                return m_owner.Send(((ByteBuffer)buffer).Bytes);
            }
        }
    }
}
