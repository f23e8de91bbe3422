// Stand-in of the Android platform: android.webkit.WebSettings, kept for its web view.
using Android.Runtime;

namespace Android.Webkit {

	[Register ("android/webkit/WebSettings", DoNotGenerateAcw=true)]
	public class WebSettings : Java.Lang.Object {

		internal WebSettings ()
		{
		}

		public virtual bool JavaScriptEnabled { get; set; }
	}
}
