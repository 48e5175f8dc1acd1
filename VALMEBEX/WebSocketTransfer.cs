/*
 * Abstract base for WebSocket transports. It stores the target URL and the timeouts, sender and
 * event callbacks, while each subclass supplies Open, Send, SendAsync and Shutdown.
 */
using System.Collections.Specialized;

namespace VALMEBEX
{
    public abstract class WebSocketTransfer
    {
        private string _Url;

        public WebSocketTransfer(string url)
        {
            // Assigning through the property means the scheme mapping also applies to the URL
            // given to the constructor.
            Url = url;
        }

        public string Url
        {
            get { return _Url; }
            set
            {
                // Map http:// and https:// to ws:// and wss://.
                value = value.Replace("https://", "wss://");
                value = value.Replace("http://", "ws://");
                _Url = value;
            }
        }

        public int HandshakeTimeout { get; set; }

        public int StreamTimeout { get; set; }

        public object Sender { get; set; }

        public SingleAction<HttpRequestCreatedArgs> OnRequestCreated { get; set; }

        public SingleAction<HttpResponseReceivedArgs> OnResponseReceived { get; set; }

        public SingleAction<WebSocketOpenSuccessArgs> OnOpenSuccess { get; set; }

        public SingleAction<WebSocketOpenFailureArgs> OnOpenFailure { get; set; }

        public SingleAction<WebSocketStreamFailureArgs> OnStreamFailure { get; set; }

        public abstract void Open(NameValueCollection headers);

        public abstract HttpResponseArgs Send(HttpRequestArgs requestArgs);

        public abstract void SendAsync(HttpRequestArgs requestArgs, SingleAction<HttpResponseArgs> callback);

        public abstract void Shutdown();
    }
}
