// Stand-in of the Android platform: android.content.BroadcastReceiver.
using System;
using Android.Runtime;

namespace Android.Content {

	[Register ("android/content/BroadcastReceiver", DoNotGenerateAcw=true)]
	public abstract class BroadcastReceiver : Java.Lang.Object {

		protected BroadcastReceiver ()
		{
		}

		protected BroadcastReceiver (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public abstract void OnReceive (Context context, Intent intent);
	}
}
