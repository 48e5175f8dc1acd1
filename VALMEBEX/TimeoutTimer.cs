namespace VALMEBEX
{
	public class TimeoutTimer : BaseTimeoutTimer
	{
		private System.Threading.Timer Timer;
		private SingleAction<object> Callback;
		private object State;			
		private int CurrentTimeout;
		
		private object TimerLock = new object();
		
		public TimeoutTimer(SingleAction<object> callback, object state)
		{
			Callback = callback;
			State = state;
		}
		
		/// <summary>
		/// Throws if already started; a timer can only be restarted after Stop or after firing.
		/// </summary>
		public override void Start(int timeout)
		{
			DoStart(timeout);
		}
		
		private void DoStart(int timeout)
		{								
			lock (TimerLock)
			{										
				if (Timer != null)					
					throw new System.Exception("Timer is currently active.");		
	
				// Save the timeout so it can be checked when it fires.
				
				CurrentTimeout = timeout;
				
				// -1 appears to be buggy as it doesn't timeout on some platforms so convert it to 0.				
							
				timeout = MathAssistant.Max(0, timeout);
				// Fires once; the period is Infinite so it never repeats.
				Timer = new System.Threading.Timer(new System.Threading.TimerCallback(TimerCallback), null, timeout, System.Threading.Timeout.Infinite);
			}
		}
		
		public override bool Stop()
		{
			return DoStop();
		}
		
		/// <summary>
		/// Returns true only for the first caller, which lets an operation's completion and its
		/// timeout race while only the winner reports.
		/// </summary>
		private bool DoStop()
		{		
			lock (TimerLock)
			{
				// Ensure that Stop has never been called on the timer before.					
				
				if (Timer == null)					
					return false;
				
				Timer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
				Timer.Dispose();
				Timer = null;
				
				return true;
			}
		}
		
		private void TimerCallback(object state)
		{					
			lock (TimerLock)
			{
				// Only fire if the timer was started with a non-negative
				// timeout and has not been stopped in the meantime.
				
				if (CurrentTimeout >= 0 && Stop() && Callback != null)						
					Callback(State);					
			}
		}
	}
}
