// Stand-in of the Android platform: android.webkit.WebView. There is no browser engine here: the
// view keeps its client and settings and what it is asked to load; an http(s) address it fetches
// off the main thread and keeps as its page, its client hearing the load start, the request and the
// load finish, as on a device. It draws nothing and runs no script.
using System.Threading.Tasks;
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

		static readonly System.Net.Http.HttpClient http = new System.Net.Http.HttpClient ();

		// The client hears the load start, and finish once the page is fetched (an http(s) address, off the
		// main thread; any other loads blank), as a device's does.
		public virtual void LoadUrl (string url)
		{
			Url = url;
			Data = null;
			Post (() => {
				if (Client != null && Url == url)
					Client.OnPageStarted (this, url, null);
			});
			var client = Client;
			Task.Run (() => {
				string page = null;
				try {
					if (client != null)
						client.ShouldInterceptRequest (this, url);
					if (url.StartsWith ("http://") || url.StartsWith ("https://"))
						page = http.GetStringAsync (url).Result;
				} catch (System.Exception e) {
					page = "<html><body>Webpage not available: " + System.Net.WebUtility.HtmlEncode (e.GetBaseException ().Message) + "</body></html>";
				}
				Post (() => {
					// A later load replaces this one.
					if (Url != url || Data != null)
						return;
					Data = page;
					if (Client != null)
						Client.OnPageFinished (this, url);
				});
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
