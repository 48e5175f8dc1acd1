/*
 * Bundles the settings for one HTTP request: URL, method, body as bytes or text, headers, timeout
 * and two callbacks.
 */
using System.Collections.Specialized;

namespace VALMEBEX
{
    public class HttpRequestArgs : Dynamic
    {
        private NameValueCollection _Headers;

        /// <summary>
        /// Defaults to a Timeout of 15000 and the Post method; headers start as an empty
        /// collection.
        /// </summary>
        public HttpRequestArgs()
        {
            this.Timeout = 15000;
            this.Method = HttpMethod.Post;
            this._Headers = new NameValueCollection();
        }

        public object Sender { get; set; }
        public HttpMethod Method { get; set; }
        public byte[] BinaryContent { get; set; }
        public string TextContent { get; set; }
        public string Url { get; set; }

        public NameValueCollection Headers
        {
            get
            {
                return this._Headers;
            }
            // A null assignment is replaced by an empty collection, so the getter never returns
            // null.
            set
            {
                if (value == null)
                {
                    this._Headers = new NameValueCollection();
                }
                else
                {
                    this._Headers = value;
                }
            }
        }

        public int Timeout { get; set; }
        /// <summary>
        /// Callbacks typed for HttpRequestCreatedArgs and HttpResponseReceivedArgs; both start
        /// null.
        /// </summary>
        public SingleAction<HttpRequestCreatedArgs> OnRequestCreated { get; set; }
        public SingleAction<HttpResponseReceivedArgs> OnResponseReceived { get; set; }
    }
}
