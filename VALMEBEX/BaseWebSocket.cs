namespace VALMEBEX
{
	#region App Publics

	/// <summary>
	/// BaseWebSocket: Abstract web socket service.  This channel supports text and binary messages in a full duplex manner
	/// and is internally implemented over a minimized HTTP 1.1 socket that is later upgraded to a web socket on the server side.
	/// </summary>
	public abstract class BaseWebSocket : Dynamic
	{
		#region Abstracts

		/// <summary>
		/// Count of bytes queued but not yet sent.
		/// </summary>
		public abstract int BufferedAmount {
			get;
		} // performance metric

		public abstract bool IsOpen {
			get;
		}

		public abstract bool Secure {
			get;
		}

		public abstract void Open (WebSocketOpenArgs openArgs);
		public abstract void Send (WebSocketSendArgs sendArgs);
		/// <summary>
		/// Plain Close goes with default close args; the other overload takes a status code, reason
		/// and completion callback.
		/// </summary>
		public abstract void Close ();
		public abstract void Close (WebSocketCloseArgs closeArgs);
		#endregion
	}
	#endregion
}
