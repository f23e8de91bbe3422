// Stand-in of the Android platform: android.webkit.WebView. There is no browser engine here: the
// view keeps what it is asked to load and its client and settings, but loads and shows nothing;
// its client hears an address's load start and finish.
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Android.Webkit {

	[Register ("android/webkit/WebView", DoNotGenerateAcw=true)]
	public class WebView : AbsoluteLayout {

		readonly WebSettings settings = new WebSettings ();

		public WebView (Context context)
			: base (context)
		{
		}

		public WebView (Context context, IAttributeSet attrs)
			: base (context, attrs)
		{
		}

		public WebView (Context context, IAttributeSet attrs, int defStyleAttr)
			: base (context, attrs, defStyleAttr)
		{
		}

		public virtual WebSettings Settings {
			get { return settings; }
		}

		internal WebViewClient Client { get; private set; }

		// The address asked for last, or the base address of data loaded.
		internal string Url { get; private set; }

		internal string Data { get; private set; }

		public virtual void SetWebViewClient (WebViewClient client)
		{
			Client = client;
		}

		// The load ends at once, blank, and the client hears it start and finish, as a device's does.
		public virtual void LoadUrl (string url)
		{
			Url = url;
			Data = null;
			Post (() => {
				if (Client != null && Url == url) {
					Client.OnPageStarted (this, url, null);
					Client.OnPageFinished (this, url);
				}
			});
		}

		public virtual void LoadData (string data, string mimeType, string encoding)
		{
			Url = null;
			Data = data;
		}

		public virtual void LoadDataWithBaseURL (string baseUrl, string data, string mimeType, string encoding, string historyUrl)
		{
			Url = baseUrl;
			Data = data;
		}
	}
}
