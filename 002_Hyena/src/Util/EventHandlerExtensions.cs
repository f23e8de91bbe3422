using System;
using Hyena;

namespace Util
{
	///<summary>
	/// Class that defines a set of extension methods for event handlers.
	/// These will perform some boilerplate tests, so we don't
	/// need to do the same sanity checks every time we want to use an 
	/// event handler.
	/// </summary>
	public static class EventHandlerExtensions
	{
		public static void SafeRaise<T> (this EventHandler<EventArgs<T>> handler, object sender, T value)
		{
			if (handler != null) {
				handler (sender, new EventArgs<T> (value));
			}
		}
		
		/// <summary>
		/// Null args become EventArgs.Empty, so handlers never receive null.
		/// </summary>
		public static void SafeRaise (this EventHandler handler, object sender, EventArgs args = null)
		{
			if (handler != null) {
				handler (sender, args ?? EventArgs.Empty);
			}
		}

		/// <summary>
		/// Unlike SafeRaise, a null args value is passed on unchanged.
		/// </summary>
		public static void SafeRaiseOnMainThread (this EventHandler handler, object sender, EventArgs args = null)
		{
			handler.ProxyToMainIfNotNull (h => h (sender, args));
		}

		/// <summary>
		/// Number of subscribers. A null handler gives 0.
		/// </summary>
		public static int GetInvocationCount<T> (this EventHandler<T> handler)
		{
			int count = 0;
			if (handler != null) {
				var invocation_list = handler.GetInvocationList ();
				if (invocation_list != null)
					return invocation_list.Length;
			}
			
			return count;
		}
	}
}
