// Stand-in of the Android platform: android.os.Messenger, a handler reachable through a binder.
using Android.Runtime;

namespace Android.OS {

	[Register ("android/os/Messenger", DoNotGenerateAcw=true)]
	public sealed class Messenger : Java.Lang.Object {

		readonly Handler target;
		readonly Binder binder = new Binder ();

		public Messenger (Handler target)
		{
			this.target = target;
		}

		public IBinder Binder {
			get { return binder; }
		}
	}
}
