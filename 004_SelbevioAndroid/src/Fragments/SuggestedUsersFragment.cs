/*
 * Runs the suggested-users screen as a list fragment whose list of users comes from the base
 * class, with Facebook and Twitter connect buttons overlaid at the bottom. A
 * SuggestedUsersPresenter drives it through the ISuggestedUsersView members: it subscribes to the
 * button and close events, toggles button visibility and loading spinners, and calls
 * ConnectFacebook or ConnectTwitter. Each connect call replaces any earlier service instance, and
 * the service callbacks are turned back into view events for the presenter. A blank footer row is
 * resized whenever a button is shown or hidden, so the list keeps room for the overlay. All view
 * fields are set in CreateView and cleared in DestroyView, so the view members only work between
 * those two calls.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Graphics;
using Android.Support.V4.App;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Views.InputMethods;
using Android.Widget;


using Xamarin.Facebook;

using Hyena;

using Syroza.Selbevio.Net;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;


using Selbevio.Android.UI;
using Selbevio.Android.UI.Adapters;

using Syroza.Android;
using Syroza.Android.UI;


namespace Selbevio.Android.Fragments
{
	/// <summary>
	/// Supplies the presenter, adapter and layouts to the generic list fragment base and implements
	/// the view contract the presenter talks to.
	/// </summary>
	public class SuggestedUsersFragment : BaseListModelFragment<SuggestedUsersAdapter, User, SuggestedUserListItemView>, ISuggestedUsersView
	{
		const string TAG = "SuggestedUsersFragment";

		View facebook_connect;
		View twitter_connect;
		View list_footer_view;

		ViewSwitcher facebook_connect_switcher;
		ViewSwitcher twitter_connect_switcher;

		FacebookConnectService facebook_connect_service;
		AndroidTwitterService twitter_service;

		/// <summary>
		/// Footer height in pixels, equal to one button height per visible connect button; it stays
		/// 0 until UpdateFooterBufferSize runs.
		/// </summary>
		int footer_buffer_size;

		/// <summary>
		/// Only set when the fragment is hosted modally, because it is taken from the wrapping
		/// parent fragment; otherwise it stays null.
		/// </summary>
		View close_button;

		public SuggestedUsersFragment () : base ()
		{
		}

		protected override void CreatePresenters (Bundle saveInstanceState)
		{
			base.CreatePresenters (saveInstanceState);

			this.AddPresenter (() => {
				return new SuggestedUsersPresenter (this);
			});
		}

		public override int ModalLayoutResource
		{
			get { return Resource.Layout.fragment_suggested_users_modal; }
		}

		public override bool ReloadOnOrientationChange
		{
			// Only the modal form is rebuilt on rotation; the full-screen form keeps its view.
			get { return IsModal; }
		}

		protected override int ListLayout
		{
			get { return Resource.Layout.list_suggested_user; }
		}

		protected override SuggestedUsersAdapter CreateAdapter (ListModel<User> list)
		{
			return new SuggestedUsersAdapter (Activity, list);
		}

		protected override View CreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{		
			// The base builds the list and its container; the extra views below are added into
			// that container's discovery_container group.
			View parent_view = base.CreateView (inflater, container, savedInstanceState);

			// Setup the list view footer
			list_footer_view = new View (Activity);
			// The footer is sized with whatever footer_buffer_size holds right now, which is 0 on
			// first creation until a visibility setter recomputes it.
			list_footer_view.LayoutParameters = new global::Android.Widget.AbsListView.LayoutParams (global::Android.Widget.AbsListView.LayoutParams.MatchParent, footer_buffer_size);

			if (IsModal)
			{
				// Add a blank header to the list view for the space above the sliding content
				View list_header_view = inflater.Inflate (Resource.Layout.view_suggested_user_list_header, null);
				(AdapterView as ListView).AddHeaderView (list_header_view, null, false);

				// The cast assumes a modal fragment always sits inside a ModalFragmentWrapper; any
				// other parent throws InvalidCastException here.
				close_button = ((ModalFragmentWrapper) this.ParentFragment).CloseButton;
			}
			else
			{
				parent_view.SetBackgroundDrawable (Resources.GetDrawable (Resource.Drawable.background_discovery));
			}

			(AdapterView as ListView).Divider = null;

			// Setup the background shadow instance

			View background_shadow = new View (Activity);
			// A full-size shadow pinned to the bottom of the RelativeLayout, added before the
			// buttons so it draws underneath them.
			background_shadow.SetBackgroundDrawable (Resources.GetDrawable (Resource.Drawable.shadow_discovery_header));
			background_shadow.LayoutParameters = new RelativeLayout.LayoutParams (RelativeLayout.LayoutParams.MatchParent, RelativeLayout.LayoutParams.MatchParent);
			((RelativeLayout.LayoutParams) background_shadow.LayoutParameters).AddRule (LayoutRules.AlignParentBottom, -1);

			// Setup the buttons overlay

			View button_container = inflater.Inflate (Resource.Layout.fragment_suggested_users_buttons, null);
			// The button overlay wraps its content and is pinned to the bottom, so it covers the
			// last list rows; the footer row offsets that.
			button_container.LayoutParameters = new RelativeLayout.LayoutParams (RelativeLayout.LayoutParams.MatchParent, RelativeLayout.LayoutParams.WrapContent);
			((RelativeLayout.LayoutParams) button_container.LayoutParameters).AddRule (LayoutRules.AlignParentBottom, -1);

			// These four lookups must succeed before any presenter call that touches the buttons,
			// or those calls throw NullReferenceException.
			facebook_connect = button_container.FindViewById<View> (Resource.Id.facebook_connect);
			facebook_connect_switcher = button_container.FindViewById<ViewSwitcher> (Resource.Id.facebook_connect_switcher);
			twitter_connect = button_container.FindViewById<View> (Resource.Id.twitter_connect);
			twitter_connect_switcher = button_container.FindViewById<ViewSwitcher> (Resource.Id.twitter_connect_switcher);

			var layout = parent_view.FindViewById<ViewGroup> (Resource.Id.discovery_container);

			layout.AddView (background_shadow);
			layout.AddView (button_container);

			return parent_view;
		}

		protected override void OnAddExtraFooters ()
		{
			// Called back by the base class so the sized spacer becomes the last list row.
			AdapterView.AddFooterView (list_footer_view);
		}

		public event EventHandler NextActivated
		{
			add
			{
				// Outside modal mode there is no close button, so subscriptions are silently
				// dropped and the event never fires.
				if (close_button != null)
					close_button.Click += value;
			}
			remove
			{
				if (close_button != null)
					close_button.Click -= value;
			}
		}

		protected override void DestroyView ()
		{
			// The Facebook service is detached first so its callbacks cannot reach a fragment
			// whose views are being torn down.
			DestroyFacebookConnectService ();
			facebook_connect_service = null;

			facebook_connect = null;
			facebook_connect_switcher = null;
			twitter_connect = null;
			twitter_connect_switcher = null;

			base.DestroyView ();
		}

		public override void OnActivityResult (int requestCode, int resultCode, Intent data)
		{
			base.OnActivityResult (requestCode, resultCode, data);
			// Forwards the login result to the active Facebook session so the login started in
			// ConnectFacebook can complete.
			FBSessionOnActivityResult (requestCode, resultCode, data);
		}

		// ISuggestedUsersView

		public event EventHandler FacebookActivated
		{
			// Requires CreateView to have run; subscribing after DestroyView throws because the
			// button field is null.
			add { facebook_connect.Click += value; }
			remove { facebook_connect.Click -= value; }
		}

		public event EventHandler<FacebookLoggedInEventArgs> OnFacebookAuthorized;
		public event EventHandler OnConnectFacebookFailed;

		public void SetFacebookVisible (bool visible)
		{
			facebook_connect.Visibility = visible ? ViewStates.Visible : ViewStates.Gone;
			// The recomputed height is written straight into the existing footer's layout params.
			// For example, with both buttons visible and a 48 px button height the footer becomes
			// 96 px; hiding one drops it to 48.
			UpdateFooterBufferSize ();

			if (list_footer_view != null)
				list_footer_view.LayoutParameters.Height = footer_buffer_size;
		}

		public void ConnectFacebook (string[] permissions)
		{
			// Any existing session and its token are discarded, so every connect goes through a
			// fresh login with the new permissions.
			if (Xamarin.Facebook.Session.ActiveSession != null)
				Xamarin.Facebook.Session.ActiveSession.CloseAndClearTokenInformation ();

			DestroyFacebookConnectService ();
			CreateFacebookConnectService (permissions);

			// When hosted in a wrapper, the parent fragment is the one that starts the login
			// activity, so the activity result is delivered there rather than to this child.
			var fragment = (ParentFragment != null) ? ParentFragment : this;
			Xamarin.Facebook.Session.OpenActiveSession (Activity, fragment, true, (IList<string>) null, facebook_connect_service);
		}

		public void SetFacebookLoading (bool loading)
		{
			// Child 1 of the switcher is shown while loading and child 0 otherwise.
			int child = loading ? 1 : 0;
			facebook_connect_switcher.DisplayedChild = child;
		}

		public event EventHandler<TwitterEventArgs> TwitterConnected;
		public event EventHandler TwitterFailed;

		public void SetTwitterVisible (bool visible)
		{
			twitter_connect.Visibility = visible ? ViewStates.Visible : ViewStates.Gone;
			UpdateFooterBufferSize ();

			if (list_footer_view != null)
				list_footer_view.LayoutParameters.Height = footer_buffer_size;
		}

		public void SetTwitterLoading (bool loading)
		{
			int child = loading ? 1 : 0;
			twitter_connect_switcher.DisplayedChild = child;
		}

		public event EventHandler TwitterActivated
		{
			add { twitter_connect.Click += value; }
			remove { twitter_connect.Click -= value; }
		}

		public void ConnectTwitter ()
		{
			DestroyTwitterService ();
			CreateTwitterService ();

			// The new service raises Cancelled or AuthenticationStatusChanged, which are handled
			// in the Twitter region below.
			twitter_service.Authenticate ();
		}

		void FBSessionOnActivityResult (int requestCode, int resultCode, Intent data)
		{
			var session = Xamarin.Facebook.Session.ActiveSession;
			if (session != null) {
				// Activity is cast to the Android Activity type because the session API takes it
				// directly.
				session.OnActivityResult ((Activity) Activity, requestCode, resultCode, data);
			}
		}

		#region Facebook

		void OnFacebookFinished (object sender, FacebookLoggedInEventArgs args)
		{
			// The service is dropped before the event is raised, so a repeated callback from it
			// does nothing.
			DestroyFacebookConnectService ();

			ThreadAssist.ProxyToMainIfNotNull (OnFacebookAuthorized, h => {
				h (this, args);
			});
		}

		void OnFacebookFailed (object sender, EventArgs args)
		{
			DestroyFacebookConnectService ();

			ThreadAssist.ProxyToMainIfNotNull (OnConnectFacebookFailed, h => {
				h (this, args);
			});
		}

		void OnFacebookCancelled (object sender, EventArgs arg)
		{
			DestroyFacebookConnectService ();
			// Cancelling raises no event to the presenter; the button is just switched back from
			// its spinner here.
			SetFacebookLoading (false);
		}

		void CreateFacebookConnectService (string[] writePermissions)
		{
			// Only the write permissions are passed; the null and false arguments are fixed for
			// this screen.
			facebook_connect_service = new FacebookConnectService (this, writePermissions, null, false);

			facebook_connect_service.FacebookFinished += OnFacebookFinished;
			facebook_connect_service.FacebookFailed += OnFacebookFailed;
			facebook_connect_service.FacebookCancelled += OnFacebookCancelled;
		}

		void DestroyFacebookConnectService ()
		{
			// Safe to call repeatedly: with no service there is nothing to unhook.
			if (facebook_connect_service == null)
				return;

			facebook_connect_service.FacebookFailed -= OnFacebookFailed;
			facebook_connect_service.FacebookFinished -= OnFacebookFinished;
			facebook_connect_service.FacebookCancelled -= OnFacebookCancelled;

			facebook_connect_service = null;
		}

		#endregion

		#region Twitter

		void CreateTwitterService ()
		{
			// The cast yields null if the host activity is not a BaseFragmentActivity.
			twitter_service = new AndroidTwitterService (Activity as Selbevio.Android.Activities.BaseFragmentActivity);
			twitter_service.Cancelled += twitter_Cancelled;
			twitter_service.AuthenticationStatusChanged += twitter_AuthenticationStatusChanged;
		}

		void DestroyTwitterService ()
		{
			if (twitter_service == null)
				return;

			twitter_service.Cancelled -= twitter_Cancelled;
			twitter_service.AuthenticationStatusChanged -= twitter_AuthenticationStatusChanged;

			twitter_service = null;
		}

		void twitter_Cancelled (object sender, EventArgs args)
		{
			// Twitter cancellation is reported to the presenter as a failure through
			// TwitterFailed.
			DestroyTwitterService ();

			ThreadAssist.ProxyToMainIfNotNull (TwitterFailed, h => {
				h (this, args);
			});
		}

		void twitter_AuthenticationStatusChanged (object sender, Hyena.Net.AuthenticationStatusChangedArgs args)
		{
			var new_status = args.NewStatus;

			// Only the Authenticated status is reported, and all other transitions are ignored.
			// The sender is assumed to be a TwitterService holding OAuth 1.0a credentials, whose
			// token and secret are passed on.
			if (new_status == Hyena.Net.AuthenticationStatus.Authenticated) {
				var credentials = (Hyena.Net.OAuth.OAuth1aCredentials) ((Syroza.Selbevio.Net.TwitterService) sender).Credentials;

				var eventArgs = new TwitterEventArgs () {
					TokenKey = credentials.Token,
					TokenSecret = credentials.TokenSecret
				};

				ThreadAssist.ProxyToMainIfNotNull (TwitterConnected, h => {
					h (this, eventArgs);
				});
			}
		}

		#endregion

		void UpdateFooterBufferSize ()
		{
			// Both button fields must be set, so this only works between CreateView and
			// DestroyView.
			int tw = twitter_connect.Visibility == ViewStates.Visible ? 1 : 0;
			int fb = facebook_connect.Visibility == ViewStates.Visible ? 1 : 0;

			var height = Resources.GetDimensionPixelSize (Resource.Dimension.social_connect_button_height);

			int rows = tw + fb;
			footer_buffer_size = rows * height;
		}
	}
}
