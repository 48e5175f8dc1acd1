using System;

namespace VALMEBEX
{
	#region App Publics

	/// <summary>
	/// TcpSendArgs: Args for sending a buffer on the TCP socket.
	/// If OnSuccess is not specified, nothing is called.
	/// If OnFailure is not specified, exceptions are thrown asynchronously;
	/// In either callback, the socket is validated before being used.
	/// If TcpSendArgs.Timeout is nonzero and the buffer has not been sent
	/// after the timeout expires, only OnFailure (if specified) is called with TimedOutException instance.
	/// In this case, OnCompleted is not called.
	/// State: object to pass along to callbacks.
	/// </summary>
	public class TcpSendArgs : Dynamic
	{
		#region App Publics

		/// <summary>
		/// A zero timeout, so the send is never timed out.
		/// </summary>
		public TcpSendArgs (byte[] buffer, object state) : this (buffer, state, 0) {
		}

		/// <summary>
		/// A null buffer throws a plain Exception; timeout is not range-checked.
		/// </summary>
		public TcpSendArgs (byte[] buffer, object state, int timeout) {
			if (buffer == null) {
				throw new Exception ("buffer cannot be null.");
			}

			Buffer = buffer;
			State = state;
			Timeout = timeout;
		}

		public byte[] Buffer {
			get; set;
		}

		public int Timeout {
			get; set;
		}

		public object State {
			get; set;
		}

		/// <summary>
		/// Only a positive Timeout starts a timer; negative values act like zero.
		/// </summary>
		public bool WillTimeout {
			get {
				return Timeout > 0;
			}
		}
		#endregion

		#region Callbacks

		/// <summary>
		/// Callbacks are optional and start as null.
		/// </summary>
		public SingleAction<TcpSendSuccessArgs> OnSuccess {
			get; set;
		}
		public SingleAction<TcpSendFailureArgs> OnFailure {
			get; set;
		}
		public SingleAction<TcpSendCompleteArgs> OnComplete {
			get; set;
		}
		#endregion
	}

	public class TcpSendCompleteArgs : TcpOutputArgs
	{
		#region App Publics

		public TcpSendCompleteArgs() {
		}

		public byte[] Buffer {
			get; set;
		}

		public int Timeout {
			get; set;
		}
		#endregion
	}

	public class TcpSendFailureArgs : TcpOutputArgs
	{
		#region App Publics

		public TcpSendFailureArgs() {
		}

		public byte[] Buffer {
			get; set;
		}

		public int Timeout {
			get; set;
		}

		public Exception Exception {
			get; set;
		}

		/// <summary>
		/// Tells a timed-out send apart from one that failed with a socket error.
		/// </summary>
		public bool TimedOut {
			get; set;
		}
		#endregion
	}

	public class TcpSendSuccessArgs : TcpOutputArgs
	{
		#region App Publics

		public TcpSendSuccessArgs() {
		}

		/// <summary>
		/// Same buffer reference as the request.
		/// </summary>
		public byte[] Buffer {
			get; set;
		}

		public int Timeout {
			get; set;
		}
		#endregion
	}
	#endregion
}
