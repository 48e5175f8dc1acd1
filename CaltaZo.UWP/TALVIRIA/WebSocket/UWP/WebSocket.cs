using System;
using Windows.Networking.Sockets;
using Windows.Storage.Streams;

namespace TALVIRIA.WebSocket.UWP
{
    public delegate void MessageReceivedDelegate(object sender, MessageReceivedEventArgs args);
    public delegate void ErrorDelegate(object sender, SocketErrorEventArgs args);
    public enum WebSocketState
    {
        Open,
        Connecting
    };
    public enum WebSocketVersion
    {
        None,
    };
    public class WebSocket
    {
        MessageWebSocket messageWebSocket = null;
        DataWriter messageWriter = null;

        public EventHandler Opened;
        public EventHandler Closed;

        public ErrorDelegate Error;
        public MessageReceivedDelegate MessageReceived;
        public WebSocketState State;

        string m_Origin = null;
        Uri m_Server = null;



        public WebSocket(string server, string origin)
        {
            //validate server
            TryGetUri(server, out m_Server);

            //validate origin
            m_Origin = origin;
        }
        void MessageWebSocket_Closed(IWebSocket sender, WebSocketClosedEventArgs args)
        {
            // A socket the server closed is let go, so the next Open connects again.
            if (sender == messageWebSocket)
            {
                messageWebSocket = null;
                messageWriter = null;
            }
            if (Closed != null)
            {
                this.Closed(this, new EventArgs());
            }
        }

        public async void Open()
        {

            if (messageWebSocket == null)
            {
                // Have we connected yet?
                messageWebSocket = new MessageWebSocket();
                // In this example, we send/receive a string, so we need to set the MessageType to Utf8.
                messageWebSocket.Control.MessageType = SocketMessageType.Utf8;
                // Handlers are attached before connecting so no early message or close is missed.
                messageWebSocket.MessageReceived += MessageReceivedInternal;
                messageWebSocket.Closed += MessageWebSocket_Closed;
                // The Origin header is sent only for a non-blank origin; null, empty or whitespace
                // sends none.
                if (!string.IsNullOrWhiteSpace(m_Origin))
                    messageWebSocket.SetRequestHeader("Origin", m_Origin);

                // Open runs as async void, so a failed connect is reported through Error, as a
                // failed send is, and the socket is let go so a later Open connects again; the
                // writer stays null until this succeeds.
                try
                {
                    await messageWebSocket.ConnectAsync(m_Server);
                }
                catch (Exception ex)
                {
                    messageWebSocket = null;
                    if (Error != null)
                    {
                        var args = new SocketErrorEventArgs();
                        args.Exception = ex;
                        this.Error(this, args);
                    }
                    return;
                }
                // Buffer any data we want to send.
                messageWriter = new DataWriter(messageWebSocket.OutputStream);
            }
            // An Open made while another is still connecting leaves Opened to that one.
            else if (messageWriter == null)
                return;
            // Opened fires for every Open on a connected socket, and any exception from a
            // listener is swallowed here.
            try
            {
                if (Opened != null)
                {
                    this.Opened(this, new EventArgs());
                }
            }
            catch (Exception ex)
            {

            }

        }

        async public void Send(string message)
        {
            {
                try
                {
                    // Send before a completed Open leaves the writer null; that exception is
                    // caught and reported through Error like any send failure.
                    messageWriter.WriteString(message);
                    await messageWriter.StoreAsync();
                }
                catch (Exception ex) // For debugging
                {

                    // Error happened during send.
                    if (Error != null)
                    {
                        var args = new SocketErrorEventArgs();
                        args.Exception = ex;
                        this.Error(this, args);
                    }
                }
            }

        }

        public void Close()
        {
            // Code 1000 is the normal-closure status; Close with no socket (twice, before Open, or
            // after a failed connect or a close by the server) does nothing.
            if (messageWebSocket != null)
                messageWebSocket.Close(1000, "Closed due to user request.");
            // Clearing the fields lets a later Open build a fresh socket and writer.
            messageWebSocket = null;
            messageWriter = null;
        }

        private void MessageReceivedInternal(MessageWebSocket sender, MessageWebSocketMessageReceivedEventArgs args)
        {
            try
            {
                // Reading a received message
                using (DataReader messageReader = args.GetDataReader())
                {
                    messageReader.UnicodeEncoding = UnicodeEncoding.Utf8;
                    // The whole unconsumed buffer is read as one UTF-8 string per message.
                    string messageReceivedFromServer = messageReader.ReadString(messageReader.UnconsumedBufferLength);

                    if (MessageReceived != null)
                    {
                        var eArgs = new MessageReceivedEventArgs();
                        eArgs.Message = messageReceivedFromServer;
                        this.MessageReceived(this, eArgs);
                    }                }
            }

            catch (Exception ex) // For debugging
            {

                // Read failures and listener exceptions both surface through Error.
                if (this.Error != null)
                {
                    var args2 = new SocketErrorEventArgs();
                    args2.Exception = ex;
                    this.Error(this, args2);
                }
                // Error happened during read.
            }
        }



        /// <summary>
        /// This method never returns false: every rejected address throws, so the constructor fails
        /// on a bad server string.
        /// </summary>
        public bool TryGetUri(string uriString, out Uri uri)
        {
            uri = null;

            Uri webSocketUri;
            // The string is trimmed before parsing, so surrounding whitespace is accepted; a null
            // string throws here instead of returning false.
            if (!Uri.TryCreate(uriString.Trim(), UriKind.Absolute, out webSocketUri))
            {
                throw new Exception("Error: Invalid URI");
            }

            if (!String.IsNullOrEmpty(webSocketUri.Fragment))
            {
                throw new Exception("Error: URI fragments not supported in WebSocket URIs.");
            }

            if ((webSocketUri.Scheme != "ws") && (webSocketUri.Scheme != "wss"))
            {
                throw new Exception("Error: WebSockets only support ws:// and wss:// schemes.");
            }

            uri = webSocketUri;
            return true;
        }



    }


    public class MessageReceivedEventArgs
    {

        public string Message;
    }

    public class SocketErrorEventArgs
    {
        public Exception Exception;

    }
}
