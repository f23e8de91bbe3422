// Stand-in of the Android platform: android.text.method.LinkMovementMethod, which sends taps on
// clickable spans to them.
using Android.Runtime;

namespace Android.Text.Method {

	[Register ("android/text/method/LinkMovementMethod", DoNotGenerateAcw=true)]
	public class LinkMovementMethod : Java.Lang.Object, IMovementMethod {

		public static IMovementMethod Instance { get; } = new LinkMovementMethod ();
	}
}
