/*
 * Wraps a TCP socket, with optional TLS client authentication, and runs accept, connect, send and
 * receive as asynchronous operations that report through the OnSuccess, OnFailure and OnComplete
 * handlers carried on each args object. Connect, send and receive can each arm a TimeoutTimer,
 * stored on the args under TimerKey. Whichever of the completion callback or the timer first gets
 * true from Stop reports the outcome, and the other stays silent, except that a read whose receive
 * timed out is kept for the next receive. A stream exists only after a successful connect or when
 * built around an accepted socket, so Send, SendAsync and ReceiveAsync need one of those first.
 * Close marks the socket closed once, and completions that arrive later are reported as failures.
 */
namespace VALMEBEX
{		
	public class TcpSocket
	{	
		/// <summary>
		/// The underlying socket; when this class creates it, the IPv6 flag picks its address
		/// family.
		/// </summary>
		private System.Net.Sockets.Socket Socket;
		/// <summary>
		/// Null until SetStream runs; after that it is a NetworkStream over Socket, or an SslStream
		/// around one when IsSecure, and every send and read goes through it.
		/// </summary>
		private System.IO.Stream Stream;
		
		private bool _IsServer;
		private bool _IsSecure;
		private bool _IPv6;
		/// <summary>
		/// Set once by Close under _IsClosedLock; completion callbacks check it to turn completions
		/// that arrive after Close into failures.
		/// </summary>
		private bool _IsClosed;
		private object _IsClosedLock = new object();
		
		/// <summary>
		/// The one buffer that every read fills; received bytes are copied out before they are
		/// handed on. It is also the lock object for the receive state below, and _Reading stops
		/// ReceiveAsync from starting a second read into it while one is outstanding.
		/// </summary>
		private byte[] ReceiveBuffer = new byte[65536];
		
		/// <summary>
		/// Under a lock on ReceiveBuffer: the receive the outstanding read reports to, whether a
		/// read is outstanding, and a read that finished after its receive timed out, kept for the
		/// next receive.
		/// </summary>
		private TcpReceiveArgs _ReceiveArgs;
		private bool _Reading;
		private System.IAsyncResult _UnclaimedRead;
		
		/// <summary>
		/// Key under which ConnectAsync, SendAsync and ReceiveAsync store an operation's
		/// TimeoutTimer on its args, so the completion callback can find the timer, stop it and
		/// remove it.
		/// </summary>
		private string TimerKey = "fm.timer";
		
