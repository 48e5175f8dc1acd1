/*
 * Manages one signalling session over a WebSocket together with an IceLink audio conference for
 * it. Connect opens local audio first and then the socket. When the socket opens, a handshake is
 * sent. The server's authentication challenge is answered with the password RSA-encrypted under
 * the key the challenge supplies, and the server's response carries the call ID. A conference
 * linked to that call ID is started when the server sends a Start media message, and is deferred
 * until the call ID arrives if it is still empty. SDP is relayed both ways as JSON messages tagged
 * by __type, and CleanUp is the shared teardown for disconnects, errors, server byes and
 * StopAudio, which keeps the socket.
 */
using FM.IceLink;
using FM.IceLink.WebRTC;
using TALVIRIA.NAudio.UWP;
using TALVIRIA.WebSocket.UWP;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Windows.Security.Cryptography;
using Windows.Security.Cryptography.Core;
using Windows.Storage.Streams;

namespace CaltaZo
{
    public class MediaLink
    {
        public delegate void MessageWithArgs(string message, Dictionary<string, string> args);
        public delegate void Message(string message);
        /// <summary>
        /// The isError argument is true only for calls made through RaiseConnectionErrorEvent,
        /// whose status text then starts with "ERROR: ".
        /// </summary>
        public delegate void ConnectionMessage(bool connected, string status, bool isError);
        public delegate void Complete();

        public event Message OnError;
        public event MessageWithArgs OnApplicationMessage;
        public event ConnectionMessage OnConnectionStatus;
        public event Message OnMessage;

        /// <summary>
        /// Set true when an IceLink link comes up, or, after ConnectWithoutAudio, as soon as the
        /// handshake is sent. Cleared at the start of each connect, on link down and when CleanUp
        /// releases the socket.
        /// </summary>
        private bool m_connected = false;
        public bool Connected
        {
            get { return m_connected; }
        }

        private WebSocket m_webSocket = null;
        private string m_webSocketURI = string.Empty;
        private string m_webSocketHost = string.Empty;
        /// <summary>
        /// Captured microphone stream. It is null until GetMedia succeeds and again after any
        /// CleanUp, and HandleModifyMedia uses that null to decide whether media must be reopened
        /// before the conference starts.
        /// </summary>
        public LocalMediaStream m_localMediaStream { get; private set; }
        /// <summary>
        /// Host:port string passed to each new Conference as its STUN server; the three-argument
        /// constructor replaces it.
        /// </summary>
        private string m_stunServerAndPort = "74.125.192.127:19302";
        /// <summary>
        /// Wraps m_localMediaStream and is created lazily in StartConference. CleanUp drops it
        /// together with the local stream because it refers to that stream.
        /// </summary>
        public AudioStream m_audioStream { get; private set; }
        public Conference m_conference { get; private set; }
		/// <summary>
		/// Call ID from the server's socket response, used as the peer ID for Link and
		/// ReceiveOfferAnswer. Empty means no call yet: StartConference will not link while it is
		/// empty, and CleanUp clears it unless the socket is kept.
		/// </summary>
		private string m_callID = string.Empty;
		private string m_userID = string.Empty;
		/// <summary>
		/// Read by EncryptPassword when a challenge arrives, rather than being passed to it as a
		/// parameter.
		/// </summary>
		public string m_password = string.Empty;
        /// <summary>
        /// When true, ModifyMedia and SDP messages are ignored and the session counts as connected
        /// once the handshake is sent.
        /// </summary>
        private bool m_noAudio = false;
        /// <summary>
        /// Set when StartConference runs before a call ID exists, so HandleSocketResponse can start
        /// the conference as soon as a response delivers the ID.
        /// </summary>
        private bool m_waitingForConference = false;

        /// <summary>
        /// Only stores the endpoint; nothing is opened until Connect or ConnectWithoutAudio.
        /// </summary>
        public MediaLink(string webSocketURI, string webSocketHost)
        {
            this.ChangeSocketURI(webSocketURI, webSocketHost);
        }

        public MediaLink(string webSocketURI, string webSocketHost, string stunServerAndPort)
        {
            this.ChangeSocketURI(webSocketURI, webSocketHost);
            m_stunServerAndPort = stunServerAndPort;
        }

        /// <summary>
        /// Change the connection parameters for this MediaLink instance
        /// </summary>
        /// <param name="webSocketURI"></param>
        /// <param name="webSocketHost"></param>
        public void ChangeSocketURI(string webSocketURI, string webSocketHost)
        {
            // The new values are read only by the next OpenSocket and its handshake; a socket that
            // is already open keeps its endpoint.
            m_webSocketURI = webSocketURI;
            m_webSocketHost = webSocketHost;
        }

