/*
 * Runs a Twitter OAuth sign-in inside an Android dialog. PresentLoginUriToUser opens a WebView
 * dialog at the login URI on the main thread, and the WebView client watches each page start for
 * the callback URI. A callback hit bubbles up as Loaded through the dialog to twitter_Loaded,
 * which pulls out oauth_verifier and calls AccessToken, or raises Cancelled when the verifier is
 * absent. Cancelling or dismissing the dialog raises Cancelled instead. After the first outcome
 * the service unhooks from the dialog, so later dialog events are ignored.
 */
using System;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Debug = System.Diagnostics.Debug;
using Hyena;
using Hyena.Json;
using Selbevio.Android.Activities;
using Android.Graphics.Drawables;

using Syroza;

using Android.Views.Animations;
using Syroza.Selbevio.Net;

namespace Selbevio.Android
{
	public class AndroidTwitterService : TwitterService
	{
		const string TAG = "AndroidTwitterService";
		BaseFragmentActivity presenting_activity;

		public AndroidTwitterService (BaseFragmentActivity presentingActivity)
			: base()
		{
			this.presenting_activity = presentingActivity;
		}

		public event EventHandler Cancelled;

		TwitterWebViewDialogFragment twitter_dialog;

		protected override void PresentLoginUriToUser (Uri loginUri)
		{
			// The URLs travel in the Arguments bundle, not in fields, so a fragment that Android
			// rebuilds through the empty constructor can still read them back in OnCreate.
			twitter_dialog = TwitterWebViewDialogFragment.CreateInstance (loginUri.ToString(), OAuthCallbackUri.ToString());
			twitter_dialog.Loaded += twitter_Loaded;
			twitter_dialog.Cancelled += twitter_Cancelled;

			// Showing the fragment is UI work, so it is posted to the main thread whatever thread
			// started the login.
			ThreadAssist.ProxyToMain (delegate {
				presenting_activity.PresentDialogFragment (twitter_dialog, false);
			});
		}

		void twitter_Loaded (object sender, LoadedEventArgs args)
		{
			string verifer = null;
			// Given a callback query of "?oauth_token=a&oauth_verifier=xyz", the '?' is trimmed
			// and the pairs are split on '&', giving a verifier of "xyz"; a key without '=' just
			// fails the key match.
			foreach (string pair in args.Uri.Query.TrimStart ('?').Split ('&')) {
				string key = pair.Split ('=') [0];
				if (key == "oauth_verifier") {
					verifer = pair.Split('=') [1];
					break;
				}
			}

			if (verifer != null) {
				Credentials.CallbackVerifier = verifer;
				AccessToken ();
			} else {
				var handler = Cancelled;
				if (handler != null)
					handler (this, EventArgs.Empty);
			}

			// Unhooking happens before the dismiss is posted, so the Cancelled raised by the
			// fragment's OnDismiss no longer reaches this service after a finished login.
			UnhookEventHandlers ();

			ThreadAssist.ProxyToMain (delegate {
				twitter_dialog.Dismiss ();
			});
		}

		void twitter_Cancelled (object sender, EventArgs args)
		{
			var handler = Cancelled;
			if (handler != null)
				handler (this, EventArgs.Empty);

			UnhookEventHandlers ();
		}

		void UnhookEventHandlers ()
		{
			twitter_dialog.Loaded -= twitter_Loaded;
			twitter_dialog.Cancelled -= twitter_Cancelled;
		}

		private class TwitterWebViewDialogFragment : DialogFragment
		{
			public TwitterWebViewDialogFragment ()
				: base()
			{
			}

			string callback_url;
			string auth_url;
			TwitterWebViewClient web_client;

			public event EventHandler<LoadedEventArgs> Loaded;
			public event EventHandler Cancelled;

			public static TwitterWebViewDialogFragment CreateInstance (string url, string callbackUri)
			{
				var bundle = new Bundle ();
				bundle.PutString ("auth_url", url);
				bundle.PutString ("callback_url", callbackUri);

				return new TwitterWebViewDialogFragment () { Arguments = bundle };
			}

			public override void OnCreate (Bundle savedInstanceState)
			{
				base.OnCreate (savedInstanceState);
				auth_url = Arguments.GetString ("auth_url");
				callback_url = Arguments.GetString ("callback_url");

                // The dialog-when-large theme is applied here, before the dialog is built, and the
                // view below is inflated through the same theme.
                SetStyle(StyleNoTitle, Resource.Style.Theme_DialogWhenLarge);
			}

			public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
			{
				Dialog.Window.SetWindowAnimations (Resource.Style.DialogFadeAnimation);
				var contextWrapper = new ContextThemeWrapper ( (global::Android.Content.Context) Activity, Resource.Style.Theme_DialogWhenLarge);
				var cloneLayout = inflater.CloneInContext (contextWrapper);
				var view = cloneLayout.Inflate (Resource.Layout.TwitterAuthenticationDialog, container, false);
				var view_webview = view.FindViewById<WebView> (Resource.Id.webview);
				var view_flipper = view.FindViewById<ViewFlipper> (Resource.Id.flipper);


				// The client receives the flipper so that it can swap the spinner for the page
				// once loading finishes.
				web_client = new TwitterWebViewClient (view_flipper, callback_url);
				web_client.Loaded += twitter_Loaded;
				view_webview.SetWebViewClient (web_client);
				view_webview.LoadUrl (auth_url);

				return view;
			}

			public override void OnDestroy ()
			{
				base.OnDestroy ();
				web_client.Loaded -= twitter_Loaded;
			}

			public override void OnCancel (global::Android.Content.IDialogInterface dialog)
			{
				base.OnCancel (dialog);

				OnCancelled ();
			}

			public override void OnDismiss (global::Android.Content.IDialogInterface dialog)
			{
				base.OnDismiss (dialog);

				// Every dismissal, including the one after a successful load, raises Cancelled;
				// the outer service detaches first so that it is not told twice.
				OnCancelled ();
			}

			void OnCancelled ()
			{
				var handler = Cancelled;
				if (handler != null)
					handler (this, EventArgs.Empty);
			}

			void twitter_Loaded (object sender, LoadedEventArgs args)
			{
				var handler = Loaded;
				if (handler != null)
					handler(this, args);

				// Detaching after the first callback hit keeps any later redirect to the callback
				// URL from raising Loaded a second time.
				web_client.Loaded -= twitter_Loaded;
			}
		}

		private class LoadedEventArgs : EventArgs
		{
			public LoadedEventArgs ()
				: base ()
			{
			}

			public Uri Uri { get; set; }
		}

		private class TwitterWebViewClient : WebViewClient
		{
			ViewFlipper flipper;
			string callback_url;

			public TwitterWebViewClient (ViewFlipper flipper, string callbackUrl)
				: base ()
			{
				this.flipper = flipper;
				callback_url = callbackUrl;
			}
				
			public event EventHandler<LoadedEventArgs> Loaded;

			public override void OnPageStarted (WebView view, string url, Bitmap favicon)
			{
				// A prefix match catches the callback URL with any query attached; that page is
				// reported instead of being passed to the base handler.
				if (url.StartsWith (callback_url)) {
					var handler = Loaded;
					if (handler != null)
						handler (this, new LoadedEventArgs () { Uri = new Uri (url) });
				} else {
					base.OnPageStarted (view, url, favicon);
				}
			}

			public override void OnPageFinished (WebView view, string url)
			{
				base.OnPageFinished (view, url);
				// Child 1 of the flipper is shown once any page finishes, including later ones,
				// where it is already shown.
				flipper.DisplayedChild = 1; // Hide the spinner
			}
		}
	}
}
