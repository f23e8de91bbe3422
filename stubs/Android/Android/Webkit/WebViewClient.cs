// Stand-in of the Android platform: android.webkit.WebViewClient, the hooks a web view calls
// while it loads; the base ones let loading go on as a device does.
using Android.Graphics;
using Android.Net.Http;
using Android.Runtime;

namespace Android.Webkit {

	[Register ("android/webkit/WebViewClient", DoNotGenerateAcw=true)]
	public class WebViewClient : Java.Lang.Object {

		public WebViewClient ()
		{
		}

		public virtual void OnPageStarted (WebView view, string url, Bitmap favicon)
		{
		}

		public virtual void OnPageFinished (WebView view, string url)
		{
		}

		// False: the web view loads the address itself.
		public virtual bool ShouldOverrideUrlLoading (WebView view, string url)
		{
			return false;
		}

		// Null: the web view fetches the resource itself.
		public virtual WebResourceResponse ShouldInterceptRequest (WebView view, string url)
		{
			return null;
		}

		// A page with a certificate error is not loaded.
		public virtual void OnReceivedSslError (WebView view, SslErrorHandler handler, SslError error)
		{
			handler.Cancel ();
		}
	}
}
