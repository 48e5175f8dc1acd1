using System;
namespace VALMEBEX
{
	#region App Publics

	/// <summary>
	/// TcpAcceptArgs: Args for accepting a TCP socket, which waits
	/// for a socket connection on the port specified by TcpServerSocket.LocalPort.
	/// On success or failure, the accepted socket will be returned in OnSuccess or OnFailure args.
	/// </summary>
	public class TcpAcceptArgs : Dynamic
	{
		#region App Publics

		/// <summary>
		/// State is stored as given, null included, and handed back in the result args.
		/// </summary>
		public TcpAcceptArgs (object state)
		{
			State = state;
		}

		public object State {
			get; set;
		}
		#endregion

		#region Callbacks

		/// <summary>
		/// Callbacks are optional; each may be left null.
		/// </summary>
		public SingleAction<TcpAcceptSuccessArgs> OnSuccess {
			get; set;
		}
		public SingleAction<TcpAcceptFailureArgs> OnFailure {
			get; set;
		}
		public SingleAction<TcpAcceptCompleteArgs> OnComplete {
			get; set;
		}
		#endregion
	}

	/// <summary>
	/// Carries only Socket and State from the base; adds nothing of its own.
	/// </summary>
	public class TcpAcceptCompleteArgs : TcpOutputArgs
	{
		#region App Publics

		public TcpAcceptCompleteArgs() {
		}
		#endregion
	}

	public class TcpAcceptFailureArgs : TcpOutputArgs
	{
		#region App Publics

		public TcpAcceptFailureArgs() {
		}

		/// <summary>
		/// Holds the error that ended the accept, together with the base Socket and State.
		/// </summary>
		public Exception Exception {
			get; set;
		}
		#endregion
	}

	public class TcpAcceptSuccessArgs : TcpOutputArgs
	{
		#region App Publics

		public TcpAcceptSuccessArgs() {
		}

		/// <summary>
		/// The accepted connection, distinct from the inherited Socket.
		/// </summary>
		public TcpSocket AcceptSocket {
			get; set;
		}
		#endregion
	}
	#endregion
}
