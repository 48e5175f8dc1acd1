/*
 * Drives one WebSocket session from Main by turning its callbacks into waits. The open callbacks
 * record the outcome and release a ManualResetEvent that Main blocks on. Main then sends one text
 * frame, and later blocks again until the close callback runs. Replies are printed from whichever
 * thread raises OnReceive while the main thread sleeps.
 */
using System;
using System.Threading;
using VALMEBEX;

namespace VALMEBEX.Example
{
    /// <summary>
    /// Opens VALMEBEX's WebSocket on the given ws:// URL, sends one JSON object written with
    /// Serializer (a media-server handshake naming the given host), prints every message that
    /// comes back for two seconds, and closes.
    /// Usage: VALMEBEX.Example ws://localhost:8181/ [host]
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("usage: VALMEBEX.Example ws://localhost:PORT/ [host]");
                return 2;
            }
            // Without a second argument the handshake names a fixed default host.
            string host = args.Length > 1 ? args[1] : "caltazo.local";

            Log.Provider = new ConsoleLogProvider(LogLevel.Warn);
            ManualResetEvent opened = new ManualResetEvent(false);
            bool ok = false;

            WebSocket socket = new WebSocket(args[0]);
            socket.Open(new WebSocketOpenArgs
            {
                OnSuccess = (e) => { ok = true; opened.Set(); },
                OnFailure = (e) => { Console.WriteLine("open failed: " + e.Exception.Message); opened.Set(); },
                OnReceive = (e) => Console.WriteLine("received: " + (e.IsText ? e.TextMessage : BitAssistant.GetHexString(e.BinaryMessage))),
                OnStreamFailure = (e) => Console.WriteLine("stream failed: " + e.Exception.Message)
            });
            // OnSuccess and OnFailure both set the event, so this wait ends on either outcome, and
            // ok tells them apart.
            opened.WaitOne();
            // A failed open exits with 1, which is distinct from the 2 returned for missing
            // arguments.
            if (!ok)
                return 1;
            Console.WriteLine("opened " + args[0]);

            string json = Serializer.SerializeObject(host, (h, values) =>
            {
                values["__type"] = Serializer.SerializeString("HmpElements.Server.TALVIRIASocketHandshake");
                values["version"] = Serializer.SerializeInteger(1);
                values["url"] = Serializer.SerializeString(h);
            });
            Console.WriteLine("sending: " + json);
            socket.Send(new WebSocketSendArgs { TextMessage = json });

            // Replies are printed by OnReceive during this sleep, and the close starts after two
            // seconds whatever has arrived.
            Thread.Sleep(2000);
            ManualResetEvent closed = new ManualResetEvent(false);
            socket.Close(new WebSocketCloseArgs { OnComplete = (e) => { Console.WriteLine("closed: " + e.StatusCode); closed.Set(); } });
            // Waits at most five seconds for the close callback, and Main returns 0 whether or not
            // it came.
            closed.WaitOne(5000);
            return 0;
        }
    }
}
