using System;
using System.Collections.Generic;
using System.Threading;

namespace CaltaZo.Example
{
    /// <summary>
    /// Does the host app's part for CaltaZo (either flavour; both example projects build this
    /// file): the shared logger, IceLink logging into it, the certificate, then a MediaLink that
    /// connects, sends one application message, mutes and unmutes, and disconnects a few seconds
    /// later, printing every status, error and application message.
    /// Usage: CaltaZo.Example ws://localhost:8181/ caltazo.local alice secret
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 4)
            {
                Console.WriteLine("usage: CaltaZo.Example ws://localhost:PORT/ HOST USER PASSWORD");
                return 2;
            }

            AppLog logger = CommonHelper.Instance.Logger;
            VALMEBEX.Log.Provider = logger.GetIceLinkLogger();
            CertGen.Init();

            ManualResetEvent connected = new ManualResetEvent(false);
            bool failed = false;

            MediaLink link = new MediaLink(args[0], args[1], "127.0.0.1:3478");
            link.OnConnectionStatus += (isConnected, status, isError) =>
            {
                Console.WriteLine("status: " + status + " (connected " + isConnected + ")");
                if (status == "Connected")
                    connected.Set();
                if (status.StartsWith("ERROR: "))
                {
                    failed = true;
                    connected.Set();
                }
            };
            link.OnError += (message) => Console.WriteLine("error: " + message);
            link.OnMessage += (message) => Console.WriteLine("message: " + message);
            link.OnApplicationMessage += (message, properties) => Console.WriteLine("application message: " + message);

            link.Connect(args[2], args[3]);
            if (!connected.WaitOne(15000) || failed)
            {
                Console.WriteLine("not connected");
                link.Disconnect();
                return 1;
            }
            Console.WriteLine("Connected = " + link.Connected);

            link.SendMessage(new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("version", "1"),
                new KeyValuePair<string, string>("text", "hello from the example")
            });
            link.Mute();
            Console.WriteLine("muted");
            Thread.Sleep(1000);
            link.UnMute();
            Console.WriteLine("unmuted");
            Thread.Sleep(2000);

            link.Disconnect();
            Console.WriteLine("log file: " + logger.GetLogFile());
            CommonHelper.Instance.Close();
            return 0;
        }
    }
}
