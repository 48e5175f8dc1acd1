// Stand-in for the media server that CaltaZo's MediaLink connects to: the console program that
// starts MediaServer from its command line and relays standard input to it.
using System;
using System.Collections.Generic;
using System.Threading;

namespace MediaServer
{
    /// <summary>
    /// Starts the stand-in media server. Every line typed on standard input is sent as-is to each
    /// authenticated session.
    /// Usage: MediaServer --port 8181 --user alice:secret [--user ...] --host caltazo.local [--host ...] [--max-sessions 10]
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 8181;
            int maxSessions = 10;
            Dictionary<string, string> users = new Dictionary<string, string>();
            List<string> hosts = new List<string>();

            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                string value = args[i + 1];
                switch (args[i])
                {
                    case "--port": port = int.Parse(value); break;
                    case "--max-sessions": maxSessions = int.Parse(value); break;
                    case "--host": hosts.Add(value); break;
                    case "--user":
                        int colon = value.IndexOf(':');
                        if (colon < 1)
                            return Usage();
                        users[value.Substring(0, colon)] = value.Substring(colon + 1);
                        break;
                    default: return Usage();
                }
            }
            if (args.Length % 2 != 0)
                return Usage();

            MediaServer server = new MediaServer(port, users, hosts, maxSessions);
            server.Start();

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length > 0)
                    server.Broadcast(line);
            }

            // Standard input has ended (for example when started in the background): keep serving.
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        private static int Usage()
        {
            Console.Error.WriteLine("usage: MediaServer --port 8181 --user alice:secret [--user ...] --host caltazo.local [--host ...] [--max-sessions 10]");
            return 2;
        }
    }
}
