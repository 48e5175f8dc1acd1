using System;
namespace VALMEBEX
{
	#region App Publics

	/// <summary>
	/// TcpReceiveArgs: Args for receiving TCP bytes from the socket.
	/// If OnSuccess is not specified, received bytes are discarded.
	/// If OnFailure is not specified, exceptions are thrown asynchronously;
	/// In either callback, the socket is validated before being used.
	/// If TcpReceiveArgs.Timeout is nonzero and no bytes have been received
	/// after the timeout expires, only OnFailure (if specified) is called with TimedOutException instance.
	/// In this case, OnCompleted is not called.
	/// State: object to pass along to callbacks.
	/// </summary>
	public class TcpReceiveArgs : Dynamic
	{
		#region App Publics

		/// <summary>
		/// Passing zero as the timeout means the receive never times out.
		/// </summary>
		public TcpReceiveArgs (object state) : this (state, 0) {
		}

		public TcpReceiveArgs (object state, int timeout) {
			State = state;
			Timeout = timeout;
		}

		/// <summary>
		/// Milliseconds by the convention of the other timeouts here; values of zero or less mean
		/// wait forever.
		/// </summary>
		public int Timeout {
			get; set;
		}

		public object State {
			get; set;
		}

		/// <summary>
		/// True only for a positive Timeout, so zero or a negative value disables the timer.
		/// </summary>
		public bool WillTimeout {
			get {
				return Timeout > 0;
			}
		}
		#endregion

		#region Callbacks

		public SingleAction<TcpReceiveSuccessArgs> OnSuccess {
			get; set;
		}
		public SingleAction<TcpReceiveFailureArgs> OnFailure {
			get; set;
		}
		public SingleAction<TcpReceiveCompleteArgs> OnComplete {
			get; set;
		}
		#endregion
	}

	public class TcpReceiveCompleteArgs : TcpOutputArgs
	{
		#region App Publics

		public TcpReceiveCompleteArgs() {
		}

		public int Timeout {
			get; set;
		}
		#endregion
	}

	public class TcpReceiveFailureArgs : TcpOutputArgs
	{
		#region App Publics

		public TcpReceiveFailureArgs() {
		}

		public int Timeout {
			get; set;
		}

		public Exception Exception {
			get; set;
		}

		/// <summary>
		/// True when the failure came from Timeout expiring, not from a socket error.
		/// </summary>
		public bool TimedOut {
			get; set;
		}
		#endregion
	}

	public class TcpReceiveSuccessArgs : TcpOutputArgs
	{
		#region App Publics

		public TcpReceiveSuccessArgs() {
		}

		/// <summary>
		/// Echoes the timeout the request was made with.
		/// </summary>
		public int Timeout {
			get; set;
		}

		/// <summary>
		/// Bytes received by this call; the length may differ from one call to the next.
		/// </summary>
		public byte[] Buffer {
			get; set;
		}
		#endregion
	}
	#endregion
}
