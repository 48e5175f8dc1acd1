namespace VALMEBEX
{
	#region App Publics

	/// <summary>
	/// TcpConnectArgs: Args for connecting a client socket to the server.
	/// On success or failure, the connect socket will be returned in OnSuccess or OnFailure args.
	/// If OnSuccess or OnFailure is not specified, exceptions are thrown asynchronously;
	/// In either callback, the socket is validated before being used.
	/// If TcpConnectArgs.Timeout is nonzero and the server has not responded
	/// after the timeout expires, only OnFailure (if specified) is called with a TimedOutException instance.
	/// In this case, OnCompleted is not called.
	/// State: object to pass along to callbacks.
	/// </summary>
	public class TcpConnectArgs : Dynamic
	{
		#region App Publics

		/// <summary>
		/// Zero timeout, so the connect waits with no limit.
		/// </summary>
		public TcpConnectArgs (string ipAddress, int port, object state) : this (ipAddress, port, state, 0) {
		}

		/// <summary>
		/// No argument is checked here; a null ipAddress or a bad port shows up only when the
		/// connect is attempted.
		/// </summary>
		public TcpConnectArgs (string ipAddress, int port, object state, int timeout) {
			IPAddress = ipAddress;
			Port = port;
			State = state;
			Timeout = timeout;
		}

		public string IPAddress {
			get; set;
		}

		public int Port {
			get; set;
		}

		public int Timeout {
			get; set;
		}

		public object State {
			get; set;
		}

		/// <summary>
		/// A positive Timeout is the only case that arms the connect timer.
		/// </summary>
		public bool WillTimeout {
			get {
				return Timeout > 0;
			}
		}
		#endregion

		#region Callbacks

		/// <summary>
		/// Callbacks are optional; each may be left null.
		/// </summary>
		public SingleAction<TcpConnectSuccessArgs> OnSuccess {
			get; set;
		}

		public SingleAction<TcpConnectFailureArgs> OnFailure {
			get; set;
		}

		public SingleAction<TcpConnectCompleteArgs> OnComplete {
			get; set;
		}
		#endregion
	}
	#endregion
}
