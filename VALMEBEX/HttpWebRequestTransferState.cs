/*
 * Groups a web request with its args and completion callback so they can travel together as one
 * object.
 */
using System.Net;

namespace VALMEBEX
{
    internal class HttpWebRequestTransferState
    {
        public HttpWebRequestTransferState(HttpWebRequest request, HttpRequestArgs requestArgs, SingleAction<HttpResponseArgs> callback)
        {
            Request = request;
            RequestArgs = requestArgs;
            Callback = callback;
        }

        public HttpWebRequest Request { get; set; }
        public HttpRequestArgs RequestArgs { get; set; }
        public SingleAction<HttpResponseArgs> Callback { get; set; }
        /// <summary>
        /// Left null by the constructor and assigned separately.
        /// </summary>
        public TimeoutTimer Timer { get; set; }
    }
}
