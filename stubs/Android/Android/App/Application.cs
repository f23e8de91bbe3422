// Stand-in of the Android platform: android.app.Application.
using Android.Content;
using Android.Runtime;

namespace Android.App {

	[Register ("android/app/Application", DoNotGenerateAcw=true)]
	public class Application : Context {
	}
}