        /// <summary>
        /// Use this to connect on the ICE channel
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="password"></param>
        public void Connect(string userID, string password)
        {
            // Resets state so that a reconnect on the same instance starts from not connected with
            // audio enabled.
            m_connected = false;
            m_noAudio = false;
            RaiseConnectionStatusEvent(true, "Opening microphone...");

            this.m_userID = userID;
			this.m_password = password;
            CommonHelper.Instance.Logger.LogMessage("MediaLink.Connect()", "Opening local media for userID " + userID, LogType.Info);
            // Media is opened before the socket, and the socket is opened only from the media
            // success callback. A microphone failure therefore ends the attempt without contacting
            // the server.
            OpenLocalMedia(true);
        }

        /// <summary>
        /// Asynchronously captures audio with the NAudio capture and render providers. With
        /// openSocketOnSuccess true (from Connect), success goes on to open the socket; with false
        /// (from a Start media message on an existing socket), it goes straight to StartConference.
        /// </summary>
        private void OpenLocalMedia(bool openSocketOnSuccess)
        {
            UserMedia.GetMedia(new GetMediaArgs(true, false)
            {
                AudioCaptureProvider = new NAudioCaptureProvider(), // Use our audio capture provider
                CreateAudioRenderProvider = e => new NAudioRenderProvider(),  // Use our audio render provider
                OnFailure = e =>
                {
                    CommonHelper.Instance.Logger.LogException(e.Exception, "MediaLink.Connect()", "Failed to open media");
                    // Failure tears down anything left from earlier, including the socket and call
                    // ID, before reporting the error.
                    CleanUp(false);
                    this.RaiseConnectionErrorEvent(false, "Failed to use the microphone");
                },
                OnSuccess = e =>
                {
                    this.m_localMediaStream = e.LocalStream;
                    RaiseConnectionStatusEvent(true, "Opened microphone; Connecting to server...");
                    CommonHelper.Instance.Logger.LogMessage("MediaLink.Connect()", "Local audio media opened", LogType.Info);

                    if (openSocketOnSuccess)
                    {
                        OpenSocket();
                    } else {
                        StartConference();
                    }
                }
            });
        }

        /// <summary>
        /// User this to connect on the ICE channel - do no open any media, just open the socket
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="password"></param>
        public void ConnectWithoutAudio(string userID, string password)
        {
            m_connected = false;
            RaiseConnectionStatusEvent(true, "Opening microphone...");

            this.m_userID = userID;
            this.m_password = password;
            // m_noAudio stays true until the next Connect, so any later media messages on this
            // socket are ignored.
            this.m_noAudio = true;
            CommonHelper.Instance.Logger.LogMessage("MediaLink.ConnectWithoutAudio()", "Opening socket for userID " + userID, LogType.Info);

            RaiseConnectionStatusEvent(true, "Connecting to server...");
            // No media is opened; the socket is started directly.
            this.OpenSocket();
        }

        /// <summary>
        /// Disconnect from the ICE channel
        /// </summary>
        public void Disconnect()
        {
            CommonHelper.Instance.Logger.LogMessage("MediaLink.Disconnect()", LogType.Info);

            // A failure escaping CleanUp is reported through OnError, and the Disconnected status
            // is raised either way.
            try
            {
                CleanUp(false);
            }
            catch (Exception e)
            {
                this.RaiseErrorMessage("Could not disconnect from WebSocket - " + e.Message);
            }

            this.RaiseConnectionStatusEvent(false, "Disconnected");
        }

        /// <summary>
        /// Mute sending audio
        /// </summary>
        public void Mute()
        {
            // Does nothing before media is open or after CleanUp has released it.
            if (m_localMediaStream != null)
                m_localMediaStream.MuteAudio();
        }

        public void UnMute()
        {
            if (m_localMediaStream != null)
                m_localMediaStream.UnmuteAudio();
        }

		/// <summary>
		/// Send a message to the other peer(s)
		/// </summary>
		/// <param name="values"></param>
		public void SendMessage(List<KeyValuePair<string, string>> values)
		{
			// Values go into a JObject by key, so a repeated key keeps only its last value. A
			// "version" value becomes a number when it parses: for example,
			// [("version","2"),("text","hi")] builds {"version":2,"text":"hi"}.
			JObject content = new JObject();
            foreach(KeyValuePair<string, string> value in values) {
                if (value.Key == "version")
                    content[value.Key] = ToVersionToken(value.Value);
                else
                    content[value.Key] = value.Value;
            }

            JObject message = new JObject();
            message["__type"] = "HmpElements.Server.TALVIRIAApplicationMessage";
            message["version"] = 1;
            // The content object is sent as a serialized string inside the envelope rather than as
            // a nested object, so the message field holds escaped JSON text.
            message["message"] = content.ToString(Formatting.None);

			SendSocketMessage(message.ToString(Formatting.None));
		}

