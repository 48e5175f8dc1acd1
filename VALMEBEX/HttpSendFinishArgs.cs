/*
 * Snapshot of a finished send with the request and response bodies and the response headers;
 * internal setters mean only this assembly fills them.
 */
using System.Collections.Specialized;

namespace VALMEBEX
{
    public class HttpSendFinishArgs
    {
        public HttpSendFinishArgs()
        {
        }

        public object Sender { get; internal set; }
        public byte[] RequestBinaryContent { get; internal set; }
        public string RequestTextContent { get; internal set; }
        public byte[] ResponseBinaryContent { get; internal set; }
        public string ResponseTextContent { get; internal set; }
        public NameValueCollection ResponseHeaders { get; internal set; }
    }
}