		/// <summary>
		/// Creates an unconnected socket of the matching family; no stream exists until a connect
		/// succeeds.
		/// </summary>
		public TcpSocket(bool server, bool ipv6, bool secure)
		{				
			_IsServer = server;
			_IPv6 = ipv6;			
			_IsSecure = secure;
			
			Socket = new System.Net.Sockets.Socket(IPv6 ? System.Net.Sockets.AddressFamily.InterNetworkV6 : System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
		}
		/// <summary>
		/// Wraps a socket from EndAccept; _IsSecure keeps its default of false here, so SetStream
		/// builds a plain NetworkStream, which is ready at once.
		/// </summary>
		public TcpSocket(System.Net.Sockets.Socket socket)
		{				
			_IsServer = false;
			_IPv6 = socket.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6;
			
			Socket = socket;
			SetStream();
		}
		
		public bool IsServer
		{
			get { return _IsServer; }
		}
		
		public bool IsSecure
		{
			get { return _IsSecure; }
		}
		
		public bool IPv6
		{
			get { return _IPv6; }
		}
		
		public int LocalPort
		{
			get
			{
				System.Net.IPEndPoint ep = (System.Net.IPEndPoint)Socket.LocalEndPoint;
				return ep.Port;
			}
		}
		
		public string LocalIPAddress
		{
			get
			{
				System.Net.IPEndPoint ep = (System.Net.IPEndPoint)Socket.LocalEndPoint;
				return ep.Address.ToString();
			}
		}
		
		public int RemotePort
		{
			get
			{
				System.Net.IPEndPoint ep = (System.Net.IPEndPoint)Socket.RemoteEndPoint;
				return ep.Port;
			}
		}
		
		public string RemoteIPAddress
		{
			get
			{
				System.Net.IPEndPoint ep = (System.Net.IPEndPoint)Socket.RemoteEndPoint;
				return ep.Address.ToString();
			}
		}
		
		public bool IsClosed
		{
			get { lock (_IsClosedLock) { return _IsClosed; } }
		}
		
		/// <summary>
		/// Binds to the parsed address and, for a server, starts listening. An address already in
		/// use is reported through addressInUse instead of being thrown; other SocketExceptions,
		/// and format errors from IPAddress.Parse, propagate.
		/// </summary>
		public void Bind(string ipAddress, int port, out bool addressInUse)
		{
			try
			{
				System.Net.IPAddress addr = System.Net.IPAddress.Parse(ipAddress);
				System.Net.IPEndPoint ep = new System.Net.IPEndPoint(addr, port);
				
				Socket.Bind(ep);
				if (_IsServer)
					Socket.Listen();
				addressInUse = false;
			}
			catch (System.Net.Sockets.SocketException ex)
			{
				// AddressAlreadyInUse is the address-in-use error on every platform.
				if (ex.SocketErrorCode != System.Net.Sockets.SocketError.AddressAlreadyInUse)
					throw ex;
				
				addressInUse = true;
			}
		}
		
		/// <summary>
		/// Accepts one connection per call, and the callback does not start another, so a server
		/// calls this again to keep accepting.
		/// </summary>
		public void AcceptAsync(TcpAcceptArgs acceptArgs)
		{
			Socket.BeginAccept(new System.AsyncCallback(AcceptAsyncCallback), acceptArgs);
		}
		
		private void AcceptAsyncCallback(System.IAsyncResult result)
		{									
			TcpAcceptArgs acceptArgs = (TcpAcceptArgs)result.AsyncState;
			
			try { 
				System.Net.Sockets.Socket acceptSocket = Socket.EndAccept(result);
				
				RaiseAcceptSuccess(acceptArgs, new TcpSocket(acceptSocket));
				RaiseAcceptComplete(acceptArgs);
			}
			catch (System.Exception ex) {
				// Anything thrown in the try lands here, including an exception from the OnSuccess
				// or OnComplete handlers, so a handler that throws is followed by a failure and a
				// further complete.
				RaiseAcceptFailure(acceptArgs, new System.Exception(System.String.Format("Socket accept failed. {0}", ex.Message), ex));
				RaiseAcceptComplete(acceptArgs);
			}
		}
		
		/// <summary>
		/// The timer is armed before BeginConnect so that a connect that hangs still reports. The
		/// timer and ConnectAsyncCallback then race for timer.Stop(), and only the winner raises
		/// anything.
		/// </summary>
		public void ConnectAsync(TcpConnectArgs connectArgs)
		{
			TimeoutTimer timer = null;
			
			// Create the timeout timer if the connect args willTimeout.
			
			if (connectArgs.WillTimeout)
			{
				timer = new TimeoutTimer(new SingleAction<object>(ConnectAsyncTimeout), connectArgs);
				timer.Start(connectArgs.Timeout);
				
				connectArgs.SetDynamicValue(TimerKey, timer);
			}

			// Start the asynch process.

			try
			{
				System.Net.IPAddress ipAddress = System.Net.IPAddress.Parse(connectArgs.IPAddress);
				System.Net.IPEndPoint ipEndPoint = new System.Net.IPEndPoint(ipAddress, connectArgs.Port);
				
				// Parse errors and synchronous BeginConnect errors fall into the catch below.
				Socket.BeginConnect(ipEndPoint, new System.AsyncCallback(ConnectAsyncCallback), connectArgs); 
			}
			catch (System.Exception ex) 
			{
				// Ensure timer hasn't already fired.
				
				if (timer == null || timer.Stop())
				{
					// Reached only if Stop returned true; false means the timer has already raised
					// the timeout failure, so nothing more is raised here.
					RaiseConnectFailure(connectArgs, new System.Exception(System.String.Format("Socket connect failed. {0}", ex.Message), ex), false);
					RaiseConnectComplete(connectArgs);
				}
			}						
		}	
		
		private void ConnectAsyncCallback(System.IAsyncResult result)
		{
			TcpConnectArgs connectArgs = (TcpConnectArgs)result.AsyncState;
			
			// Grab the timer if there is one.
			
			TimeoutTimer timer = null;
			
			// Stop returns true only to its first caller. TimeoutTimer's own callback calls Stop
			// before firing, so false here means the timeout failure has already been raised, and
			// this completion is dropped with no EndConnect and no stream.
			if (connectArgs.WillTimeout)
			{
				timer = (TimeoutTimer)connectArgs.GetDynamicValue(TimerKey);
				connectArgs.UnsetDynamicValue(TimerKey);
			}
			
			// Ensure the connect hasn't already timed out.
			
			if (timer == null || timer.Stop())
			{
				// Check that the socket hasn't already been closed.
			
				if (_IsClosed)
				{						
					// The connect did complete after the socket was closed.
	
					RaiseConnectFailure(connectArgs, new System.Exception("Async socket connect failed. Socket is closed."), false);
					RaiseConnectComplete(connectArgs);
				}						
				else
				{
					try
					{
						// EndConnect rethrows any connect error. SetStream then builds the stream
						// and, for a secure socket, runs a blocking TLS handshake that can also
						// throw into the catch.
						Socket.EndConnect(result);
						
						// Create the stream.
						
						SetStream();
						
						// Success.
						
						RaiseConnectSuccess(connectArgs);
						RaiseConnectComplete(connectArgs);
					}
					catch (System.Exception ex)
					{				
						RaiseConnectFailure(connectArgs, new System.Exception(System.String.Format("Async socket connect failed. {0}", ex.Message), ex), false);
						RaiseConnectComplete(connectArgs);
					}
				}
			}
		}
		
		/// <summary>
		/// Runs on the timer thread only after the timer's own Stop succeeded, so the completion
		/// callback later gets false from Stop and stays silent. The failure carries TimedOut =
		/// true.
		/// </summary>
		private void ConnectAsyncTimeout(object state)
		{
			TcpConnectArgs connectArgs = (TcpConnectArgs)state;
			
			RaiseConnectFailure(connectArgs, new System.Exception("Socket connect timed out."), true);
			RaiseConnectComplete(connectArgs);
		}
		
		/// <summary>
		/// AuthenticateAsClient uses the remote IP text as the target host and blocks until the
		/// handshake ends. Passing false for leaveInnerStreamOpen means that closing the SslStream
		/// also closes the NetworkStream.
		/// </summary>
		private void SetStream()
		{
			Stream = new System.Net.Sockets.NetworkStream(Socket);
					
			// Create an SSL stream if needed.
			
			if (IsSecure)
			{
				System.Net.Security.SslStream sslStream = new System.Net.Security.SslStream(Stream, false);
				
				sslStream.AuthenticateAsClient(RemoteIPAddress);
				Stream = sslStream;
			}
		}
				
		/// <summary>
		/// A blocking write of the whole buffer through Stream, encrypted when the socket is
		/// secure. Stream is null until a connect succeeds or an accepted socket is wrapped.
		/// </summary>
		public void Send(byte[] buffer)
		{
			Stream.Write(buffer, 0, buffer.Length);
		}
		
		/// <summary>
		/// Uses the same timer race as ConnectAsync; the whole buffer goes out in one BeginWrite,
		/// and success is raised only after EndWrite returns.
		/// </summary>
		public void SendAsync(TcpSendArgs sendArgs)
		{
			TimeoutTimer timer = null;
			
			// Create the timeout timer if the send args willTimeout.
			
			if (sendArgs.WillTimeout)
			{
				timer = new TimeoutTimer(new SingleAction<object>(SendAsyncTimeout), sendArgs);
				timer.Start(sendArgs.Timeout);
				
				sendArgs.SetDynamicValue(TimerKey, timer);
			}
			
			// Start the asynch process.
			
			try
			{
				Stream.BeginWrite(sendArgs.Buffer, 0, sendArgs.Buffer.Length, new System.AsyncCallback(SendAsyncCallback), sendArgs);
			}
			catch (System.Exception ex)
			{
				// Ensure timer hasn't already fired.
				
				if (timer == null || timer.Stop())
				{
					RaiseSendFailure(sendArgs, new System.Exception(System.String.Format("Socket send failed. {0}", ex.Message), ex), false);
					RaiseSendComplete(sendArgs);
				}
			}
		}
		
		private void SendAsyncCallback(System.IAsyncResult result)
		{
			TcpSendArgs sendArgs = (TcpSendArgs)result.AsyncState;
			
			// Grab the timer if there is one.
			
			TimeoutTimer timer = null;
			
			if (sendArgs.WillTimeout)
			{				
				timer = (TimeoutTimer)sendArgs.GetDynamicValue(TimerKey);
				sendArgs.UnsetDynamicValue(TimerKey);
			}
			
			// Ensure the send hasn't already timed out.
			
			if (timer == null || timer.Stop())
			{				 
				// Check that the socket hasn't already been closed.
				
				if (_IsClosed)
				{
					// The send did complete after the socket was closed.
	
					RaiseSendFailure(sendArgs, new System.Exception("Async socket send failed. Socket is closed."), false);
					RaiseSendComplete(sendArgs);
				}
				else
				{
					try
					{
						// EndWrite rethrows any write error, which is reported as a failure below.
						Stream.EndWrite(result);
						
						// Success.
						
						RaiseSendSuccess(sendArgs);
						RaiseSendComplete(sendArgs);
					}
					catch (System.Exception ex)
					{				
						RaiseSendFailure(sendArgs, new System.Exception(System.String.Format("Async socket send failed. {0}", ex.Message), ex), false);
						RaiseSendComplete(sendArgs);
					}	
				}
			}
		}
		
		private void SendAsyncTimeout(object state)
		{
			TcpSendArgs sendArgs = (TcpSendArgs)state;
			
			RaiseSendFailure(sendArgs, new System.Exception("Socket send timed out."), true);
			RaiseSendComplete(sendArgs);
		}
		
		/// <summary>
		/// Each call names the receive that the next finished read reports to; it starts a read
		/// only when none is running and no finished read is waiting.
		/// </summary>
		public void ReceiveAsync(TcpReceiveArgs receiveArgs)
		{
			TimeoutTimer timer = null;
			
			// Create the timeout timer if the receive args willTimeout.
			
			if (receiveArgs.WillTimeout)
			{
				timer = new TimeoutTimer(new SingleAction<object>(ReceiveAsyncTimeout), receiveArgs);
				timer.Start(receiveArgs.Timeout);
				
				receiveArgs.SetDynamicValue(TimerKey, timer);
			}
			
			// A read left by a receive that timed out is not doubled: it reports to this receive,
			// and the bytes it brought in meanwhile are handed over now.
			
			System.IAsyncResult unclaimedRead;
			// Under the lock, this receive becomes the target of any read, and a parked read, if
			// there is one, is taken out.
			lock (ReceiveBuffer)
			{
				_ReceiveArgs = receiveArgs;
				unclaimedRead = _UnclaimedRead;
				_UnclaimedRead = null;
				// A read is already running and will report to this receive when it ends; starting
				// another would overwrite ReceiveBuffer.
				if (_Reading && unclaimedRead == null)
					return;
				_Reading = true;
			}
			if (unclaimedRead != null)
			{
				// The parked read has already finished, so the callback runs here on the calling
				// thread. It stops this receive's timer and delivers the bytes, or a failure,
				// before ReceiveAsync returns.
				ReceiveAsyncCallback(unclaimedRead);
				return;
			}
			
			// Start the asynch process.

			try
			{												
				Stream.BeginRead(ReceiveBuffer, 0, ReceiveBuffer.Length, new System.AsyncCallback(ReceiveAsyncCallback), receiveArgs);
			}
			catch (System.Exception ex)
			{
				// No read is running, so the flag is cleared to let the next receive start one.
				_Reading = false;
				
				// Ensure timer hasn't already fired.
				
				if (timer == null || timer.Stop())
				{
					RaiseReceiveFailure(receiveArgs, new System.Exception(System.String.Format("Socket receive failed. {0}", ex.Message), ex), false);
					RaiseReceiveComplete(receiveArgs);
				}
			}
		}
		
		private void ReceiveAsyncCallback(System.IAsyncResult result)
		{
			// The read reports to the latest receive, which may have replaced one that timed out.
			TcpReceiveArgs receiveArgs;
			// Uses whichever receive is current now, not the AsyncState of the result, which may
			// name a receive that has since been replaced.
			lock (ReceiveBuffer)
				receiveArgs = _ReceiveArgs;
			
			// Grab the timer if there is one.
			
			TimeoutTimer timer = null;
			
			if (receiveArgs.WillTimeout)
			{
				timer = (TimeoutTimer)receiveArgs.GetDynamicValue(TimerKey);
				receiveArgs.UnsetDynamicValue(TimerKey);
			}
			
			// Ensure the receive hasn't already timed out.
			
			if (timer == null || timer.Stop())
			{
				// Cleared before any handler runs, so a receive started from the success or
				// failure handler begins a new read.
				_Reading = false;
				
				// Check that the socket hasn't already been closed.
			
				if (_IsClosed)
				{						
					// The receive did complete after the socket was closed.
	
					RaiseReceiveFailure(receiveArgs, new System.Exception("Async socket receive failed. Socket is closed."), false);
					RaiseReceiveComplete(receiveArgs);
				}						
				else
				{
					try
					{
						// EndRead returns the byte count, which is 0 when the peer has closed;
						// that gives an empty buffer passed to OnSuccess.
						int length = Stream.EndRead(result);
						
						// Copy to the buffer.
						
						byte[] buffer = new byte[length];
						// For example, a read of 1200 bytes copies ReceiveBuffer[0..1199] into a
						// fresh 1200-byte array, leaving the shared buffer free for the next read.
						System.Array.Copy(ReceiveBuffer, 0, buffer, 0, length);
	
						// Success.
						
						RaiseReceiveSuccess(receiveArgs, buffer);
						RaiseReceiveComplete(receiveArgs);
					}
					catch (System.Exception ex)
					{			
						RaiseReceiveFailure(receiveArgs, new System.Exception(System.String.Format("Async socket receive failed. {0}", ex.Message), ex), false);
						RaiseReceiveComplete(receiveArgs);
					}
				}
			}
			else
			{
				// That receive timed out: the read waits for the next receive, or goes to one that
				// came in meanwhile.
				lock (ReceiveBuffer)
				{
					// No newer receive has arrived, so the read is parked for the next
					// ReceiveAsync; _Reading stays true, so that receive takes the parked read
					// instead of starting another.
					if (_ReceiveArgs == receiveArgs)
					{
						_UnclaimedRead = result;
						return;
					}
				}
				// A newer receive is already current, so the callback runs again and that
				// receive's timer decides whether it gets the data or the read is parked once
				// more.
				ReceiveAsyncCallback(result);
			}
		}
		
		private void ReceiveAsyncTimeout(object state)
		{
			TcpReceiveArgs receiveArgs = (TcpReceiveArgs)state;
			
			RaiseReceiveFailure(receiveArgs, new System.Exception("Socket receive timed out."), true);
			RaiseReceiveComplete(receiveArgs);
		}
		
		/// <summary>
		/// Only the first call gets past the lock. Closing Stream and Socket ends any outstanding
		/// operations, and their callbacks, if they win their timer race, then see _IsClosed and
		/// report a failure.
		/// </summary>
		public void Close()
		{
			// Only do this once.
			
			lock (_IsClosedLock) 
			{ 
				if (_IsClosed) 
					return;
				
				_IsClosed = true; 
			}
			
			// Close everything.
			
			if (Stream != null)
				Stream.Close();
			Socket.Close();
		}
						
		/// <summary>
		/// Each Raise method builds a fresh args object that copies the caller's DynamicProperties
		/// and State and sets Socket to this instance; a null handler is skipped.
		/// </summary>
		private void RaiseAcceptSuccess(TcpAcceptArgs acceptArgs, TcpSocket acceptSocket)
		{						
			if (acceptArgs.OnSuccess != null)
			{
				acceptArgs.OnSuccess(new TcpAcceptSuccessArgs {												 
					DynamicProperties = acceptArgs.DynamicProperties,
					Socket = this,
					State = acceptArgs.State,
					AcceptSocket = acceptSocket
				});
			}
		}
		
		private void RaiseAcceptFailure(TcpAcceptArgs acceptArgs, System.Exception exception)
		{						
			if (acceptArgs.OnFailure != null)
			{
				acceptArgs.OnFailure(new TcpAcceptFailureArgs {						 
					DynamicProperties = acceptArgs.DynamicProperties,
					Socket = this,
					State = acceptArgs.State,
					Exception = exception
				});
			}
		}
		
		private void RaiseAcceptComplete(TcpAcceptArgs acceptArgs)
		{						
			if (acceptArgs.OnComplete != null)
			{
				acceptArgs.OnComplete(new TcpAcceptCompleteArgs {						 
					DynamicProperties = acceptArgs.DynamicProperties,
					Socket = this,
					State = acceptArgs.State
				});
			}
		}
		
		private void RaiseConnectSuccess(TcpConnectArgs connectArgs)
		{						
			if (connectArgs.OnSuccess != null)
			{
				connectArgs.OnSuccess(new TcpConnectSuccessArgs {						 
					DynamicProperties = connectArgs.DynamicProperties,
					Socket = this,
					State = connectArgs.State,
					Timeout = connectArgs.Timeout
				});
			}
		}
		
		/// <summary>
		/// TimedOut is true only when this is raised from ConnectAsyncTimeout; every other failure
		/// passes false.
		/// </summary>
		private void RaiseConnectFailure(TcpConnectArgs connectArgs, System.Exception exception, bool timedOut)
		{						
			if (connectArgs.OnFailure != null)
			{
				connectArgs.OnFailure(new TcpConnectFailureArgs {						 
					DynamicProperties = connectArgs.DynamicProperties,
					Socket = this,
					State = connectArgs.State,
					Timeout = connectArgs.Timeout,
					Exception = exception,
					TimedOut = timedOut
				});
			}
		}
		
		private void RaiseConnectComplete(TcpConnectArgs connectArgs)
		{						
			if (connectArgs.OnComplete != null)
			{
				connectArgs.OnComplete(new TcpConnectCompleteArgs {						 
					DynamicProperties = connectArgs.DynamicProperties,
					Socket = this,
					State = connectArgs.State,
					Timeout = connectArgs.Timeout
				});
			}
		}
		
		private void RaiseSendSuccess(TcpSendArgs sendArgs)
		{						
			if (sendArgs.OnSuccess != null)
			{
				sendArgs.OnSuccess(new TcpSendSuccessArgs {						 
					DynamicProperties = sendArgs.DynamicProperties,
					Socket = this,
					State = sendArgs.State,
					Buffer = sendArgs.Buffer,
					Timeout = sendArgs.Timeout
				});
			}
		}
		
		private void RaiseSendFailure(TcpSendArgs sendArgs, System.Exception exception, bool timedOut)
		{						
			if (sendArgs.OnFailure != null)
			{
				sendArgs.OnFailure(new TcpSendFailureArgs {						 
					DynamicProperties = sendArgs.DynamicProperties,
					Socket = this,
					State = sendArgs.State,
					Buffer = sendArgs.Buffer,
					Timeout = sendArgs.Timeout,
					Exception = exception,
					TimedOut = timedOut
				});
			}
		}
		
		private void RaiseSendComplete(TcpSendArgs sendArgs)
		{						
			if (sendArgs.OnComplete != null)
			{
				sendArgs.OnComplete(new TcpSendCompleteArgs {						 
					DynamicProperties = sendArgs.DynamicProperties,
					Socket = this,
					State = sendArgs.State,
					Buffer = sendArgs.Buffer,
					Timeout = sendArgs.Timeout
				});
			}
		}
		
		/// <summary>
		/// Buffer holds only the bytes of this read, never ReceiveBuffer itself.
		/// </summary>
		private void RaiseReceiveSuccess(TcpReceiveArgs receiveArgs, byte[] buffer)
		{						
			if (receiveArgs.OnSuccess != null)
			{
				receiveArgs.OnSuccess(new TcpReceiveSuccessArgs {						 
					DynamicProperties = receiveArgs.DynamicProperties,
					Socket = this,
					State = receiveArgs.State,
					Buffer = buffer,
					Timeout = receiveArgs.Timeout
				});
			}
		}
		
		private void RaiseReceiveFailure(TcpReceiveArgs receiveArgs, System.Exception exception, bool timedOut)
		{						
			if (receiveArgs.OnFailure != null)
			{
				receiveArgs.OnFailure(new TcpReceiveFailureArgs {						 
					DynamicProperties = receiveArgs.DynamicProperties,
					Socket = this,
					State = receiveArgs.State,
					Timeout = receiveArgs.Timeout,
					Exception = exception,
					TimedOut = timedOut
				});
			}
		}
		
		/// <summary>
		/// Complete is raised after the success or failure on every receive path, including the
		/// timeout.
		/// </summary>
		private void RaiseReceiveComplete(TcpReceiveArgs receiveArgs)
		{						
			if (receiveArgs.OnComplete != null)
			{
				receiveArgs.OnComplete(new TcpReceiveCompleteArgs {						 
					DynamicProperties = receiveArgs.DynamicProperties,
					Socket = this,
					State = receiveArgs.State,
					Timeout = receiveArgs.Timeout
				});
			}
		}
	}
}
