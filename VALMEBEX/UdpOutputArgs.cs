/*
 * Abstract base that gives UDP callback results their socket and state.
 */
namespace VALMEBEX
{
	#region App Publics

	public abstract class UdpOutputArgs : Dynamic
	{
		protected UdpOutputArgs () {}

		public UdpSocket Socket {
			get; set;
		}

		public object State {
			get; set;
		}
	}
	#endregion
}