        /// <summary>
        /// Tries an integer first, then a decimal, then keeps the text. "2" gives 2, "1.5" gives
        /// 1.5, "1e3" gives 1000 because NumberStyles.Float allows exponents, and "beta" stays a
        /// string. Invariant culture keeps "1.5" a number whatever the device locale.
        /// </summary>
        private static JToken ToVersionToken(string value)
        {
            long number;
            if (long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
                return new JValue(number);
            decimal decimalNumber;
            if (decimal.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out decimalNumber))
                return new JValue(decimalNumber);
            return new JValue(value);
        }

        /// <summary>
        /// UnlinkAll() the current peers
        /// </summary>
        public void StopAudio()
        {
            CommonHelper.Instance.Logger.LogMessage("MediaLink.StopAudio()", LogType.Debug);

            try
            {
                // CleanUp(true) releases the conference and local media but keeps the socket and
                // call ID. A later Start media message can then reopen media and link again on the
                // same call.
                if (this.m_conference != null)
                {
                    CleanUp(true);

                    CommonHelper.Instance.Logger.LogMessage("MediaLink.StopAudio()", "Called UnlinkAll()", LogType.Debug);
                }
                else
                    CommonHelper.Instance.Logger.LogMessage("MediaLink.StopAudio()", "No conference to stop!", LogType.Error);
            }
            catch (Exception e)
            {
                CommonHelper.Instance.Logger.LogException(e, "MediaLink.StopAudio()", "Could not stop the audio stream");
            }
        }

        /*
         * Private methods below here
         */

		#region Socket methods

		private void OpenSocket()
		{
			try
			{
				// A new socket is built on every call. Handlers are attached before Open so that
				// Opened and Error raised by Open reach this class; CleanUp detaches these same
				// four handlers.
				m_webSocket = new WebSocket(this.m_webSocketURI, this.m_webSocketHost);
                m_webSocket.Opened += WebSocket_Opened;
                m_webSocket.Error += WebSocket_Error;
                m_webSocket.Closed += WebSocket_Closed;
                m_webSocket.MessageReceived += WebSocket_MessageReceived;
                this.RaiseConnectionStatusEvent(true, "Connecting...");
				m_webSocket.Open();
			}
			catch (Exception e)
			{
                // Synchronous failures from construction or Open release media and reset state
                // before the error status goes out.
                CleanUp(false);
				CommonHelper.Instance.Logger.LogException(e, "MediaLink.OpenSocket()", "Could not connect to the server");
                this.RaiseConnectionErrorEvent(false, "Could not connect to the server");
			}
		}

        /// <summary>
        /// The handshake carries the configured host; the rest of the session is driven by the
        /// server replies dispatched in WebSocket_MessageReceived.
        /// </summary>
        private void WebSocket_Opened(object sender, EventArgs e)
        {
            CommonHelper.Instance.Logger.LogMessage("MediaLink.WebSocket_Opened", LogType.Info);
            this.RaiseConnectionStatusEvent(true, "Connected to server");

            JObject handshake = new JObject();
            handshake["__type"] = "HmpElements.Server.TALVIRIASocketHandshake";
            handshake["version"] = 1;
            handshake["url"] = m_webSocketHost;
            SendSocketMessage(handshake.ToString(Formatting.None));

            // Shortcut if we're not actually trying to sending any audio, consider ourselves connected once Open message is sent
            if (m_noAudio)
                m_connected = true;
        }

