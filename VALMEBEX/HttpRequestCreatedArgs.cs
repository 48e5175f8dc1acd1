/*
 * Carries the request arguments, a sender object and the created WebRequest; every property starts
 * null.
 */
using System.Net;

namespace VALMEBEX
{
    public class HttpRequestCreatedArgs
    {
        public HttpRequestCreatedArgs()
        {
        }

        public HttpRequestArgs RequestArgs { get; set; }
        public object Sender { get; set; }
        public WebRequest Request { get; set; }
    }
}
