// Stand-in of the Android platform: android.app.Activity.
using Android.Content;
using Android.Runtime;

namespace Android.App {

	[Register ("android/app/Activity", DoNotGenerateAcw=true)]
	public class Activity : Context {
	}
}
