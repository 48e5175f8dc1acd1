// Stand-in for the media server that CaltaZo's MediaLink (both flavours) connects to, which cannot
// be had here. It speaks the protocol in shared/DESIGN.md over a WebSocket on loopback only
// (127.0.0.1 and localhost):
// handshake (allowed hosts), RSA challenge and encrypted password (users), session limit, call id,
// media Start, SDP answer built from the offer, ApplicationMessage relay, and operator lines from
// standard input (or Broadcast in-process) to every authenticated session.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MediaServer
{
    /// <summary>
    /// Accepts WebSocket upgrades on loopback, gives each connection a Session, and reads whole
    /// UTF-8 text messages that Handle parses as JSON and routes by "__type" with the prefix
    /// removed. A handshake whose url is in the allowed hosts gets back the RSA public key, and the
    /// authentication response must hold a password encrypted with PKCS#1 that matches the user
    /// map. A session is counted as authenticated once it holds a CallId, which is only set while
    /// fewer than maxSessions sessions hold one. Only authenticated sessions get SDP answers or
    /// relay ApplicationMessage to the others, and Broadcast reaches them too. The shared session
    /// list is read and changed only under its lock, and each session sends its messages one at a
    /// time in call order.
    /// </summary>
    public class MediaServer : IDisposable
    {
        private const string TypePrefix = "HmpElements.Server.TALVIRIA";

        private readonly HttpListener m_listener = new HttpListener();
        private readonly RSA m_rsa = RSA.Create(1024);
        private readonly string m_fingerprint;
        private readonly IDictionary<string, string> m_users;
        private readonly ICollection<string> m_hosts;
        private readonly int m_port;
        private readonly int m_maxSessions;
        private readonly List<Session> m_sessions = new List<Session>();
        private int m_nextSessionId;

        /// <summary>
        /// users maps user name to password; hosts are the handshake urls that are allowed;
        /// maxSessions is how many authenticated sessions may be open at once.
        /// </summary>
        public MediaServer(int port, IDictionary<string, string> users, ICollection<string> hosts, int maxSessions)
        {
            m_port = port;
            m_users = users;
            m_hosts = hosts;
            m_maxSessions = maxSessions;

            using (RSA certificateKey = RSA.Create(2048))
            {
                CertificateRequest request = new CertificateRequest("CN=MediaServer", certificateKey, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                using (X509Certificate2 certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(30)))
                {
                    m_fingerprint = string.Join(":", SHA256.HashData(certificate.RawData).Select(b => b.ToString("X2")));
                }
            }
        }

        public void Start()
        {
            m_listener.Prefixes.Add("http://127.0.0.1:" + m_port + "/");
            m_listener.Prefixes.Add("http://localhost:" + m_port + "/");
            m_listener.Start();
            Print("listening on ws://127.0.0.1:" + m_port + "/ and ws://localhost:" + m_port + "/ (users: " + string.Join(", ", m_users.Keys) + "; hosts: " + string.Join(", ", m_hosts) + "; sessions: " + m_maxSessions + ")");
            Task.Run(AcceptLoop);
        }

        /// <summary>
        /// Sends the text as-is to every authenticated session, as an operator line does.
        /// </summary>
        public void Broadcast(string message)
        {
            foreach (Session session in Authenticated(null))
                session.Send(message);
        }

        public void Dispose()
        {
            try { m_listener.Close(); }
            catch (ObjectDisposedException) { }
            lock (m_sessions)
            {
                foreach (Session session in m_sessions)
                    session.Socket.Abort();
                m_sessions.Clear();
            }
        }

        private async Task AcceptLoop()
        {
            while (m_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await m_listener.GetContextAsync(); }
                catch { return; }

                if (!context.Request.IsWebSocketRequest)
                {
                    context.Response.StatusCode = 400;
                    context.Response.Close();
                    continue;
                }
                _ = Task.Run(() => Serve(context));
            }
        }

        private async Task Serve(HttpListenerContext context)
        {
            WebSocket socket;
            try { socket = (await context.AcceptWebSocketAsync(null)).WebSocket; }
            catch (Exception ex) { Print("upgrade failed: " + ex.Message); return; }

            Session session = new Session(Interlocked.Increment(ref m_nextSessionId), socket);
            lock (m_sessions)
                m_sessions.Add(session);
            Print(session.Id + " open");

            try
            {
                string message;
                while ((message = await session.Receive()) != null)
                {
                    Print(session.Id + " <- " + message);
                    Handle(session, message);
                }
            }
            catch (Exception ex)
            {
                Print(session.Id + " receive failed: " + ex.Message);
            }

            lock (m_sessions)
                m_sessions.Remove(session);
            Print(session.Id + " closed");
        }

        private void Handle(Session session, string message)
        {
            JObject json;
            try { json = JObject.Parse(message); }
            catch (JsonException ex) { Print(session.Id + " ignored message that is not JSON: " + ex.Message); return; }

            string type = (string)json["__type"] ?? string.Empty;
            switch (type.StartsWith(TypePrefix) ? type.Substring(TypePrefix.Length) : type)
            {
                case "SocketHandshake":
                    if (!m_hosts.Contains((string)json["url"] ?? string.Empty))
                    {
                        session.Send(Response(488, "Not Acceptable Here", null));
                        break;
                    }
                    RSAParameters key = m_rsa.ExportParameters(false);
                    session.Send(Message("SocketAuthenticationChallenge", new JObject { ["modulus"] = Convert.ToBase64String(key.Modulus), ["publicExponent"] = Convert.ToBase64String(key.Exponent) }));
                    break;

                case "SocketAuthenticationResponse":
                    Authenticate(session, (string)json["username"], (string)json["password"]);
                    break;

                case "SocketSdp":
                    if (session.CallId != null)
                        session.Send(Message("SocketSdp", new JObject { ["sdp"] = Answer((string)json["sdp"] ?? string.Empty) }));
                    break;

                case "ApplicationMessage":
                    if (session.CallId != null)
                        foreach (Session other in Authenticated(session))
                            other.Send(message);
                    break;

                default:
                    Print(session.Id + " ignored " + type);
                    break;
            }
        }

        private void Authenticate(Session session, string username, string password)
        {
            string expected;
            string plain = null;
            try { plain = Encoding.UTF8.GetString(m_rsa.Decrypt(Convert.FromBase64String(password ?? string.Empty), RSAEncryptionPadding.Pkcs1)); }
            catch (Exception ex) { Print(session.Id + " could not decrypt the password: " + ex.Message); }

            if (username == null || !m_users.TryGetValue(username, out expected) || plain != expected)
            {
                session.Send(Response(403, "Forbidden", null));
                return;
            }

            lock (m_sessions)
            {
                if (m_sessions.Count(s => s.CallId != null) >= m_maxSessions)
                {
                    session.Send(Response(486, "Busy Here", null));
                    return;
                }
                session.CallId = Guid.NewGuid().ToString("N");
            }

            session.Send(Response(0, "OK", session.CallId));
            session.Send(Message("SocketModifyMedia", new JObject { ["mediaOption"] = "Start", ["mediaType"] = "Audio" }));
        }

        /// <summary>
        /// The answer keeps the offer's audio section (its m= line, codecs and mid) and adds this
        /// server's own ICE credentials, certificate fingerprint and a host candidate on 127.0.0.1.
        /// </summary>
        private string Answer(string offer)
        {
            string[] lines = offer.Replace("\r\n", "\n").Split('\n');
            string media = lines.FirstOrDefault(l => l.StartsWith("m=audio "));
            if (media == null)
                return string.Empty;

            string[] mediaFields = media.Split(' ');
            StringBuilder sdp = new StringBuilder();
            sdp.Append("v=0\r\n");
            sdp.Append("o=- " + DateTime.UtcNow.Ticks + " 1 IN IP4 127.0.0.1\r\n");
            sdp.Append("s=-\r\nt=0 0\r\n");
            sdp.Append(media + "\r\n");
            sdp.Append("c=IN IP4 127.0.0.1\r\n");
            sdp.Append("a=ice-ufrag:" + RandomToken(8) + "\r\n");
            sdp.Append("a=ice-pwd:" + RandomToken(24) + "\r\n");
            sdp.Append("a=fingerprint:sha-256 " + m_fingerprint + "\r\n");
            sdp.Append("a=setup:active\r\n");
            foreach (string line in lines.Where(l => l.StartsWith("a=mid:") || l.StartsWith("a=rtpmap:")))
                sdp.Append(line + "\r\n");
            sdp.Append("a=sendrecv\r\n");
            sdp.Append("a=candidate:1 1 udp 2130706431 127.0.0.1 " + (mediaFields.Length > 1 ? mediaFields[1] : "9") + " typ host\r\n");
            return sdp.ToString();
        }

        private static string RandomToken(int length)
        {
            const string characters = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            return new string(Enumerable.Range(0, length).Select(i => characters[RandomNumberGenerator.GetInt32(characters.Length)]).ToArray());
        }

        private static string Message(string type, JObject values)
        {
            JObject message = new JObject { ["__type"] = TypePrefix + type, ["version"] = 1 };
            message.Merge(values);
            return message.ToString(Formatting.None);
        }

        private static string Response(int statusCode, string reasonPhrase, string callId)
        {
            return Message("SocketResponse", new JObject { ["statusCode"] = statusCode, ["reasonPhrase"] = reasonPhrase, ["callId"] = callId ?? string.Empty });
        }

        private List<Session> Authenticated(Session except)
        {
            lock (m_sessions)
                return m_sessions.Where(s => s.CallId != null && s != except).ToList();
        }

        internal static void Print(string line)
        {
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + line);
        }

        private class Session
        {
            private readonly object m_sendLock = new object();
            private Task m_sendQueue = Task.CompletedTask;

            public Session(int id, WebSocket socket)
            {
                Id = "session " + id;
                Socket = socket;
            }

            public string Id { get; private set; }
            public WebSocket Socket { get; private set; }
            public string CallId { get; set; }

            /// <summary>
            /// The next whole text message, or null once the client has closed.
            /// </summary>
            public async Task<string> Receive()
            {
                byte[] buffer = new byte[16384];
                List<byte> message = new List<byte>();
                while (true)
                {
                    WebSocketReceiveResult result = await Socket.ReceiveAsync(buffer, CancellationToken.None);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        await Socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
                        return null;
                    }
                    message.AddRange(new ArraySegment<byte>(buffer, 0, result.Count));
                    if (result.EndOfMessage)
                        return Encoding.UTF8.GetString(message.ToArray());
                }
            }

            /// <summary>
            /// Messages go out one at a time, in the order Send was called.
            /// </summary>
            public void Send(string message)
            {
                Print(Id + " -> " + message);
                lock (m_sendLock)
                    m_sendQueue = m_sendQueue.ContinueWith(previous => SendNow(message)).Unwrap();
            }

            private async Task SendNow(string message)
            {
                try { await Socket.SendAsync(Encoding.UTF8.GetBytes(message), WebSocketMessageType.Text, true, CancellationToken.None); }
                catch (Exception ex) { Print(Id + " send failed: " + ex.Message); }
            }
        }
    }
}
