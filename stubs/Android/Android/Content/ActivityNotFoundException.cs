// Stand-in of the Android platform: android.content.ActivityNotFoundException, thrown when no activity
// of the app takes an intent (this host has no other apps).
using Android.Runtime;

namespace Android.Content {

	[Register ("android/content/ActivityNotFoundException", DoNotGenerateAcw=true)]
	public class ActivityNotFoundException : Java.Lang.RuntimeException {

		public ActivityNotFoundException (string name)
			: base (name)
		{
		}
	}
}
