/*
 * Result records for a TCP connect's success, failure and complete callbacks; each adds a Timeout
 * to the socket and state inherited from TcpOutputArgs, and the failure record also carries the
 * exception and a TimedOut flag.
 */
using System;
namespace VALMEBEX
{
	#region App Publics

	#region Complete

	public class TcpConnectCompleteArgs : TcpOutputArgs
	{
		#region App Publics

		public TcpConnectCompleteArgs() {
		}

		public int Timeout {
			get; set;
		}

		#endregion
	}
	#endregion

	#region Failure

	public class TcpConnectFailureArgs : TcpOutputArgs
	{
		#region App Publics

		public TcpConnectFailureArgs() {
		}

		public int Timeout {
			get; set;
		}

		public Exception Exception {
			get; set;
		}

		/// <summary>
		/// This is a plain settable flag; nothing here derives it from Exception.
		/// </summary>
		public bool TimedOut {
			get; set;
		}
		#endregion
	}
	#endregion

	#region Success

	public class TcpConnectSuccessArgs : TcpOutputArgs
	{
		#region App Publics

		public TcpConnectSuccessArgs() {
		}

		public int Timeout {
			get; set;
		}
		#endregion
	}
	#endregion
	#endregion
}
