/*
 * Describes a UDP send: the request holds the bytes, destination address, port, caller state and
 * three callback properties, and the complete, failure and success records repeat the buffer,
 * address and port on top of the socket and state from UdpOutputArgs, with the failure record also
 * holding the exception.
 */
using System;

namespace VALMEBEX
{
	#region App Publics
	public class UdpSendArgs : Dynamic
	{
		#region App Publics

		public UdpSendArgs (byte[] buffer,
							string ipAddress,
							int port,
							object state)
		{
			// Only null is rejected, so an empty array or empty address string passes; both checks
			// throw a plain Exception before any property is assigned.
			if (buffer == null) {
				throw new Exception ("buffer cannot be null.");
			}

			if (ipAddress == null) {
				throw new Exception ("ipAddress cannot be null.");
			}

			Buffer = buffer;
			IPAddress = ipAddress;
			// Port is stored without a range check, so any int is kept, zero or negative included.
			Port = port;

			State = state;
		}

		public byte[] Buffer {
			get; set;
		}

		public string IPAddress {
			get; set;
		}

		public int Port {
			get; set;
		}

		public object State {
			get; set;
		}
		#endregion

		#region Callbacks

		public SingleAction<UdpSendSuccessArgs> OnSuccess {
			get; set;
		}
		public SingleAction<UdpSendFailureArgs> OnFailure {
			get; set;
		}
		public SingleAction<UdpSendCompleteArgs> OnComplete {
			get; set;
		}
		#endregion
	}

	public class UdpSendCompleteArgs : UdpOutputArgs
	{
		#region App Publics

		public UdpSendCompleteArgs() {
		}

		public byte[] Buffer {
			get; set;
		}

		/// <summary>
		/// IPAddress: IPAddress that the buffer send was attempted to.
		/// </summary>
		public string IPAddress {
			get; set;
		}

		public int Port {
			get; set;
		}
		#endregion
	}

	public class UdpSendFailureArgs : UdpOutputArgs
	{
		#region App Publics

		public UdpSendFailureArgs() {
		}

		public byte[] Buffer {
			get; set;
		}

		/// <summary>
		/// IPAddress: IPAddress that the buffer send was attempted to.
		/// </summary>
		public string IPAddress {
			get; set;
		}

		public int Port {
			get; set;
		}

		public Exception Exception {
			get; set;
		}
		#endregion
	}

	public class UdpSendSuccessArgs : UdpOutputArgs
	{
		#region App Publics

		public UdpSendSuccessArgs() {
		}

		public byte[] Buffer {
			get; set;
		}

		/// <summary>
		/// IPAddress: IPAddress that the buffer send succeeded to.
		/// </summary>
		public string IPAddress {
			get; set;
		}

		public int Port {
			get; set;
		}
		#endregion
	}
	#endregion
}
