using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using System.Threading;

namespace VALMEBEX
{
	/// <summary>
	/// WebSocket transport for HTTP-style requests: each request's content goes out as one message,
	/// and the next message back is its reply. Replies come in the order the requests were sent; a
	/// request that times out still takes its own late reply, which is then dropped.
	/// </summary>
	public class WebSocketWebRequestTransfer : WebSocketTransfer
	{
		private WebSocket _WebSocket;
		private Queue<PendingRequest> _Pending = new Queue<PendingRequest>();
		private object _PendingLock = new object();

		public WebSocketWebRequestTransfer(string url)
			: base(url)
		{
		}

		/// <summary>
		/// Blocks until the socket is open or has failed; OnOpenSuccess or OnOpenFailure tells
		/// which.
		/// </summary>
		public override void Open(NameValueCollection headers)
		{
			ManualResetEvent opened = new ManualResetEvent(false);

			_WebSocket = new WebSocket(Url);
			_WebSocket.Open(new WebSocketOpenArgs
			{
				Headers = headers,
				HandshakeTimeout = HandshakeTimeout,
				StreamTimeout = StreamTimeout,
				Sender = Sender,
				OnSuccess = (e) =>
				{
					if (OnOpenSuccess != null)
						OnOpenSuccess(e);
					opened.Set();
				},
				OnFailure = (e) =>
				{
					if (OnOpenFailure != null)
						OnOpenFailure(e);
					opened.Set();
				},
				OnStreamFailure = (e) =>
				{
					FailPending(e.Exception);
					if (OnStreamFailure != null)
						OnStreamFailure(e);
				},
				OnReceive = Receive
			});

			opened.WaitOne();
		}

		public override HttpResponseArgs Send(HttpRequestArgs requestArgs)
		{
			HttpResponseArgs responseArgs = null;
			ManualResetEvent done = new ManualResetEvent(false);

			SendAsync(requestArgs, (e) =>
			{
				responseArgs = e;
				done.Set();
			});

			done.WaitOne();
			return responseArgs;
		}

		/// <summary>
		/// The callback gets the reply, or an Exception when the request times out (after
		/// requestArgs.Timeout) or the socket fails first.
		/// </summary>
		public override void SendAsync(HttpRequestArgs requestArgs, SingleAction<HttpResponseArgs> callback)
		{
			PendingRequest request = new PendingRequest { RequestArgs = requestArgs, Callback = callback };
			request.Timer = new TimeoutTimer(RequestTimeout, request);

			lock (_PendingLock)
			{
				_Pending.Enqueue(request);
			}
			request.Timer.Start(requestArgs.Timeout);

			_WebSocket.Send(new WebSocketSendArgs
			{
				TextMessage = requestArgs.TextContent,
				BinaryMessage = requestArgs.BinaryContent,
				Timeout = requestArgs.Timeout
			});
		}

		public override void Shutdown()
		{
			if (_WebSocket != null)
				_WebSocket.Close();
		}

		private void Receive(WebSocketReceiveArgs e)
		{
			PendingRequest request = null;
			lock (_PendingLock)
			{
				if (_Pending.Count > 0)
					request = _Pending.Dequeue();
			}

			if (request == null)
			{
				Log.Debug("WebSocket transfer dropped a message that answers no request.");
				return;
			}

			// Stop is false when the request has already timed out.
			if (request.Timer.Stop())
			{
				HttpResponseArgs responseArgs = new HttpResponseArgs(request.RequestArgs) { StatusCode = 200 };
				if (e.IsText)
				{
					responseArgs.TextContent = e.TextMessage;
					responseArgs.BinaryContent = Encoding.UTF8.GetBytes(e.TextMessage);
				}
				else
				{
					responseArgs.BinaryContent = e.BinaryMessage;
				}
				request.Callback(responseArgs);
			}
		}

		private void RequestTimeout(object state)
		{
			PendingRequest request = (PendingRequest)state;
			request.Callback(new HttpResponseArgs(request.RequestArgs) { Exception = new Exception("WebSocket request timed out.") });
		}

		private void FailPending(Exception exception)
		{
			PendingRequest[] requests;
			lock (_PendingLock)
			{
				requests = _Pending.ToArray();
				_Pending.Clear();
			}

			foreach (PendingRequest request in requests)
			{
				if (request.Timer.Stop())
					request.Callback(new HttpResponseArgs(request.RequestArgs) { Exception = exception });
			}
		}

		private class PendingRequest
		{
			public HttpRequestArgs RequestArgs;
			public SingleAction<HttpResponseArgs> Callback;
			public TimeoutTimer Timer;
		}
	}
}
