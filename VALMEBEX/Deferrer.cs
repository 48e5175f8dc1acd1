namespace VALMEBEX
{		
	/// <summary>
	/// Has no state; only the static Defer is used.
	/// </summary>
	public class Deferrer
	{			
		public Deferrer()
		{
		}
		
		/// <summary>
		/// Blocks the calling thread for timeout milliseconds, then calls back on that same thread.
		/// </summary>
		public static void Defer(SingleAction<object> callback, int timeout, object state)
		{
			// Defer execution for the amount of time specified.
			
			ManagedThread.Sleep(timeout);				
			callback(state);
		}
	}
}
