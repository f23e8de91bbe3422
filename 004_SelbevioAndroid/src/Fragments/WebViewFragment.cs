/*
 * Shows a web page inside a modal fragment, with a view flipper that switches to its second child
 * once a page finishes loading. A WebViewPresenter is built from the fragment's "url", "title" and
 * "subtitle" arguments and works through the IWebView members, which load URLs and write the
 * parent modal's header text. Touches on the web view arm the private web client, so the first
 * request after a touch can raise DidNavigate once.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Syroza.Selbevio.UI;
using Selbevio.Android.UI;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;
using Android.Text;
using Android.Text.Method;
using Java.Lang;
using Android.Webkit;
using Android.Views.InputMethods;
using Android.Net.Http;
using Selbevio.Android.Services;
using Android.Animation;
using Android.Views.Animations;

namespace Selbevio.Android.Fragments
{
	public class WebViewFragment : BaseFragment, IWebView
	{
		private WebView web_view;
		private ViewFlipper flipper;
		private LiveEventWebClient web_client;

		public WebViewFragment()
		{
		}

		protected override void CreatePresenters(Bundle savedInstanceState)
		{
			base.CreatePresenters(savedInstanceState);

			// Only keys present in Arguments reach the presenter, so a missing "subtitle" is
			// simply absent from the dictionary rather than mapped to null.
			AddPresenter<WebViewPresenter>(() => new WebViewPresenter(this, GetExtrasFromBundle("url", "title", "subtitle")));
		}

		public override int ModalLayoutResource
		{
			get { return Resource.Layout.modal_full_header_bar; }
		}

		protected override View CreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View view = inflater.Inflate(Resource.Layout.layout_webview, container, false);
			flipper = view.FindViewById<ViewFlipper>(Resource.Id.webview_flipper);
			web_view = view.FindViewById<WebView>(Resource.Id.web_view);
			// The client keeps the flipper so it can change the displayed child from
			// OnPageFinished.
			web_client = new LiveEventWebClient(flipper);
			web_view.SetWebViewClient(web_client);

			web_view.Touch += HandleTouch;

			return view;
		}

		protected override void DestroyView()
		{
			// Detached before the fields are cleared so the web view no longer calls HandleTouch,
			// which would dereference the nulled web_client.
			web_view.Touch -= HandleTouch;
			web_view = null;
			web_client = null;
		}

		public void NavigateToURL(string url)
		{
			web_view.LoadUrl(url);
		}

		public void SetTitle(string title)
		{
			// Title and subtitle only show when this fragment sits inside a ModalFragmentWrapper;
			// otherwise the call does nothing.
			var modal = ParentFragment as ModalFragmentWrapper;

			if (modal != null)
			{
				var primaryTextView = modal.PrimaryTextView as TextView;

				if (primaryTextView != null)
				{
					primaryTextView.Text = title;
				}
			}
		}

		public void SetSubtitle(string subtitle)
		{

			var modal = ParentFragment as ModalFragmentWrapper;

			if (modal != null)
			{
				var secondaryTextView = modal.SecondaryTextView as TextView;

				if (secondaryTextView != null)
				{
					secondaryTextView.Text = subtitle;
				}
			}
		}

		public event EventHandler CloseButtonActivated
		{
			// Subscriptions are forwarded to the modal's close button; with no wrapper parent or
			// no close button the handler is silently dropped.
			add 
			{
				var modal = ParentFragment as ModalFragmentWrapper;

				if (modal != null && modal.CloseButton != null)
				{
					modal.CloseButton.Click += value;
				}
			}

			remove 
			{
				var modal = ParentFragment as ModalFragmentWrapper;

				if (modal != null && modal.CloseButton != null)
				{
					modal.CloseButton.Click -= value;
				}
			}
		}

		public event EventHandler HeaderCreated;

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);
			// Raised after the base call so subscribers see a created view; the event args are
			// null.
			if (HeaderCreated != null)
			{
				HeaderCreated(this, null);
			}
		}

		/// <summary>
		/// A null Arguments bundle yields an empty dictionary; passing the same key twice would
		/// make Dictionary.Add throw.
		/// </summary>
		private IDictionary<string, string> GetExtrasFromBundle(params string[] keys)
		{
			var dict = new Dictionary<string,string>();

			if (Arguments != null)
			{
				foreach (string key in keys)
				{
					if (Arguments.ContainsKey(key))
					{
						dict.Add(key, Arguments.GetString(key));
					}
				}
			}

			return dict;
		}

		private void HandleTouch(object sender, View.TouchEventArgs e)
		{
			web_client.SetTouched(true);
			// Left unhandled so the WebView still processes the touch for scrolling and link
			// clicks.
			e.Handled = false;
		}

		/// <summary>
		/// touched and opened gate DidNavigate: a touch sets touched and clears opened, the next
		/// intercepted request with a subscriber fires the event, and then opened blocks further
		/// events until the next touch.
		/// </summary>
		private class LiveEventWebClient : WebViewClient
		{
			private bool touched;
			private bool opened;
			private ViewFlipper flipper;

			public LiveEventWebClient(ViewFlipper flipper)
			{
				this.flipper = flipper;
			}

			public event EventHandler<WebClientEventArgs> DidNavigate;

			public override void OnPageFinished(WebView view, string url)
			{
				base.OnPageFinished(view, url);
				flipper.DisplayedChild = 1;
			}

			public override WebResourceResponse ShouldInterceptRequest(WebView view, string url)
			{
				if (touched && !opened)
				{
					// Without a subscriber the flags stay set, so the event fires on a later
					// request once someone subscribes.
					if (DidNavigate != null)
					{
						DidNavigate(this, new WebClientEventArgs(view, url));
						opened = true;
						touched = false;
					}
				}

				// The base result is always returned, so requests load normally whatever the flags
				// are.
				return base.ShouldInterceptRequest (view, url);
			}

			public override void OnReceivedSslError(WebView view, SslErrorHandler handler, SslError error)
			{
				// Any SSL error cancels the request instead of proceeding.
				handler.Cancel();
			}

			public void SetTouched(bool touched)
			{
				this.touched = touched;
				this.opened = false;
			}
		}

		public class WebClientEventArgs : EventArgs
		{
			public WebClientEventArgs(WebView webView, string url)
			{
				this.WebView = webView;
				this.Url = url;
			}

			public string Url
			{
				get;
				private set;
			}

			public WebView WebView
			{
				get;
				private set;
			}
		}
	}
}
