/*
 * Starts an asynchronous lookup of name through DnsRequest. If starting it throws, the error is
 * logged and callback runs at once on the calling thread with an empty array.
 */
using System;

namespace VALMEBEX
{
    public static class Dns
    {
        public static void Resolve(string name, DoubleAction<string[], object> callback, object state)
        {
            try
            {
                var dnsRequest = new DnsRequest(name, callback, state);
                dnsRequest.Resolve();
            }
            catch (Exception error)
            {
                Log.Error(string.Format("Could not resolve DNS name '{0}'.", name), error);
                callback(new string[0], state);
            }
        }
    }
}