        /// <summary>
        /// Dispatches on the __type property. Properties are scanned in order and the loop stops
        /// after the first __type. Unknown types, including an empty one, are ignored, and media
        /// messages are dropped in no-audio mode.
        /// </summary>
        private void WebSocket_MessageReceived(object sender, MessageReceivedEventArgs e)
        {
            CommonHelper.Instance.Logger.LogMessage("MediaLink.WebSocket_MessageReceived()", e.Message, LogType.Info);

            JObject message = JObject.Parse(e.Message);
            foreach (JProperty token in message.Children())
            {
                string name = token.Name;
                string value = token.Value.Value<string>();

                if (name == "__type")
                {
                    switch (value)
                    {
                        case "HmpElements.Server.TALVIRIASocketAuthenticationChallenge":
                            HandleAuthenticationChallenge(message);
                            break;

                        case "HmpElements.Server.TALVIRIAApplicationMessage":
                            HandleApplicationMessage(message);
                            break;

                        case "HmpElements.Server.TALVIRIASocketResponse":
                            HandleSocketResponse(message);
                            break;

                        case "HmpElements.Server.TALVIRIASocketModifyMedia":
                            if (!this.m_noAudio)
                                HandleModifyMedia(message);
                            break;

                        case "HmpElements.Server.TALVIRIASocketSdp":
                            if (!this.m_noAudio)
                                HandleSocketSDP(message);
                            break;

                        case "HmpElements.Server.TALVIRIASocketCandidate":
                            // Edge has all candidates in the SDP
                            break;

                        // A server bye raises Disconnected before CleanUp, so handlers see the
                        // status while media and socket still exist.
                        case "HmpElements.Server.TALVIRIASocketBye":
                            this.RaiseConnectionStatusEvent(false, "Disconnected");
                            CleanUp(false);
                            break;

                        case "":
                            break;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Socket errors always end the session: media and socket are released, and an error status
        /// follows the OnError message.
        /// </summary>
        private void WebSocket_Error(object sender, SocketErrorEventArgs e)
        {
            CommonHelper.Instance.Logger.LogMessage("MediaLink.WebSocketError()", e.Exception.Message, LogType.Error);

            this.RaiseErrorMessage("Error: Socket error - " + e.Exception.Message);
            CleanUp(false);

            this.RaiseConnectionErrorEvent(false, "Error talking to server");
        }

        /// <summary>
        /// Any close releases everything. CleanUp detaches this handler before it calls Close
        /// itself, so its own close does not come back through here.
        /// </summary>
        private void WebSocket_Closed(object sender, EventArgs e)
        {
            CommonHelper.Instance.Logger.LogMessage("MediaLink.WebSocket_Closed()", LogType.Info);

            CleanUp(false);
            this.RaiseConnectionStatusEvent(false, "Disconnected");
        }

        /// <summary>
        /// Answers the challenge with the stored user ID and the password encrypted under the RSA
        /// key given as a base-64 modulus and public exponent.
        /// </summary>
        private void HandleAuthenticationChallenge(JObject message)
        {
            string modulus = this.GetMessageValue(message, "modulus");
            string publicExponent = this.GetMessageValue(message, "publicExponent");
            JObject responseObject = new JObject();
            responseObject["__type"] = "HmpElements.Server.TALVIRIASocketAuthenticationResponse";
            responseObject["version"] = 1;
            responseObject["username"] = m_userID;
            responseObject["password"] = EncryptPassword(modulus, publicExponent);
            string response = responseObject.ToString(Formatting.None);

            this.RaiseConnectionStatusEvent(true, "Authenticating...");
            SendSocketMessage(response);
        }

        private void HandleSocketResponse(JObject message)
        {
            // A missing or non-numeric statusCode reads as -1 and is treated as a failure. 0 means
            // authenticated; above 299 is a failure, with 488 and 486 given their own texts; 1
            // through 299 pass with no status event.
            int statusCode = this.GetMessageIntValue(message, "statusCode");
            string reasonPhrase = this.GetMessageValue(message, "reasonPhrase");
            // The call ID is stored before the status is checked; on failure, CleanUp clears it
            // again.
            this.m_callID = this.GetMessageValue(message, "callId");

            CommonHelper.Instance.Logger.LogMessage("MediaLink.HandleSocketResponse()", "Got call ID - " + this.m_callID + "; TALVIRIASocketOnMessage() - Code: " + statusCode + " Description: " + reasonPhrase, LogType.Info);

            if (statusCode == 0)
            {
                this.RaiseConnectionStatusEvent(true, "Authenticated");
            }
            else if (statusCode < 0)
            {
                this.RaiseConnectionErrorEvent(false, "Could not connect to server (socket error 0)");
                CleanUp(false);
                return;
            }
            else if (statusCode > 299)
            {
                if (statusCode == 488)
                    this.RaiseConnectionErrorEvent(false, "Could not connect to server (this application is not allowed)");
                else if (statusCode == 486)
                    this.RaiseConnectionErrorEvent(false, "Could not connect to server (all circuits busy)");
                else
                    this.RaiseConnectionErrorEvent(false, "Could not connect to server (socket error)");
                CleanUp(false);
                return;
            }

            // Completes a start that StartConference deferred for lack of a call ID, for example a
            // Start media message that arrived before this response.
            if (this.m_waitingForConference && !this.m_noAudio)
            {
                CommonHelper.Instance.Logger.LogMessage("MediaLink.HandleSocketResponse()", "We received a Call ID, will start the conference now", LogType.Info);
                StartConference();
            }
        }

		/// <summary>
		/// Start opens media first if needed (OpenLocalMedia(false) then calls StartConference);
		/// otherwise it starts or relinks at once. Stop only unlinks peers and keeps the
		/// conference, media and socket, whereas StopAudio releases the conference and media.
		/// </summary>
		private void HandleModifyMedia(JObject message)
		{
			string mediaOption = this.GetMessageValue(message, "mediaOption");
			string mediaType = this.GetMessageValue(message, "mediaType");

			if (mediaOption == "Start")
			{
				CommonHelper.Instance.Logger.LogMessage("MediaLink.HandleModifyMedia()", "Received start audio stream message", LogType.Debug);
				if (m_localMediaStream == null)
                {
                    this.OpenLocalMedia(false);
				}
				else
				{
					StartConference();
				}
			}
			else if (mediaOption == "Stop")
			{
				CommonHelper.Instance.Logger.LogMessage("MediaLink.HandleModifyMedia()", "Received stop audio stream message", LogType.Debug);
				if (m_conference != null)
				{
                    if (m_conference.GetLinks() != null)
                        m_conference.UnlinkAll();
				}
			}
		}

		/// <summary>
		/// Raises OnApplicationMessage only when the message field is non-blank and there is a
		/// subscriber. The dictionary holds every top-level property as a string, including __type
		/// and version, and the message text is passed separately without being parsed.
		/// </summary>
		private void HandleApplicationMessage(JObject message)
		{
			string value = this.GetMessageValue(message, "message");

			if (value != null && value.Trim() != string.Empty)
			{
				if (OnApplicationMessage != null)
                {
                    Dictionary<string, string> messageDictionary = new Dictionary<string, string>();
                    foreach(JProperty val in message.Children())
                    {
                        messageDictionary.Add(val.Name, val.Value.Value<string>());
                    }
					this.OnApplicationMessage(value, messageDictionary);
                }
			}
		}

        private void HandleSocketSDP(JObject message)
        {
            string sdp = this.GetMessageValue(message, "sdp");

            // The server's SDP is handed to the conference as the answer to the offer sent by
            // SendOfferAnswer, keyed by the current call ID; a fresh GUID serves as the
            // tie-breaker on each call.
            OfferAnswer offerAnswer = new OfferAnswer();
            offerAnswer.IsOffer = false; // They have to create the answer
            offerAnswer.SdpMessage = sdp;
            offerAnswer.TieBreaker = System.Guid.NewGuid().ToString();

            CommonHelper.Instance.Logger.LogMessage("MediaLink.HandleSocketSDP()", "Calling ReceiveOfferAnswer with SDP for peer ID " + this.m_callID, LogType.Info);

            try
            {
                // Exceptions from the conference are only logged, and no status event is raised.
                m_conference.ReceiveOfferAnswer(offerAnswer, this.m_callID);
            }
            catch (Exception e)
            {
                CommonHelper.Instance.Logger.LogException(e, "MediaLink.HandleSocketSDP()", "Exception calling ReceiveOfferAnswer for peer ID: " + this.m_callID);
            }
        }

		#endregion

		#region Message methods

		/// <summary>
		/// Returns null for a null message and an empty string when the message has no properties
		/// or lacks the name. Otherwise it returns the value converted to text, so a number 200
		/// comes back as "200".
		/// </summary>
		public string GetMessageValue(JObject message, string name)
		{
			if (message == null)
				return null;

			if (!message.HasValues)
				return string.Empty;

			foreach (JProperty token in message.Children())
			{
				if (token.Name == name)
					return token.Value.Value<string>();
			}

			return string.Empty;
		}

		/// <summary>
		/// Gives the same results as the JObject overload, for callers holding a JToken; a JObject
		/// argument binds to the overload above.
		/// </summary>
		public string GetMessageValue(JToken message, string name)
		{
			if (message == null)
				return null;

			if (!message.HasValues)
				return string.Empty;

			foreach (JProperty token in message.Children())
			{
				if (token.Name == name)
					return token.Value.Value<string>();
			}

			return string.Empty;
		}

        /// <summary>
        /// Returns the named property only when its value is a JArray; a missing name, a non-array
        /// value, or a null or empty message all give null.
        /// </summary>
        public JArray GetMessageListValue(JObject message, string name)
        {
            if (message == null || !message.HasValues)
                return null;

            foreach (JProperty token in message.Children())
            {
                if (token.Name == name && token.Value is JArray)
                    return (JArray)token.Value;
            }

            return null;
        }

		/// <summary>
		/// -1 stands for a missing or unparseable value, which HandleSocketResponse relies on to
		/// treat a missing statusCode as a failure. Parsing uses the current culture.
		/// </summary>
		public int GetMessageIntValue(JObject message, string name)
		{
			string value = this.GetMessageValue(message, name);

			int iValue = -1;
			if (!int.TryParse(value, out iValue)) iValue = -1;

			return iValue;
		}

		public int GetMessageIntValue(JToken message, string name)
		{
			string value = this.GetMessageValue(message, name);

			int iValue = -1;
			if (!int.TryParse(value, out iValue)) iValue = -1;

			return iValue;
		}

        /// <summary>
        /// Accepts "true" or "false" in any letter case; anything else, including a missing name,
        /// gives false.
        /// </summary>
        public bool GetMessageBoolValue(JToken message, string name)
        {
            string value = this.GetMessageValue(message, name);

            bool boolValue = false;
            Boolean.TryParse(value, out boolValue);

            return boolValue;
        }

        /// <summary>
        /// Returns DateTime.MinValue when parsing fails. AssumeUniversal reads a text without an
        /// offset as UTC, and without AdjustToUniversal the result comes back converted to local
        /// time.
        /// </summary>
        public DateTime GetMessageDateTimeValue(JObject message, string name)
        {
            string value = this.GetMessageValue(message, name);

            DateTime dtValue = new DateTime();
            DateTime.TryParse(value, CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal, out dtValue);

            return dtValue;
        }

		#endregion

		#region Event raises

        /// <summary>
        /// Raised only when OnError has subscribers.
        /// </summary>
        private void RaiseErrorMessage(string message)
        {
            if (OnError != null)
                this.OnError(message);
        }

		#endregion

		#region Crypto methods

		/// <summary>
		/// Builds a BCrypt RSA public key blob from the challenge values and imports it. It then
		/// encrypts the UTF-8 bytes of m_password with PKCS#1 padding and returns the result
		/// base-64 encoded, so Connect or ConnectWithoutAudio must have set m_password first.
		/// </summary>
		public string EncryptPassword(string modulus, string publicExponent)
		{
			// Convert from base-64
			byte[] modulusBytes = Convert.FromBase64String(modulus);
			byte[] publicExponentBytes = Convert.FromBase64String(publicExponent);

			// BCrypt RSA public key blob
			byte[] publicKey = new byte[modulusBytes.Length + publicExponentBytes.Length + 24];
			// The six 32-bit header fields take 24 bytes, followed by the exponent and then the
			// modulus. For example, a 128-byte modulus with a 3-byte exponent gives a 155-byte
			// buffer, which the writes fill exactly.
			MemoryStream ms = new MemoryStream(publicKey);
			BinaryWriter bw = new BinaryWriter(ms);
			bw.Write((UInt32)0x31415352);
			bw.Write((UInt32)1024);
			bw.Write((UInt32)publicExponentBytes.Length);
			bw.Write((UInt32)modulusBytes.Length);
			bw.Write((UInt32)0x0);
			bw.Write((UInt32)0x0);
			bw.Write(publicExponentBytes);
			bw.Write(modulusBytes);
			bw.Flush();
			bw.Dispose();
			ms.Dispose();

			// The blob type passed below tells the provider how to read the buffer built above.
			AsymmetricKeyAlgorithmProvider asymmetricKeyAlgorithmProvider = AsymmetricKeyAlgorithmProvider.OpenAlgorithm(AsymmetricAlgorithmNames.RsaPkcs1);
			IBuffer publicKeyBuffer = CryptographicBuffer.CreateFromByteArray(publicKey);
			CryptographicKey rsaKey = asymmetricKeyAlgorithmProvider.ImportPublicKey(publicKeyBuffer, CryptographicPublicKeyBlobType.BCryptPublicKey);

			IBuffer data = CryptographicBuffer.CreateFromByteArray(Encoding.UTF8.GetBytes(m_password));
			// No IV is passed, as RSA encryption takes none.
			IBuffer encryptedBuffer = CryptographicEngine.Encrypt(rsaKey, data, null);

			string base64EncryptedString = CryptographicBuffer.EncodeToBase64String(encryptedBuffer);

			if (base64EncryptedString.Length % 2 == 1)
				base64EncryptedString = "0" + base64EncryptedString;

			return base64EncryptedString;
		}

		#endregion

		#region Socket out methods

		private void SendSocketMessage(string message)
		{
			// Messages are logged and then dropped when no socket exists, for example before
			// OpenSocket or after CleanUp has released it.
			CommonHelper.Instance.Logger.LogMessage("MediaLink.SendSocketMessage()", "Sending message - " + message, LogType.Info);
			if (m_webSocket != null)
			{
				m_webSocket.Send(message);
			}
		}

		#endregion

		#region Clean up methods

        /// <summary>
        /// Tears down in order: call ID, conference, local media, then socket. Each stage has its
        /// own try/catch, so a failure in one does not stop the rest. keepSocket true (from
        /// StopAudio) keeps the socket, its handlers, the call ID and m_connected; false releases
        /// everything.
        /// </summary>
        private void CleanUp(bool keepSocket)
        {
            CommonHelper.Instance.Logger.LogMessage("MediaLink.CleanUp()", LogType.Info);

            // Only clear call id if not keeping socket open
            if (!keepSocket)
                m_callID = string.Empty;

            // Do clean up
            if (m_conference != null)
            {
                try
                {
                    CommonHelper.Instance.Logger.LogMessage("MediaLink.CleanUp()", "Clearing conference...", LogType.Debug);
                    if (m_conference != null)
                    {
                        // Important: cleanup peer
                        m_conference.UnlinkAll();
                        // Handlers are detached so a released conference can no longer send SDP or
                        // change m_connected through this instance.
                        m_conference.OnLinkOfferAnswer -= this.SendOfferAnswer;
                        m_conference.OnLinkInit -= this.LogLinkInit;
                        m_conference.OnLinkUp -= this.LogLinkUp;
                        m_conference.OnLinkDown -= this.LogLinkDown;
                        m_conference = null;
                    }

                    CommonHelper.Instance.Logger.LogMessage("MediaLink.CleanUp()", "Cleared conference", LogType.Debug);
                }
                catch (Exception e)
                {
                    CommonHelper.Instance.Logger.LogException(e, "MediaLink.CleanUp()", "Could not clear conference");
                }
            }

            if (m_localMediaStream != null)
            {
                try
                {
                    CommonHelper.Instance.Logger.LogMessage("MediaLink.CleanUp()", "Stopping local media...", LogType.Debug);
                    m_localMediaStream.Stop();
                    CommonHelper.Instance.Logger.LogMessage("MediaLink.CleanUp()", "Stopped local media", LogType.Debug);
                }
                catch (Exception e)
                {
                    CommonHelper.Instance.Logger.LogException(e, "MediaLink.CleanUp()", "Could not stop local media");
                }
            }

            // These have links to localMedia underneath
            m_localMediaStream = null;
            m_audioStream = null;

            if (m_webSocket != null && !keepSocket)
            {
                try
                {
                    CommonHelper.Instance.Logger.LogMessage("MediaLink.CleanUp()", "Clearing web socket...", LogType.Debug);
                    // Handlers come off before Close, so events from this socket no longer reach
                    // CleanUp or raise statuses.
                    m_webSocket.Opened -= WebSocket_Opened;
                    m_webSocket.Error -= WebSocket_Error;
                    m_webSocket.Closed -= WebSocket_Closed;
                    m_webSocket.MessageReceived -= WebSocket_MessageReceived;
                    if (m_webSocket.State == WebSocketState.Open || m_webSocket.State == WebSocketState.Connecting)
                        m_webSocket.Close();

                    CommonHelper.Instance.Logger.LogMessage("MediaLink.CleanUp()", "Cleared web socket...", LogType.Debug);
                }
                catch (Exception e)
                {
                    CommonHelper.Instance.Logger.LogException(e, "MediaLink.CleanUp()", "Could not clear web socket");
                }
                m_webSocket = null;
                // m_connected is cleared only together with the socket, so StopAudio alone leaves
                // it as the link handlers last set it.
                m_connected = false;
            }

            CommonHelper.Instance.Logger.LogMessage("MediaLink.CleanUp()", "Done cleaning up", LogType.Info);
        }

		#endregion

		#region ICE call methods

		/// <summary>
		/// Needs both a call ID and local media. Without a call ID it records that it is waiting
		/// and returns, to be called again from HandleSocketResponse; without media it reports an
		/// error. The audio stream and conference are created once and reused, but Link runs every
		/// time, so each Start media message relinks the same call.
		/// </summary>
		private void StartConference()
		{
            if (this.m_callID == string.Empty)
            {
                CommonHelper.Instance.Logger.LogMessage("MediaLink.StartConference()", "Not starting conference yet - no Call ID...", LogType.Info);
                this.m_waitingForConference = true;
                return;
            }

            this.m_waitingForConference = false;

            CommonHelper.Instance.Logger.LogMessage("MediaLink.StartConference()", "Creating audio stream and conference from local media", LogType.Info);

			// Then initialize streams and conference, and link away
			if (m_localMediaStream == null)
			{
                CommonHelper.Instance.Logger.LogMessage("MediaLink.StartConference()", "Local media not started!", LogType.Error);
                this.RaiseErrorMessage("Error: Could not start conference - local media was null");
				return;
			}
            else
            {
                CommonHelper.Instance.Logger.LogMessage("MediaLink.StartConference()", "Local Media is not null, proceeding...", LogType.Info);
            }

			// Initialize audio stream
            if (m_audioStream == null)
			{
				CommonHelper.Instance.Logger.LogMessage("MediaLink.StartConference()", "Initializing audio stream from local media stream", LogType.Info);
				m_audioStream = new AudioStream(m_localMediaStream);
			}
            else
            {
                CommonHelper.Instance.Logger.LogMessage("MediaLink.StartConference()", "Audio stream was already created", LogType.Info);
            }

			// Initialize conference
            if (m_conference == null)
			{
				CommonHelper.Instance.Logger.LogMessage("MediaLink.StartConference()", "Initializing conference", LogType.Info);
                m_conference = new Conference(this.m_stunServerAndPort, m_audioStream);
                m_conference.DtlsCertificate = CertGen.Certificate;
				m_conference.OnLinkInit += this.LogLinkInit;
				m_conference.OnLinkUp += this.LogLinkUp;
				m_conference.OnLinkDown += this.LogLinkDown;
				m_conference.OnLinkOfferAnswer += this.SendOfferAnswer;

                // No candidate handler is attached and incoming candidate messages are ignored, so
                // the SDP exchanged through SendOfferAnswer and HandleSocketSDP is the only link
                // data relayed.
                m_conference.CandidateMode = CandidateMode.Disabled;
            }
            else
            {
                CommonHelper.Instance.Logger.LogMessage("MediaLink.StartConference()", "Conference was already created", LogType.Info);
            }

			// Generate the initial offer
			CommonHelper.Instance.Logger.LogMessage("MediaLink.StartConference()", "Going to call conference.Link() with peer ID " + this.m_callID, LogType.Info);
            this.m_conference.Link(this.m_callID);
		}

		private void SendOfferAnswer(LinkOfferAnswerArgs e)
		{
			// Sends the conference's SDP to the server as a TALVIRIASocketSdp message; the peer ID
			// is only logged.
			CommonHelper.Instance.Logger.LogMessage("MediaLink.SendOfferAnswer()", "SendOffer - " + e.PeerId, LogType.Info);

            string sdp = e.OfferAnswer.SdpMessage;

            // Line endings become CRLF only when the SDP contains no CRLF at all; for example,
            // "v=0\no=x" becomes "v=0\r\no=x". Text that already has one CRLF is left as it is.
            if (!sdp.Contains("\r\n"))
            {
                sdp = sdp.Replace("\n", "\r\n");
            }            

			JObject sdpMessage = new JObject();
			sdpMessage["__type"] = "HmpElements.Server.TALVIRIASocketSdp";
			sdpMessage["version"] = 1;
			sdpMessage["sdp"] = sdp;
			SendSocketMessage(sdpMessage.ToString(Formatting.None));
		}

        private void LogLinkInit(LinkInitArgs e)
        {
            CommonHelper.Instance.Logger.LogMessage("MediaLink.LogLinkInit()", "Link to peer initializing...", LogType.Info);
        }

        private void LogLinkUp(LinkUpArgs e)
		{
            // The only place that marks an audio session connected and raises the Connected
            // status.
            this.m_connected = true;
            CommonHelper.Instance.Logger.LogMessage("MediaLink.LogLinkUp()", "Link to peer is UP.", LogType.Info);
            this.RaiseConnectionStatusEvent(true, "Connected");
        }

        private void LogLinkDown(LinkDownArgs e)
		{
            // Raises no status event; only m_connected and the log change.
            this.m_connected = false;
            CommonHelper.Instance.Logger.LogMessage("MediaLink.LogLinkDown()", string.Format("Link to peer is DOWN. {0}", e.Exception == null ? string.Empty : e.Exception.Message), LogType.Info);
        }

		#endregion

        #region Raise events

        private void RaiseMessageEvent(string message)
        {
            if (this.OnMessage != null)
                this.OnMessage(message);
        }

        private void RaiseConnectionStatusEvent(bool connected, string status)
        {
            if (this.OnConnectionStatus != null)
                this.OnConnectionStatus(connected, status, false);
        }

        private void RaiseConnectionErrorEvent(bool connected, string status)
        {
            // Adds the ERROR prefix and sets isError, which is the only difference from
            // RaiseConnectionStatusEvent.
            if (this.OnConnectionStatus != null)
                this.OnConnectionStatus(connected, "ERROR: " + status, true);
        }

        #endregion
    }
}
