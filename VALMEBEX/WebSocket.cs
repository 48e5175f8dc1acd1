using System;
using System.Collections.Specialized;
using System.Net;

namespace VALMEBEX
{
	#region App Publics

	/// <summary>
	/// Hands the raw WebResponse from the handshake, plus its request args and sender, to
	/// OnResponseReceived.
	/// </summary>
	public class HttpResponseReceivedArgs
	{
		#region App Publics

		public HttpResponseReceivedArgs() {
		}

		public HttpRequestArgs RequestArgs {
			get; set;
		}

		public object Sender {
			get; set;
		}

		public WebResponse Response {
			get; set;
		}
		#endregion
	}

	/// <summary>
	/// WebSocket close args.
	/// </summary>
	public class WebSocketCloseArgs : Dynamic
	{
		#region App Publics

		/// <summary>
		/// Defaults give a normal close with an empty reason, so Close can be called without
		/// setting anything.
		/// </summary>
		public WebSocketCloseArgs() {
			StatusCode = WebSocketStatusCode.Normal;
			Reason = string.Empty;
		}
		#endregion

		#region Callbacks

		public SingleAction<WebSocketCloseCompleteArgs> OnComplete {
			get; set;
		}
		#endregion

		# region Internal Args

		public WebSocketStatusCode StatusCode {
			get; set;
		}

		public string Reason {
			get; set;
		}
		#endregion
	}

	public class WebSocketCloseCompleteArgs : Dynamic
	{
		#region App Publics

		public WebSocketCloseCompleteArgs() {
		}

		/// <summary>
		/// Refers back to the close request that led to this result.
		/// </summary>
		public WebSocketCloseArgs CloseArgs {
			get; set;
		}

		public WebSocketStatusCode StatusCode {
			get; set;
		}

		public string Reason {
			get; set;
		}
		#endregion
	}

	/// <summary>
	/// WebSocketOpenArgs: Args for opening a web socket.
	/// All callbacks are optional.  If OnSuccess is not specified, nothing is called,
	/// even if OnReceive is specified.
	/// If OnFailure is not specified, exceptions are thrown asynchronously;
	/// In either callback, the socket is validated before being used.
	/// Headers collection is optional.
	/// If HandshakeTimeout is specified and the URL resource
	/// with headers fails to return within the timeout or the target web socket is unavailable,
	/// onFailure will be called. A zero HandshakeTimeout means don't time out.
	/// If StreamTimeout is positive, the server is required to respond
	/// from time to time at a rate that avoids that timeout expiring.
	/// Care must be taken in the app-level code to respond on a frequent enough basis,
	/// or prevent the server from timing out by setting StreamTimeout to a zero, which disables stream timeouts.
	/// Sender is an optional parameter that is returned as a property in both success and failure
	/// return arguments.
	/// </summary>
	public class WebSocketOpenArgs : Dynamic
	{
		#region App Publics

		/// <summary>
		/// Handshake timeout defaults to 15000 and stream timeout to 40000; setting either to zero
		/// turns that timeout off.
		/// </summary>
		public WebSocketOpenArgs() {
			HandshakeTimeout = 15000;
			StreamTimeout = 40000;
		}
		#endregion

		#region Callbacks

		public SingleAction<WebSocketOpenSuccessArgs> OnSuccess {
			get; set;
		}

		public SingleAction<WebSocketOpenFailureArgs> OnFailure {
			get; set;
		}

		public SingleAction<WebSocketStreamFailureArgs> OnStreamFailure {
			get; set;
		}

		public SingleAction<HttpRequestCreatedArgs> OnRequestCreated {
			get; set;
		}

		public SingleAction<HttpResponseReceivedArgs> OnResponseReceived {
			get; set;
		}

		/// <summary>
		/// Fires once per incoming message, text or binary.
		/// </summary>
		public SingleAction<WebSocketReceiveArgs> OnReceive {
			get; set;
		}
		#endregion

		#region Internal Args

		/// <summary>
		/// Optional; a null Headers collection means no extra headers are added.
		/// </summary>
		public NameValueCollection Headers {
			get; set;
		}

		public int HandshakeTimeout {
			get; set;
		}

		public int StreamTimeout {
			get; set;
		}

		/// <summary>
		/// Optional value echoed in both the success and failure args.
		/// </summary>
		public object Sender {
			get; set;
		}
		#endregion
	}

	/// <summary>
	/// WebSocketOpenFailureArgs: Web socket open failure callback arguments.
	/// </summary>
	public class WebSocketOpenFailureArgs : Dynamic
	{
		#region App Publics

		public WebSocketOpenFailureArgs() {
		}
		#endregion

		#region Internal Args

		public WebSocketOpenArgs OpenArgs {
			get; set;
		}

		public Exception Exception {
			get; set;
		}

		/// <summary>
		/// Status code reported with the open failure, alongside Exception.
		/// </summary>
		public WebSocketStatusCode StatusCode {
			get; set;
		}
		#endregion
	}

	/// <summary>
	/// WebSocketOpenSuccessArgs: Web socket open success callback arguments.
	/// </summary>
	public class WebSocketOpenSuccessArgs : Dynamic
	{
		#region App Publics

		public WebSocketOpenSuccessArgs()
		{
		}
		#endregion

		#region Internal Args

		public WebSocketOpenArgs OpenArgs {
			get; set;
		}
		#endregion
	}

	/// <summary>
	/// WebSocketReceiveArgs: Web socket receive callback arguments.
	/// </summary>
	public class WebSocketReceiveArgs : Dynamic
	{
		#region App Publics

		public WebSocketReceiveArgs() {
		}
		#endregion

		#region Internal Args

		public WebSocketOpenArgs OpenArgs {
			get; set;
		}

		public string TextMessage {
			get; set;
		}

		public byte[] BinaryMessage {
			get; set;
		}

		/// <summary>
		/// Text and binary are told apart only by TextMessage being non-null, so a text message
		/// must leave TextMessage set even when it is empty.
		/// </summary>
		public bool IsText {
			get {
				return TextMessage != null;
			}
		}
		#endregion
	}

	/// <summary>
	/// WebSocketSendArgs: Web socket send parameters.
	/// </summary>
	public class WebSocketSendArgs: Dynamic
	{
		#region App Publics

		/// <summary>
		/// Send timeout defaults to 15000.
		/// </summary>
		public WebSocketSendArgs() {
			Timeout = 15000;
		}
		#endregion

		#region Internal Args

		public string TextMessage {
			get; set;
		}

		public byte[] BinaryMessage {
			get; set;
		}

		public int Timeout {
			get; set;
		}

		/// <summary>
		/// Checks TextMessage first; when it is non-null the message counts as text even if
		/// BinaryMessage is also set.
		/// </summary>
		internal bool IsText {
			get {
				return TextMessage != null;
			}
		}
		#endregion
	}

	/// <summary>
	/// WebSocketStreamFailureArgs: Web socket stream failure callback arguments.
	/// </summary>
	public class WebSocketStreamFailureArgs : Dynamic
	{
		#region App Publics

		public WebSocketStreamFailureArgs() {
		}
		#endregion

		#region Internal Args

		/// <summary>
		/// Refers back to the open args of the socket whose stream failed.
		/// </summary>
		public WebSocketOpenArgs OpenArgs {
			get; set;
		}

		public Exception Exception {
			get; set;
		}

		public WebSocketStatusCode StatusCode {
			get; set;
		}
		#endregion
	}
	#endregion
}
