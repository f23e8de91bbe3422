// Stand-in of the Android platform: android.webkit.WebResourceResponse, a resource given to a
// web view in place of fetching it.
using Android.Runtime;

namespace Android.Webkit {

	[Register ("android/webkit/WebResourceResponse", DoNotGenerateAcw=true)]
	public class WebResourceResponse : Java.Lang.Object {
	}
}
