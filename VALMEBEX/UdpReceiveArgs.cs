/*
 * Describes a UDP receive request and the records returned to its callbacks: the request holds
 * caller state and three callback properties, while the success record adds the received bytes,
 * the remote address and port, and a discarded-packet count.
 */
using System;

namespace VALMEBEX
{
	#region App Publics
	public class UdpReceiveArgs : Dynamic
	{
		#region App Publics

		public UdpReceiveArgs (object state)
		{
			// State is stored as given, and null is accepted.
			State = state;
		}

		public object State {
			get; set;
		}
		#endregion

		#region Callbacks

		public SingleAction<UdpReceiveSuccessArgs> OnSuccess {
			get; set;
		}
		public SingleAction<UdpReceiveFailureArgs> OnFailure {
			get; set;
		}
		public SingleAction<UdpReceiveCompleteArgs> OnComplete {
			get; set;
		}
		#endregion
	}

	public class UdpReceiveCompleteArgs : UdpOutputArgs
	{
		#region App Publics

		public UdpReceiveCompleteArgs() {
		}
		#endregion
	}

	public class UdpReceiveFailureArgs : UdpOutputArgs
	{
		#region App Publics

		public UdpReceiveFailureArgs() {
		}

		public Exception Exception {
			get; set;
		}
		#endregion
	}

	public class UdpReceiveSuccessArgs : UdpOutputArgs
	{
		#region App Publics

		public UdpReceiveSuccessArgs() {
		}

		public byte[] Buffer {
			get; set;
		}

		public string RemoteIPAddress {
			get; set;
		}

		public int RemotePort {
			get; set;
		}

		public int DiscardedPacketCount {
			get; set;
		}
		#endregion
	}
	#endregion
}
