// Stand-in of the Facebook SDK (binding namespace Xamarin.Facebook): the states of a Session.
using System;
using Android.Runtime;

namespace Xamarin.Facebook {

	[Register ("com/facebook/SessionState", DoNotGenerateAcw=true)]
	public sealed class SessionState : Java.Lang.Enum {

		/// <summary>
		/// The SDK's CreatedTokenLoaded state does not exist here, as no token is cached.
		/// </summary>
		public static readonly SessionState Created = new SessionState ("CREATED");
		public static readonly SessionState Opening = new SessionState ("OPENING");
		public static readonly SessionState Opened = new SessionState ("OPENED");
		public static readonly SessionState OpenedTokenUpdated = new SessionState ("OPENED_TOKEN_UPDATED");
		public static readonly SessionState ClosedLoginFailed = new SessionState ("CLOSED_LOGIN_FAILED");
		public static readonly SessionState Closed = new SessionState ("CLOSED");

		readonly string name;

		SessionState (string name)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			this.name = name;
		}

		public bool IsOpened {
			get { return this == Opened || this == OpenedTokenUpdated; }
		}

		public override string ToString ()
		{
			return name;
		}
	}
}
