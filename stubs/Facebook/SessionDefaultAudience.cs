// Stand-in of the Facebook SDK (binding namespace Xamarin.Facebook): who sees what the app posts.
using System;
using Android.Runtime;

namespace Xamarin.Facebook {

	[Register ("com/facebook/SessionDefaultAudience", DoNotGenerateAcw=true)]
	public sealed class SessionDefaultAudience : Java.Lang.Enum {

		public static readonly SessionDefaultAudience Everyone = new SessionDefaultAudience ("EVERYONE");

		readonly string name;

		SessionDefaultAudience (string name)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			this.name = name;
		}

		public override string ToString ()
		{
			return name;
		}
	}
}
