/*
 * Declares an abstract timer contract: start with a timeout, stop.
 */
namespace VALMEBEX
{
	#region App Publics

	public abstract class BaseTimeoutTimer
	{
		public abstract void Start (int timeout);
		public abstract bool Stop ();
	}
	#endregion
}
