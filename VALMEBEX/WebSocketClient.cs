using System;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace VALMEBEX
{
	#region App Publics

	/// <summary>
	/// WebSocket: the BaseWebSocket client (its args live in WebSocket.cs), with the protocol handed
	/// on to System.Net.WebSockets.ClientWebSocket. Open returns at once; OnSuccess or OnFailure
	/// follows on a pool thread, and after OnSuccess each whole message, text or binary, comes to
	/// OnReceive in order. Sends are queued and go out one at a time in the order given.
	/// </summary>
	public class WebSocket : BaseWebSocket
	{
		#region Internal Args

		private string _RequestUrl;
		private ClientWebSocket _Socket;
		private Task _SendQueue = Task.CompletedTask;
		private object _SendLock = new object();
		private int _BufferedAmount;
		private volatile bool _Closing;
		private volatile WebSocketOpenArgs _OpenArgs;
		#endregion

		#region App Publics

		public WebSocket (string requestUrl)
		{
			_RequestUrl = requestUrl;
		}

		public override int BufferedAmount {
			get { return Volatile.Read (ref _BufferedAmount); }
		}

		public override bool IsOpen {
			get {
				ClientWebSocket socket = _Socket;
				return socket != null && socket.State == WebSocketState.Open;
			}
		}

		public override bool Secure {
			get { return _RequestUrl.StartsWith ("wss://", StringComparison.OrdinalIgnoreCase); }
		}

		/// <summary>
		/// Headers are added to the upgrade request; a positive HandshakeTimeout bounds the
		/// connect, and a positive StreamTimeout each wait for a message. If OnSuccess is not set,
		/// no message is read, even with OnReceive set.
		/// </summary>
		public override void Open (WebSocketOpenArgs openArgs)
		{
			_Closing = false;
			_Socket = new ClientWebSocket ();

			if (openArgs.Headers != null) {
				foreach (string key in openArgs.Headers.AllKeys) {
					_Socket.Options.SetRequestHeader (key, openArgs.Headers [key]);
				}
			}

			ClientWebSocket socket = _Socket;
			Task.Run (() => OpenAndReceive (socket, openArgs));
		}

		/// <summary>
		/// A text message is sent when TextMessage is set, else BinaryMessage. A send that fails or
		/// outlasts its Timeout is reported through OnStreamFailure.
		/// </summary>
		public override void Send (WebSocketSendArgs sendArgs)
		{
			WebSocketMessageType type = sendArgs.IsText ? WebSocketMessageType.Text : WebSocketMessageType.Binary;
			byte[] data = sendArgs.IsText ? Encoding.UTF8.GetBytes (sendArgs.TextMessage) : sendArgs.BinaryMessage;
			ClientWebSocket socket = _Socket;

			Interlocked.Add (ref _BufferedAmount, data.Length);
			lock (_SendLock) {
				_SendQueue = _SendQueue.ContinueWith (previous => DoSend (socket, data, type, sendArgs.Timeout)).Unwrap ();
			}
		}

		public override void Close ()
		{
			Close (new WebSocketCloseArgs ());
		}

		/// <summary>
		/// Queued sends go out first; then the close handshake runs and OnComplete reports the
		/// status and reason the socket closed with.
		/// </summary>
		public override void Close (WebSocketCloseArgs closeArgs)
		{
			_Closing = true;
			ClientWebSocket socket = _Socket;
			Task sendQueue;
			lock (_SendLock) {
				sendQueue = _SendQueue;
			}
			Task.Run (() => DoClose (socket, sendQueue, closeArgs));
		}
		#endregion

		#region Internal Methods

		private async Task OpenAndReceive (ClientWebSocket socket, WebSocketOpenArgs openArgs)
		{
			try {
				using (CancellationTokenSource cts = new CancellationTokenSource ()) {
					if (openArgs.HandshakeTimeout > 0)
						cts.CancelAfter (openArgs.HandshakeTimeout);
					await socket.ConnectAsync (new Uri (_RequestUrl), cts.Token);
				}
			} catch (Exception ex) {
				if (ex is OperationCanceledException)
					ex = new Exception ("WebSocket handshake timed out.", ex);

				WebSocketOpenFailureArgs failureArgs = new WebSocketOpenFailureArgs {
					OpenArgs = openArgs,
					Exception = new Exception (string.Format ("Could not open WebSocket to {0}. {1}", _RequestUrl, ex.Message), ex),
					StatusCode = WebSocketStatusCode.Abnormal
				};
				// Without OnFailure the error is thrown asynchronously, as WebSocketOpenArgs says.
				if (openArgs.OnFailure == null)
					AsyncException.AsyncThrow (failureArgs.Exception, "WebSocket -> Open");
				else
					Raise (openArgs.OnFailure, failureArgs, "OnFailure");
				return;
			}

			if (openArgs.OnSuccess == null)
				return;

			_OpenArgs = openArgs;
			Raise (openArgs.OnSuccess, new WebSocketOpenSuccessArgs { OpenArgs = openArgs }, "OnSuccess");

			byte[] buffer = new byte[16384];
			MemoryStream message = new MemoryStream ();
			while (true) {
				WebSocketReceiveResult result;
				try {
					using (CancellationTokenSource cts = new CancellationTokenSource ()) {
						if (openArgs.StreamTimeout > 0)
							cts.CancelAfter (openArgs.StreamTimeout);
						result = await socket.ReceiveAsync (new ArraySegment<byte> (buffer), cts.Token);
					}
				} catch (Exception ex) {
					// A receive cancelled by StreamTimeout aborts the socket.
					if (ex is OperationCanceledException)
						ex = new Exception ("WebSocket stream timed out.", ex);
					if (!_Closing)
						RaiseStreamFailure (openArgs, new Exception ("WebSocket stream failed. " + ex.Message, ex), WebSocketStatusCode.Abnormal);
					return;
				}

				if (result.MessageType == WebSocketMessageType.Close) {
					// A close the server started is a stream failure; one this side started is not.
					if (!_Closing) {
						WebSocketStatusCode statusCode = result.CloseStatus.HasValue ? (WebSocketStatusCode)result.CloseStatus.Value : WebSocketStatusCode.NoStatus;
						try {
							await socket.CloseOutputAsync (WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
						} catch {
						}
						RaiseStreamFailure (openArgs, new Exception (string.Format ("WebSocket closed by the server ({0}). {1}", (int)statusCode, result.CloseStatusDescription)), statusCode);
					}
					return;
				}

				message.Write (buffer, 0, result.Count);
				if (!result.EndOfMessage)
					continue;

				byte[] data = message.ToArray ();
				message.SetLength (0);

				WebSocketReceiveArgs receiveArgs = new WebSocketReceiveArgs { OpenArgs = openArgs };
				if (result.MessageType == WebSocketMessageType.Text)
					receiveArgs.TextMessage = Encoding.UTF8.GetString (data);
				else
					receiveArgs.BinaryMessage = data;

				if (openArgs.OnReceive != null)
					Raise (openArgs.OnReceive, receiveArgs, "OnReceive");
			}
		}

		private async Task DoSend (ClientWebSocket socket, byte[] data, WebSocketMessageType type, int timeout)
		{
			try {
				using (CancellationTokenSource cts = new CancellationTokenSource ()) {
					if (timeout > 0)
						cts.CancelAfter (timeout);
					await socket.SendAsync (new ArraySegment<byte> (data), type, true, cts.Token);
				}
			} catch (Exception ex) {
				WebSocketOpenArgs openArgs = _OpenArgs;
				if (!_Closing && openArgs != null)
					RaiseStreamFailure (openArgs, new Exception ("Could not send on WebSocket. " + ex.Message, ex), WebSocketStatusCode.Abnormal);
			} finally {
				Interlocked.Add (ref _BufferedAmount, -data.Length);
			}
		}

		private async Task DoClose (ClientWebSocket socket, Task sendQueue, WebSocketCloseArgs closeArgs)
		{
			WebSocketStatusCode statusCode = closeArgs.StatusCode;
			string reason = closeArgs.Reason;

			await sendQueue;
			if (socket != null) {
				try {
					if (socket.State == WebSocketState.Open || socket.State == WebSocketState.CloseReceived) {
						using (CancellationTokenSource cts = new CancellationTokenSource (15000)) {
							await socket.CloseAsync ((WebSocketCloseStatus)closeArgs.StatusCode, closeArgs.Reason, cts.Token);
						}
					}
					if (socket.CloseStatus.HasValue) {
						statusCode = (WebSocketStatusCode)socket.CloseStatus.Value;
						reason = socket.CloseStatusDescription;
					}
				} catch (Exception ex) {
					statusCode = WebSocketStatusCode.Abnormal;
					reason = ex.Message;
				}
				socket.Dispose ();
			}

			if (closeArgs.OnComplete != null)
				Raise (closeArgs.OnComplete, new WebSocketCloseCompleteArgs { CloseArgs = closeArgs, StatusCode = statusCode, Reason = reason }, "OnComplete");
		}

		private void RaiseStreamFailure (WebSocketOpenArgs openArgs, Exception exception, WebSocketStatusCode statusCode)
		{
			if (openArgs.OnStreamFailure != null)
				Raise (openArgs.OnStreamFailure, new WebSocketStreamFailureArgs { OpenArgs = openArgs, Exception = exception, StatusCode = statusCode }, "OnStreamFailure");
		}

		/// <summary>
		/// An exception from the app's callback is handed to AsyncException rather than ending the
		/// socket's own loop.
		/// </summary>
		private static void Raise<T> (SingleAction<T> callback, T args, string name)
		{
			try {
				callback (args);
			} catch (Exception ex) {
				AsyncException.AsyncThrow (ex, "WebSocket -> " + name);
			}
		}
		#endregion
	}
	#endregion
}
