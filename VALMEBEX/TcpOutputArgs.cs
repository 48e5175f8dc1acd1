/*
 * Abstract base that gives TCP callback results their socket and state.
 */
namespace VALMEBEX
{
	#region App Publics

	public abstract class TcpOutputArgs : Dynamic
	{
		protected TcpOutputArgs () {}

		public TcpSocket Socket {
			get; set;
		}

		public object State {
			get; set;
		}
	}

	#endregion
}
