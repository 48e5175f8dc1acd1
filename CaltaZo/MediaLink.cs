/*
 * Runs one audio call session over a WebSocket signaling channel and an IceLink conference.
 * Connect opens the microphone and then the socket, while ConnectWithoutAudio opens only the
 * socket. Once the socket is open, a handshake is sent and the server's challenge is answered with
 * an RSA-encrypted password. The socket response supplies the call ID that StartConference links
 * to. Incoming SDP arrives through WebSocket_MessageReceived and is fed to the conference, and
 * locally produced SDP goes out through SendOfferAnswer. CleanUp is the shared teardown for
 * errors, hang-ups, socket closure and StopAudio, and progress reaches subscribers through
 * OnConnectionStatus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FM.IceLink.WebRTC;
using FM.IceLink;
using WebSocket4Net;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;

namespace CaltaZo
{
    public class MediaLink
    {
        #region Public Properties
        /// <summary>
        /// Set when UserMedia delivers the microphone stream. StartConference wraps it in
        /// m_audioStream, and CleanUp stops it and resets it to null.
        /// </summary>
        public LocalMediaStream m_localMediaStream
        {
            get;
            private set;
        }

        /// <summary>
        /// Created lazily from m_localMediaStream in StartConference and reused until CleanUp
        /// clears it. New local media therefore always gets a new audio stream.
        /// </summary>
        public AudioStream m_audioStream
        {
            get;
            private set;
        }

        /// <summary>
        /// Built in StartConference from the STUN address, the audio stream and the shared
        /// certificate. CleanUp unlinks it, detaches its four handlers and drops it.
        /// </summary>
        public Conference m_conference
        {
            get;
            private set;
        }

        /// <summary>
        /// Indicates if we have connected successfully or not.
        /// </summary>
        public bool Connected
        {
            get
            {
                // True after the peer link comes up, or as soon as the socket opens in no-audio
                // mode. False after Connect, after a link goes down, or after a CleanUp that drops
                // the socket.
                return m_connected;
            }
        }
        #endregion

        #region Private Properties
        private bool m_connected = false;

        /// <summary>
        /// Recreated by each OpenSocket. CleanUp(false) detaches its handlers and closes it, while
        /// CleanUp(true) leaves it running.
        /// </summary>
        private WebSocket m_webSocket = null;

        private string m_webSocketURI = string.Empty;

        /// <summary>
        /// Passed to the WebSocket constructor and also sent as the url field of the handshake
        /// message.
        /// </summary>
        private string m_webSocketHost = string.Empty;

        /// <summary>
        /// Default STUN address handed to each new Conference; the three-argument constructor
        /// replaces it.
        /// </summary>
        private string m_stunServerAndPort = "74.125.192.127:19302";

        /// <summary>
        /// Peer ID for Conference.Link and ReceiveOfferAnswer, set from every socket response.
        /// While it is empty, StartConference defers. CleanUp(false) resets it to empty.
        /// </summary>
        private string m_callID = string.Empty;

        private string m_userID = string.Empty;

        /// <summary>
        /// Held as given until EncryptPassword encrypts it for the authentication response.
        /// </summary>
        public string m_password = string.Empty;

        /// <summary>
        /// When true, media and SDP messages from the server are ignored, and the session counts as
        /// connected as soon as the socket opens.
        /// </summary>
        private bool m_noAudio = false;

        /// <summary>
        /// Set when StartConference runs before a call ID exists, so that the next socket response
        /// retries StartConference.
        /// </summary>
        private bool m_waitingForConference = false;
        #endregion

        #region Events
        /// <summary>
        /// Raised when an error occurs - we'll disconnect.
        /// </summary>
        public event Message OnError;

        /// <summary>
        /// Raised when a message was sent from the server.
        /// </summary>
        public event MessageWithArgs OnApplicationMessage;
        /// <summary>
        /// Receives the inner payload string and every top-level property of the server message,
        /// each converted to a string.
        /// </summary>
        public delegate void MessageWithArgs(string message, Dictionary<string,string> args);

        /// <summary>
        /// Raised when the connection status changes.
        /// </summary>
        public event ConnectionMessage OnConnectionStatus;
        /// <summary>
        /// isError is true only when raised from RaiseConnectionErrorEvent, whose status text is
        /// prefixed with "ERROR: ".
        /// </summary>
        public delegate void ConnectionMessage(bool connected, string status, bool isError);

        /// <summary>
        /// Raised when a general message needs to be displayed to the user.
        /// </summary>
        public event Message OnMessage;
        public delegate void Message(string message);

        public delegate void Complete();
        #endregion

        #region Public Methods

        /// <summary>
        /// Only stores the endpoint; nothing connects until Connect or ConnectWithoutAudio is
        /// called.
        /// </summary>
        public MediaLink(
			string webSocketURI,
			string webSocketHost)
        {
			ChangeSocketURI(webSocketURI, webSocketHost);
        }

		/// <summary>
		/// Chains to the two-argument constructor, then replaces the default STUN address.
		/// </summary>
		public MediaLink(
			string webSocketURI,
			string webSocketHost,
			string stunServerAndPort)
			:this(
				webSocketURI,
				webSocketHost)
		{
			m_stunServerAndPort = stunServerAndPort;
		}

		/// <summary>
		/// Takes effect on the next OpenSocket; a socket that is already open keeps its address.
		/// </summary>
		public void ChangeSocketURI (
			string webSocketURI,
			string webSocketHost)
		{
			m_webSocketURI = webSocketURI;
			m_webSocketHost = webSocketHost;
		}

        /// <summary>
        /// Initializes the parameters and calls UserMedia.GetMedia to open microphone and start connecting.
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="password"></param>
        public void Connect(
            string userID, 
            string password)
        {
            // Both flags are reset so that a reused instance does not keep the behavior of an
            // earlier no-audio session.
            m_connected = false;
            m_noAudio = false;

            RaiseConnectionStatusEvent(true, "Opening microphone...");

            m_userID = userID;
            m_password = password;

            CommonHelper.Instance.Logger.LogMessage("MediaLink.Connect()", "Opening local media for userID " + userID, LogType.Info);
            // Passing true makes the media success callback open the socket. The conference itself
            // waits for the server's call ID and a start-media message.
            OpenLocalMedia(true);
            
        }

        /// <summary>
        /// Opens just the media stream (does not open socket unless set to true for openSocketOnSuccess)
        /// </summary>
        /// <param name="openSocketOnSuccess"></param>
        private void OpenLocalMedia(bool openSocketOnSuccess)
        {
            // The outcome arrives later through OnFailure or OnSuccess, so Connect returns before
            // the microphone is open.
            UserMedia.GetMedia(new GetMediaArgs(
                true,
                false)
            {
                OnFailure = (e) =>
                {
                    //Log exception
                    CommonHelper.Instance.Logger.LogException(e.Exception, "MediaLink.Connect()", "Failed to open media");

                    //Get rid of anything that might've been allocated
                    CleanUp(false);

                    //Raise error event
                    RaiseConnectionErrorEvent(false, "Failed to use the microphone");
                },

                OnSuccess = (e) =>
                {
					// Must be stored before StartConference, which refuses to build a conference
					// without local media.
					m_localMediaStream = e.LocalStream;

                    RaiseConnectionStatusEvent(true, "Opened microphone; Connecting to server...");

                    CommonHelper.Instance.Logger.LogMessage("MediaLink.Connect()", "Local audio media opened", LogType.Info);

                    // True on the Connect path. False when a start-media message arrived on an
                    // existing socket, so the conference starts without opening a second socket.
                    if (openSocketOnSuccess)
                        OpenSocket();
                    else
                        StartConference();
                }
            });
        }

        /// <summary>
        /// Initializes all the fields necessary to connect without audio, then opens the websocket connection sequence.
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="password"></param>
        public void ConnectWithoutAudio(
            string userID, 
            string password)
        {
            m_connected = false;

            RaiseConnectionStatusEvent(true, "Opening microphone...");

            m_userID = userID;
            m_password = password;
            // Unlike Connect, no microphone is opened, and this flag makes the message handler
            // skip media and SDP messages.
            m_noAudio = true;


            CommonHelper.Instance.Logger.LogMessage("MediaLink.ConnectWithoutAudio()", "Opening socket for userID " + userID, LogType.Info);
            RaiseConnectionStatusEvent(true, "Connecting to server...");
            OpenSocket();
        }
                
        /// <summary>
        /// Disconnect from the session and clean up.
        /// </summary>
        public void Disconnect()
        {
            CommonHelper.Instance.Logger.LogMessage("MediaLink.Disconnect()", LogType.Info);
            // Exceptions from CleanUp are reported through OnError, and the Disconnected status is
            // raised either way.
            try
            {
				CleanUp(false);
            }
            catch (Exception ex)
            {
                RaiseErrorMessage("Could not disconnect from WebSocket - " + ex.Message);
            }

            RaiseConnectionStatusEvent(false, "Disconnected");
        }

        /// <summary>
        /// Mutes local audio feedback.
        /// </summary>
        public void Mute()
        {
            // Does nothing when local media is not open, for example in no-audio mode or after
            // CleanUp.
            if (m_localMediaStream != null)
                m_localMediaStream.MuteAudio();
        }

        /// <summary>
        /// Unmutes local audio feedback.
        /// </summary>
        public void UnMute()
        {
			if (m_localMediaStream != null)
                m_localMediaStream.UnmuteAudio();
        }

        /// <summary>
        /// Sends a message (takes a name/value list since the server requires a variable amount of parameters for this message type)
        /// </summary>
        /// <param name="values"></param>
        public void SendMessage(List<KeyValuePair<string, string>> values)
        {
            // The outer JSON carries the application payload as an escaped JSON string in its
            // message field. For the pairs version=2 and cmd=x, the result ends with "message":"{
            // \"version\": 2, \"cmd\": \"x\" } " }, and an empty list yields an inner string of {
            // }.
            StringBuilder sbAppMessage = new StringBuilder("{\"__type\":\"HmpElements.Server.TALVIRIAApplicationMessage\",\"version\":1," + 
                "\"message\":\"{");

            // Each pair leaves a trailing comma that is removed after the loop. A value a"b
            // becomes a\\\"b here; the outer JSON parse turns that into a\"b, and the inner parse
            // turns it back into a"b.
            foreach (KeyValuePair<string, string> pair in values)
            {
                if (pair.Key == "version") // VERSION is always a number
                    sbAppMessage.Append(string.Format(" \\\"{0}\\\": {1},", pair.Key, pair.Value));
                else //the value's backslashes and quotes are escaped for the inner JSON, then for this string
                    sbAppMessage.Append(string.Format(" \\\"{0}\\\": \\\"{1}\\\",", pair.Key, pair.Value.Replace("\\", "\\\\\\\\").Replace("\"", "\\\\\\\"")));                    
            }
            
            //Remove last comma
            if (values.Count > 0)
                sbAppMessage = sbAppMessage.Remove(sbAppMessage.Length-1, 1);

            // Closes the inner object and then the outer string and object. The count check above
            // stops the opening brace from being removed when the list is empty.
            sbAppMessage.Append(" } \" } ");

            // Dropped silently if no socket exists, because SendSocketMessage checks for null.
            SendSocketMessage(sbAppMessage.ToString());
        }

        public void StopAudio()
        {
            CommonHelper.Instance.Logger.LogMessage("MediaLink.StopAudio()", LogType.Debug);

			try
			{
				// CleanUp(true) tears down the conference and the local media but keeps the socket
				// and the call ID. A later start-media message can then reopen the microphone and
				// relink to the same call.
				if (m_conference != null)
				{
					CleanUp(true);

					CommonHelper.Instance.Logger.LogMessage("MediaLink.StopAudio()", "Called UnlinkAll()", LogType.Debug);
				}
				else
					CommonHelper.Instance.Logger.LogMessage("MediaLink.StopAudio()", "No conference to stop!", LogType.Error);
                

			}
			catch (Exception ex)
			{
				CommonHelper.Instance.Logger.LogException(ex, "MediaLink.StopAudio()", "Could not stop the audio stream");
			}
			

            
        }
        #endregion

        #region WebSockets
        /// <summary>
        /// Logs and initializes the WebSocket
        /// </summary>
        private void OpenSocket()
        {
            

            try
            {
                // Handlers are attached before Open so that every event of this connection reaches
                // them.
                m_webSocket = new WebSocket(m_webSocketURI, "", null, null, null, m_webSocketHost);
                
                m_webSocket.Opened += new EventHandler(WebSocket_Opened);
                m_webSocket.Error += new EventHandler<SuperSocket.ClientEngine.ErrorEventArgs>(WebSocket_Error);
                m_webSocket.Closed += new EventHandler(WebSocket_Closed);
                m_webSocket.MessageReceived += WebSocket_MessageReceived;

                RaiseConnectionStatusEvent(true, "Connecting...");

                // Open returns before the connection is made, and the result is reported through
                // the Opened or Error handler. The catch only covers exceptions thrown
                // synchronously by the constructor or by Open.
                m_webSocket.Open();
            }
            catch (Exception ex)
            {
                CleanUp(false);
                CommonHelper.Instance.Logger.LogException(ex, "MediaLink.OpenSocket()", "Could not connect to the server");
                RaiseConnectionErrorEvent(false, "Could not connect to the server");
            }
        }

        private void WebSocket_Opened(object sender, EventArgs e)
        {
            CommonHelper.Instance.Logger.LogMessage("MediaLink.WebSocket_Opened", LogType.Info);

            RaiseConnectionStatusEvent(true, "Connected to server");

            // First message sent on a newly opened socket; it carries the host string in its url
            // field.
            SendSocketMessage("{" +
                "\"__type\":\"HmpElements.Server.TALVIRIASocketHandshake\"," +
                "\"version\":1," +
                "\"url\":\"" + m_webSocketHost + "\"" +
                "}");

            //Check for no-audio - then we are already connected
            if (m_noAudio)
            {
                // In no-audio mode no peer link will be made, so an open socket counts as
                // connected.
                m_connected = true;
            }

        }

        void WebSocket_MessageReceived(object sender, MessageReceivedEventArgs e)
        {
            CommonHelper.Instance.Logger.LogMessage("MediaLink.WebSocket_MessageReceived()", e.Message, LogType.Info);

            // JObject.Parse requires a JSON object; any other text throws out of this handler.
            var message = JObject.Parse(e.Message);

            // Scans for the __type property and dispatches on it once. The break after the switch
            // ignores any properties that follow, and a message without __type does nothing.
            foreach (var item in message.Children())
            {
                var itemProperty = (JProperty)item;
                var itemName = itemProperty.Name;
                var itemValue = itemProperty.Value.Value<string>();

                if (itemName == "__type")
                {
                    switch (itemValue)
                    {
                        case "HmpElements.Server.TALVIRIASocketAuthenticationChallenge": //authentication request
                            HandleAuthenticationChallenge(message);
                            break;
                        case "HmpElements.Server.TALVIRIAApplicationMessage": //Received Command.
                            HandleApplicationMessage(message);
                            break;
                        case "HmpElements.Server.TALVIRIASocketResponse": //connection response
                            HandleSocketResponse(message);
                            break;
                        case "HmpElements.Server.TALVIRIASocketModifyMedia": //an update to start or stop audio media stream.
                            // Media and SDP messages are skipped in no-audio mode because there is
                            // no microphone or conference to act on.
                            if (!m_noAudio)
                                HandleModifyMedia(message);
                            
                            break;
                        case "HmpElements.Server.TALVIRIASocketSdp": //SDP message received.
                            if (!m_noAudio)
                                HandleSocketSDP(message);
                            break;
                        case "HmpElements.Server.TALVIRIASocketCandidate": //ICE candidate received (obsolete): ignore.
                            break;
                        case "HmpElements.Server.TALVIRIASocketBye": //Hang-up.
                            // The status is raised before CleanUp(false), which also closes the
                            // socket and clears the call ID.
                            RaiseConnectionStatusEvent(false, "Disconnected");
                            CleanUp(false);
                            break;
                        case "": //a message was sent from an HMP other than the web server
                            break;
                        default:
                            break;
                    }
                    break;
                }
            }
        }

        void WebSocket_Error(object sender, SuperSocket.ClientEngine.ErrorEventArgs e)
        {
            // CleanUp runs between the OnError report and the error status, so the socket and
            // media are already released when the status event fires.
            CommonHelper.Instance.Logger.LogMessage("MediaLink.WebSocketError()", e.Exception.Message, LogType.Error);

            RaiseErrorMessage("Error: Socket error - " + e.Exception.Message);
            CleanUp(false);
            RaiseConnectionErrorEvent(false, "Error talking to server");
        }

        void WebSocket_Closed(object sender, EventArgs e)
        {
            CommonHelper.Instance.Logger.LogMessage("MediaLink.WebSocket_Closed()", LogType.Info);

            // Handlers are already detached when CleanUp closes the socket itself, so only a close
            // started elsewhere reaches this method.
            CleanUp(false);
            RaiseConnectionStatusEvent(false, "Disconnected");
        }

        /// <summary>
        /// The challenge carries an RSA public key as a base64 modulus and exponent. The response
        /// sends the user ID together with the password encrypted under that key.
        /// </summary>
        private void HandleAuthenticationChallenge(JObject message)
        {
            //Get public key and exponent
            var modulus = GetMessageValue(message, "modulus");
            var publicExponent = GetMessageValue(message, "publicExponent");

            var responseMessageString =
                    "{ " +
                        "\"__type\": \"HmpElements.Server.TALVIRIASocketAuthenticationResponse\", " +
                        "\"version\": 1, " +
                        "\"username\": \"" + m_userID + "\", " +
                        "\"password\": \"" + EncryptPassword(modulus, publicExponent) + "\" " +
                    "}";

            RaiseConnectionStatusEvent(true, "Authenticating...");
            SendSocketMessage(responseMessageString);
        }

        private void HandleSocketResponse(JObject message)
        {
            // GetMessageIntValue returns -1 when statusCode is missing or not numeric, and the
            // branch below treats that as a socket error.
            var statusCode = GetMessageIntValue(message, "statusCode");
            var reasonPhrase = GetMessageValue(message, "reasonPhrase");

            // Stored before the status is checked; on a failure, CleanUp(false) clears it again.
            m_callID = GetMessageValue(message, "callId");

            CommonHelper.Instance.Logger.LogMessage("MediaLink.HandleSocketResponse()", 
                "Got call ID - " + m_callID + "; TALVIRIASocketOnMessage() - Code: " + statusCode + " Description: " + reasonPhrase, LogType.Info);

            // A status of 0 raises Authenticated. 486 and 488 get their own errors, and any other
            // value above 299, or any negative value, ends the session. Values from 1 to 299 raise
            // nothing but still reach the conference check below, so 200 with a waiting conference
            // starts it.
            if (statusCode == 0)
            {
                //Connected.
                RaiseConnectionStatusEvent(true, "Authenticated");
            }
            else
            {
                if (statusCode < 0)
                {
                    RaiseConnectionErrorEvent(false, "Could not connect to server (socket error 0)");
                    CleanUp(false);
                    return;
                }
                else if (statusCode > 299) //The request was terminated by some outside entity.
                {
                    if (statusCode == 488)
                        RaiseConnectionErrorEvent(false, "Could not connect to server (this application is not allowed)");
                    else if (statusCode == 486)
                        RaiseConnectionErrorEvent(false, "Could not connect to server (all circuits busy)");
                    else
                        RaiseConnectionErrorEvent(false, "Could not connect to server (socket error)");

                    CleanUp(false);
                    return;
                }
            }

            // Resumes a StartConference that returned early for lack of a call ID. If no
            // conference was requested yet, a later start-media message triggers it instead.
            if (m_waitingForConference && !m_noAudio)
            {
                CommonHelper.Instance.Logger.LogMessage("MediaLink.HandleSocketResponse()", "We received a Call ID, will start the conference now", LogType.Info);
                StartConference();
            }
        }

        private void HandleModifyMedia(JObject message)
        {
            var mediaOption = GetMessageValue(message, "mediaOption");
            var mediaType = GetMessageValue(message, "mediaType");

            // Start reuses the open microphone if there is one. Otherwise OpenLocalMedia(false)
            // opens it, and its success callback calls StartConference without opening another
            // socket.
            if (mediaOption == "Start")
            {
                CommonHelper.Instance.Logger.LogMessage("MediaLink.HandleModifyMedia()", "Received start audio stream message", LogType.Debug);

                //Make sure we can open a microphone
				if(m_localMediaStream==null)
					OpenLocalMedia(false);
				else
					StartConference();
            }
            else if (mediaOption == "Stop")
            {
                CommonHelper.Instance.Logger.LogMessage("MediaLink.HandleModifyMedia()", "Received stop audio stream message", LogType.Debug);

				// Stop only unlinks. Unlike StopAudio, it keeps the conference, the audio stream
				// and the microphone, so a later Start relinks them without rebuilding anything.
				if(m_conference!=null&&m_conference.GetLinks()!=null)
					m_conference.UnlinkAll();
            }
        }

        private void HandleApplicationMessage(JObject message)
        {
            // The message property holds the inner payload as a string, in the same form
            // SendMessage builds.
            var appMsg = GetMessageValue(message, "message");

            //Check to make sure the message is not empty
            if (appMsg != null && appMsg.Trim() != string.Empty && OnApplicationMessage != null)
            {
                Dictionary<string, string> properties = new Dictionary<string, string>();

                // Every top-level property, including __type and message itself, is copied into
                // the dictionary as a string.
                foreach (var item in message.Children())
                {
                    var itemProperty = (JProperty)item;
                    properties.Add(itemProperty.Name, itemProperty.Value.Value<string>());
                }

                OnApplicationMessage(appMsg, properties);
            }
        }

        private void HandleSocketSDP(JObject message)
        {
            var sdpMessage = GetMessageValue(message, "sdp");
            // Line endings are converted to LF before the SDP reaches the conference;
            // SendOfferAnswer converts outgoing SDP the other way.
            sdpMessage = sdpMessage.Replace("\r\n", "\n");

            OfferAnswer offerAnswer = new OfferAnswer();
            // Incoming SDP is treated as the answer to the SDP this side sent through
            // SendOfferAnswer.
            offerAnswer.IsOffer = false;
            offerAnswer.SdpMessage = sdpMessage;
            offerAnswer.TieBreaker = Guid.NewGuid().ToString();

            CommonHelper.Instance.Logger.LogMessage("MediaLink.HandleSocketSDP()", "Calling ReceiveOfferAnswer with SDP for peer ID " + m_callID, LogType.Info);
            try
            {
                //Trust the sdp
                m_conference.ReceiveOfferAnswer(offerAnswer, m_callID);
            }
            catch (Exception ex)
            {
                CommonHelper.Instance.Logger.LogException(ex, "MediaLink.HandleSocketSDP()", "Exception calling ReceiveOfferAnswer for peer ID: " + m_callID);
            }
        }

        /// <summary>
        /// Returns null for a null message, and an empty string for an empty message or a missing
        /// name, so callers cannot tell an empty value from a missing one. Non-string values are
        /// converted to text, so 486 becomes "486".
        /// </summary>
        public string GetMessageValue(JObject message, string name)
        {
            if (message == null) return null;
            if (!message.HasValues) return string.Empty;

            foreach (var item in message.Children())
            {
                var itemProperty = (JProperty)item;

                if (itemProperty.Name == name)
                    return (itemProperty.Value.Value<string>());
            }

            return string.Empty;
        }

        /// <summary>
        /// Performs the same lookup for any token. The token must be a JSON object, because each
        /// child is cast to JProperty. C# picks the JObject overload when the argument's static
        /// type is JObject.
        /// </summary>
        public string GetMessageValue(JToken message, string name)
        {
            if (message == null) return null;
            if (!message.HasValues) return string.Empty;

            foreach (var item in message.Children())
            {
                var itemProperty = (JProperty)item;

                if (itemProperty.Name == name)
                    return (itemProperty.Value.Value<string>());
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the property only when its value is an array; a missing name or a non-array
        /// value yields null.
        /// </summary>
        public JArray GetMessageListValue(JObject message, string name)
        {
            if (message != null && message.HasValues)
            {
                foreach (var item in message.Children())
                {
                    var itemProperty = (JProperty)item;

                    if (itemProperty.Name == name && itemProperty.Value is JArray)
                        return (itemProperty.Value as JArray);
                }
            }

            return null;
        }

        /// <summary>
        /// Missing, empty and non-numeric values all give -1, so "486" gives 486 and "abc" gives
        /// -1. A real value of -1 cannot be told apart from these.
        /// </summary>
        public int GetMessageIntValue(JObject message, string name)
        {
            var value = GetMessageValue(message, name);
            int i = -1;
            if (!int.TryParse(value, out i)) i = -1;
            return i;
        }

        /// <summary>
        /// Same parsing as the JObject overload, using the JToken lookup.
        /// </summary>
        public int GetMessageIntValue(JToken message, string name)
        {
            var value = GetMessageValue(message, name);
            int i = -1;
            if (!int.TryParse(value, out i)) i = -1;
            return i;
        }

        /// <summary>
        /// bool.TryParse accepts true or false in any letter case; anything else, including a
        /// missing value, gives false.
        /// </summary>
        public bool GetMessageBoolValue(JToken message, string name)
        {
            var value = GetMessageValue(message, name);
            bool b = false;
            bool.TryParse(value, out b);
            return b;
        }

        /// <summary>
        /// Text without a time zone is read as UTC, and the result is returned in local time. A
        /// missing or unparseable value yields DateTime.MinValue.
        /// </summary>
        public DateTime GetMessageDateTimeValue(JObject message, string name)
        {
            var value = GetMessageValue(message, name);
            DateTime dt = new DateTime();

            DateTime.TryParse(value, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal, out dt);
            return dt;
        }

        /// <summary>
        /// Raises ErrorMessage event.
        /// </summary>
        /// <param name="message"></param>
        private void RaiseErrorMessage(string message)
        {
            if (OnError != null)
                OnError(message);
        }

        /// <summary>
        /// The key arrives as a base64 modulus and exponent taken from the authentication
        /// challenge.
        /// </summary>
        public string EncryptPassword(string modulus, string publicExponent)
        {

            using (var rsa = new RSACryptoServiceProvider())
            {
                var rsaKeyInfo = new RSAParameters();
                rsaKeyInfo.Modulus = Convert.FromBase64String(modulus);
                rsaKeyInfo.Exponent = Convert.FromBase64String(publicExponent);

                rsa.ImportParameters(rsaKeyInfo);

                byte[] plainTextData = Encoding.UTF8.GetBytes(m_password);
                // Passing false selects PKCS#1 v1.5 padding, which limits the UTF-8 password to
                // the key length minus 11 bytes. For a 2048-bit key that is 245 bytes, and longer
                // input throws.
                byte[] encryptedData = rsa.Encrypt(plainTextData, false);
                string base64EncryptedString = Convert.ToBase64String(encryptedData);
                if (base64EncryptedString.Length % 2 == 1) base64EncryptedString = "0" + base64EncryptedString;

                return base64EncryptedString;
            }
        }

        /// <summary>
        /// Logs and sends through the WebSocket.
        /// </summary>
        /// <param name="message"></param>
        private void SendSocketMessage(string message)
        {
            CommonHelper.Instance.Logger.LogMessage("MediaLink.SendSocketMessage()", "Sending message - " + message, LogType.Info);

            // Messages sent before OpenSocket or after CleanUp(false) are dropped without any
            // error.
            if (m_webSocket != null)
                m_webSocket.Send(message);
        }
        #endregion
        
        #region Conferencing Logic

        /// <summary>
        /// Cleans everything up including the local media and any WebSocket if keepSocket is false.
        /// </summary>
        /// <param name="keepSocket"></param>
        private void CleanUp(bool keepSocket)
        {
            CommonHelper.Instance.Logger.LogMessage("MediaLink.CleanUp()", LogType.Info);

            // The call ID survives only when the socket is kept, so a restart after StopAudio can
            // relink to the same call.
            if (!keepSocket)
                m_callID = string.Empty;

            //Deallocate the existing conference
            if (m_conference != null)
            {
                try
                {
                    CommonHelper.Instance.Logger.LogMessage("MediaLink.CleanUp()", "Clearing conference...", LogType.Debug);

					if (m_conference != null)
					{
						m_conference.UnlinkAll();
                        // Handlers are removed so that the discarded conference cannot raise SDP
                        // or link callbacks into this instance.
                        m_conference.OnLinkOfferAnswer -= SendOfferAnswer;
                        m_conference.OnLinkInit -= LogLinkInit;
                        m_conference.OnLinkUp -= LogLinkUp;
                        m_conference.OnLinkDown -= LogLinkDown;
                        m_conference = null;
                            
                            
					}

                    CommonHelper.Instance.Logger.LogMessage("MediaLink.CleanUp()", "Cleared conference", LogType.Debug);
                }
                catch (Exception ex)
                {
                    CommonHelper.Instance.Logger.LogException(ex, "MediaLink.CleanUp()", "Could not clear conference");
                }
            }

            if (m_localMediaStream != null)
            {
                try
                {
                    CommonHelper.Instance.Logger.LogMessage("MediaLink.CleanUp()", "Stopping local media...", LogType.Debug);

					// A failure here is logged, and the stream reference is still cleared below.
					m_localMediaStream.Stop();

                    CommonHelper.Instance.Logger.LogMessage("MediaLink.CleanUp()", "Stopped local media", LogType.Debug);
                }
                catch (Exception ex)
                {
                    CommonHelper.Instance.Logger.LogException(ex, "MediaLink.CleanUp()", "Could not stop local media");
                }
            }

            // Both references are cleared even if Stop threw, so the next StartConference builds a
            // fresh audio stream from new local media.
            m_localMediaStream = null;
            m_audioStream = null;

            if (m_webSocket != null && !keepSocket)
            {
                try
                {
                    CommonHelper.Instance.Logger.LogMessage("MediaLink.CleanUp()", "Clearing web socket...", LogType.Debug);

                    // Handlers are removed before Close so that the closing socket cannot call
                    // WebSocket_Closed and re-enter CleanUp.
                    m_webSocket.Opened -= WebSocket_Opened;
                    m_webSocket.Error -= WebSocket_Error;
                    m_webSocket.Closed -= WebSocket_Closed;
                    m_webSocket.MessageReceived -= WebSocket_MessageReceived;

                    // Close is issued only for a socket that is open or still connecting.
                    if (m_webSocket.State == WebSocketState.Open || m_webSocket.State == WebSocketState.Connecting)
                        m_webSocket.Close();


                    CommonHelper.Instance.Logger.LogMessage("MediaLink.CleanUp()", "Cleared web socket...", LogType.Debug);
                }
                catch (Exception ex)
                {
                    CommonHelper.Instance.Logger.LogException(ex, "MediaLink.CleanUp()", "Could not clear web socket");
                }

                // Cleared even if closing failed. Connected turns false only here, so
                // CleanUp(true) leaves it unchanged.
                m_webSocket = null;
                m_connected = false;
            }

            CommonHelper.Instance.Logger.LogMessage("MediaLink.CleanUp()", "Done cleaning up", LogType.Info);
        }



        /// <summary>
        /// Starts the conference and links to the remote server.
        /// </summary>
        private void StartConference()
        {
            // Without a call ID the start is deferred; the flag makes HandleSocketResponse call
            // back here once the ID arrives.
            if (m_callID == string.Empty)
            {
                CommonHelper.Instance.Logger.LogMessage("MediaLink.StartConference()", "Not starting conference yet - no Call ID...", LogType.Info);
                m_waitingForConference = true;
                return;
            }

            m_waitingForConference = false;


            CommonHelper.Instance.Logger.LogMessage("MediaLink.StartConference()", "Creating audio stream and conference from local media", LogType.Info);

            // The audio stream cannot be built without local media. The error goes to OnError, and
            // nothing retries it.
            if (m_localMediaStream == null)
            {
                CommonHelper.Instance.Logger.LogMessage("MediaLink.StartConference()", "Local media not started!", LogType.Error);
                RaiseErrorMessage("Error: Could not start conference - local media was null");

                //Couldn't open microphone or no microphone on phone (in sim)
                return;
            }

            CommonHelper.Instance.Logger.LogMessage("MediaLink.StartConference()", "Local Media is not null, proceeding...", LogType.Info);

            // After a Stop media message both the audio stream and the conference still exist, so
            // a later Start relinks them instead of rebuilding them.
            if (m_audioStream == null)
            {
                CommonHelper.Instance.Logger.LogMessage("MediaLink.StartConference()", "Initializing audio stream from local media stream", LogType.Info);
                m_audioStream = new AudioStream(m_localMediaStream);
            }
            else
                CommonHelper.Instance.Logger.LogMessage("MediaLink.StartConference()", "Audio stream was already created", LogType.Info);


            if (m_conference == null)
            {
                
                
                CommonHelper.Instance.Logger.LogMessage("MediaLink.StartConference()", "Initializing conference", LogType.Info);
                m_conference = new Conference(m_stunServerAndPort, m_audioStream);

                
				// Every conference uses the single certificate that CertGen creates on first
				// access and keeps until its Clean method runs.
				m_conference.DtlsCertificate = CertGen.Certificate;

                m_conference.OnLinkInit += LogLinkInit;
                m_conference.OnLinkUp += LogLinkUp;
                m_conference.OnLinkDown += LogLinkDown;
                
                //Offer/Answer message went through - need to exchange SDP
                m_conference.OnLinkOfferAnswer += SendOfferAnswer;

                // In Silent mode the ICE candidates travel inside the SDP, which matches candidate
                // messages from the server being ignored.
                m_conference.CandidateMode = CandidateMode.Silent;
            }
            else
                CommonHelper.Instance.Logger.LogMessage("MediaLink.StartConference()", "Conference was already created", LogType.Info);


            CommonHelper.Instance.Logger.LogMessage("MediaLink.StartConference()", "Going to call conference.Link() with peer ID " + m_callID, LogType.Info);
            // The local SDP for this link is delivered through OnLinkOfferAnswer, and the reply
            // from the server is handled by HandleSocketSDP.
            m_conference.Link(m_callID);
        }

        /// <summary>
        /// Raised by the conference when an SDP offer/answer is ready to be sent.
        /// We are using Silent mode, which sends our ICE candidates in this SDP.
        /// </summary>
        /// <param name="e"></param>
        private void SendOfferAnswer(LinkOfferAnswerArgs e)
        {
            CommonHelper.Instance.Logger.LogMessage("MediaLink.SendOfferAnswer()", "SendOffer - " + e.PeerId, LogType.Info);

            var sdp = e.OfferAnswer.SdpMessage;
			// SDP that already contains any CRLF is sent unchanged; otherwise every LF becomes
			// CRLF, so "v=0\no=" becomes "v=0\r\no=".
			if (!sdp.Contains("\r\n"))
			{
				sdp = sdp.Replace("\n", "\r\n");
			}

            SendSocketMessage("{ \"__type\": \"HmpElements.Server.TALVIRIASocketSdp\", \"version\": 1, \"sdp\": \"" + sdp + "\" }");
				
        }

        private void LogLinkInit(LinkInitArgs e)
        {
            CommonHelper.Instance.Logger.LogMessage("MediaLink.LogLinkInit()", "Link to peer initializing...", LogType.Info);
        }

        private void LogLinkUp(LinkUpArgs e)
        {
            // In audio mode, only a live peer link marks the session as connected. LogLinkDown
            // clears the flag without raising a status event.
            m_connected = true;

            CommonHelper.Instance.Logger.LogMessage("MediaLink.LogLinkUp()", "Link to peer is UP.", LogType.Info);
            RaiseConnectionStatusEvent(true, "Connected");
        }

        private void LogLinkDown(LinkDownArgs e)
        {
            m_connected = false;

            CommonHelper.Instance.Logger.LogMessage("MediaLink.LogLinkDown()", string.Format("Link to peer is DOWN. {0}", e.Exception == null ? string.Empty : e.Exception.Message), LogType.Info);            
        }

        #endregion

        #region Event Raising Methods

        /// <summary>
        /// Raises the Message event.
        /// </summary>
        /// <param name="message"></param>
        private void RaiseMessageEvent(string message)
        {
            if (OnMessage != null)
                OnMessage(message);
        }

        /// <summary>
        /// Raises the ConnectionStatus event.
        /// </summary>
        /// <param name="connected"></param>
        /// <param name="status"></param>
        private void RaiseConnectionStatusEvent(bool connected, string status)
        {
            // Here isError is always false. The connected argument reports the intended state, so
            // the status "Connecting..." is raised with true.
            if (OnConnectionStatus != null)
                OnConnectionStatus(connected, status, false); //if it's true, it's an error
        }

        /// <summary>
        /// Raises the ConnectionStatus event.
        /// </summary>
        /// <param name="connected"></param>
        /// <param name="status"></param>
        private void RaiseConnectionErrorEvent(bool connected, string status)
        {
            // A status of "Error talking to server" reaches subscribers as "ERROR: Error talking
            // to server" with isError set to true.
            if (OnConnectionStatus != null)
                OnConnectionStatus(connected, "ERROR: " + status, true); //if it's true, it's an error
        }

        #endregion
    }
}
