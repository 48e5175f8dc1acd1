/*
 * Holds one asynchronous host lookup along with the callback and state it reports to. Resolve
 * starts System.Net.Dns.BeginGetHostAddresses, and ResolveCallback runs when the lookup completes.
 * It turns the results into address strings and passes them to Callback together with State.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace VALMEBEX
{
    public class DnsRequest
    {
        public DnsRequest(string name, DoubleAction<string[], object> callback, object state)
        {
            Name = name;
            Callback = callback;
            State = state;
        }

        public string Name { get; private set; }

        public DoubleAction<string[], object> Callback { get; private set; }

        public object State { get; private set; }

        public void Resolve()
        {
            System.Net.Dns.BeginGetHostAddresses(Name, ResolveCallback, null);
        }

        private void ResolveCallback(IAsyncResult asyncResult)
        {
            var list = new List<string>();
            try
            {
                var results = System.Net.Dns.EndGetHostAddresses(asyncResult);
                // Two passes put every IPv4 address before any IPv6 address, keeping each family's
                // own order, and drop any other address family.
                foreach (var ipAddress in results)
                {
                    if (ipAddress.AddressFamily == AddressFamily.InterNetwork)
                        list.Add(ipAddress.ToString());
                }
                foreach (var ipAddress in results)
                {
                    if (ipAddress.AddressFamily == AddressFamily.InterNetworkV6)
                        list.Add(ipAddress.ToString());
                }
            }
            catch (Exception error)
            {
                Log.Error(string.Format("Could not resolve DNS name '{0}'.", Name), error);
            }
            // When the lookup failed or gave no IPv4 or IPv6 address, the name itself is passed
            // on, so this path never hands the callback an empty array.
            if (list.Count == 0)
                list.Add(Name);
            Callback(list.ToArray(), State);
        }
    }
}
