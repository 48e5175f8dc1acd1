/*
 * Holds a request's result: body, status code, headers, any exception, and the request arguments
 * that produced it.
 */
using System;
using System.Collections.Specialized;

namespace VALMEBEX
{
    public class HttpResponseArgs
    {
        /// <summary>
        /// Private, yet reached by every instance through the public constructor, so Headers is
        /// never null; its private setter means callers fill it rather than replace it.
        /// </summary>
        private HttpResponseArgs()
        {
            this.Headers = new NameValueCollection();
        }

        public HttpResponseArgs(HttpRequestArgs requestArgs) : this()
        {
            this.RequestArgs = requestArgs;
        }

        public byte[] BinaryContent { get; set; }
        public string TextContent { get; set; }
        public int StatusCode { get; set; }
        public NameValueCollection Headers { get; private set; }
        public Exception Exception { get; set; }
        public HttpRequestArgs RequestArgs { get; set; }
    }
}
