using System;
using System.Threading;

namespace VALMEBEX
{
	#region App Publics
	/// <summary>
	/// AsyncException: Tool to implement async error handling.
	/// Called from ThreadPool.QueueUserWorkItem, this throws an
	/// exception on the ThreadPool worker thread. On iOS, the OS
	/// freezes. In Unity, it drops into debugger. On Android,
	/// exceptions are caught and displayed more graciously.
	/// </summary>
	public class AsyncException
	{
		/// <summary>
		/// Rethrow is used to avoid throwing exceptions when testing with VC, for example.
		/// </summary>
		#region App Publics
		public static bool Rethrow {
			get {
				return _Rethrow;
			}

			set {
				_Rethrow = value;
			}
		}

		/// <summary>
		/// Logs first, then, if Rethrow is on, throws again on a pool thread so the error is not
		/// swallowed by the callback wrapper.
		/// </summary>
		public static void AsyncThrow (Exception ex, string source)
		{
			string message = "An exception in user code (" + source + ") was unhandled.";
			Log.Error (message, ex);

			// A ThreadAbortException is logged but never rethrown, since the runtime raises it
			// again on its own.
			if (Rethrow && (ex as ThreadAbortException) == null) {
				string exceptionMessage = message + " (" + ex.Message + ")";

				// Throwing on a pool thread leaves the exception unhandled there, taking the
				// process-wide unhandled-exception path rather than returning to the caller.
				ThreadPool.QueueUserWorkItem ((object unused) => {
					throw new Exception (exceptionMessage, ex);
				});
			}
		}
		#endregion

		#region Internal Statics

		/// <summary>
		/// On by default; setting it to false keeps the logging but skips the rethrow.
		/// </summary>
		private static bool _Rethrow = true;
		#endregion
	}
}
#endregion
