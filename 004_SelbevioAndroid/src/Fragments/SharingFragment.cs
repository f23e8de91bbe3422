/*
 * Runs a share screen that keeps one page per share channel (link, Facebook, Twitter and an in-app
 * user share) inside a ViewFlipper, and serves as the view for the SharingPresenter and
 * ShareWithPresenter registered in CreatePresenters. The presenters push state in through the Set*
 * methods and properties and listen to the events, several of which attach straight to button
 * Click handlers in the view holder, so they work only between CreateView and DestroyView. Header
 * tabs built by SetAvailableTypes pick the visible page in OnTabSelected, which then raises
 * ShareTypeChanged. Facebook login goes through Session.OpenActiveSession with
 * FBSessionStatusCallback, which may ask once for missing publish permissions before reporting
 * success or failure. Twitter login uses an AndroidTwitterService created on first use, whose
 * events become OnTwitterAuthorized or OnConnectTwitterFailed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Hyena;
using Hyena.Net;
using Hyena.Net.OAuth;
using Java.Lang;
using Java.Util;
using Syroza;
using Syroza.Selbevio;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;
using Selbevio.Android.Activities;
using Selbevio.Android.UI;
using Selbevio.Android.UI.Adapters;
using Selbevio.Android.Util;
using Xamarin.Facebook;
using Session = Xamarin.Facebook.Session;

namespace Selbevio.Android.Fragments {
    public class SharingFragment :
        BaseListModelFragment<UsersListAdapter, User, ListItemView>,
        ISharingWithView
    {
        /// <summary>
        /// Log tag used by the nested Facebook callback when opening a session fails.
        /// </summary>
        private static readonly string TAG = "SharingFragment";

        protected override int ListLayout => Resource.Layout.ListViewFragment;

        public event EventHandler<SearchEventArgs> UserFilterEdited;
        public event Action<object, Artist> UserChanged;

        /// <summary>
        /// Created in CreateView and set to null in DestroyView; the view members below use it
        /// without a null check.
        /// </summary>
        private SharingFragmentViewHolder view_holder;
        /// <summary>
        /// Kept so OnTabSelected can map a tab position back to its share type; its order must
        /// match the order the tabs were added in.
        /// </summary>
        private List<LabeledShareType> share_types;
        /// <summary>
        /// Created on the first ConnectTwitter call and reused after that, so its event handlers
        /// are attached only once.
        /// </summary>
        private AndroidTwitterService twitter_service;
        private User share_user;

        protected override void CreatePresenters (Bundle savedInstanceState)
		{
            base.CreatePresenters (savedInstanceState);

            // Type and key come from the navigation extras, and the casts below use explicit
            // conversions from string to ObjectType and ObjectKey.
            var type = Arguments != null ? Arguments.GetString (NavigationManager.EXTRAS_TYPE) : string.Empty;
			var sourceKey = Arguments != null ? Arguments.GetString (NavigationManager.EXTRAS_KEY) : string.Empty;
		    // True when the current user owns at least one artist account; CreateView uses the
		    // same test to decide whether to offer the Share As dialog.
		    var isArtistProgram = Syroza.Selbevio.Session.CurrentUser.ArtistAccountArtists != null &&
		                          Syroza.Selbevio.Session.CurrentUser.ArtistAccountArtists.Length > 0;

			// Presenters are passed as factory lambdas, and the boolean flags go to the
			// constructor as they stand.
			AddPresenter<SharingPresenter>(() => new SharingPresenter(this, (ObjectType) type, (Syroza.Data.ObjectKey) sourceKey, true, true, true, false, isArtistProgram));
			AddPresenter<ShareWithPresenter>(() => new ShareWithPresenter(this));
		}

        /// <summary>
        /// Set by ConnectFacebook before the session opens, because FBSessionStatusCallback
        /// compares it with the permissions the session has been granted.
        /// </summary>
        private string[] required_fb_permissions;

        protected override View CreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
            var view = base.CreateView (inflater, container, savedInstanceState);

			// The base view is cast with as, so a layout whose root is not a ViewFlipper gives the
			// holder a null flipper, and its constructor then fails on the first lookup.
			view_holder = new SharingFragmentViewHolder (this, view as ViewFlipper);
            // Text typed into the Twitter field raises TwitterMessageEdited, just as assignments
            // through TwitterMessage do.
            view_holder.TwitterText.AfterTextChanged += editText_MessageChanged;
		    HeaderView.TabSelected += OnTabSelected;
		    view_holder.SelbevioCancelButton.Click += selbevioCancel_Activated;
		    view_holder.SelbevioPostButton.Click += selbevioPost_Activated;

		    AdjustContentPane();

		    if (Syroza.Selbevio.Session.CurrentUser.ArtistAccountArtists != null && Syroza.Selbevio.Session.CurrentUser.ArtistAccountArtists.Length > 0)
		    {
		        CreateShareAsContextMenu();
		    }

		    return view;
		}

        /// <summary>
        /// Option 0 is the user's own name and options 1..n are the artist accounts in array order,
        /// so option i maps to artists[i - 1]; for example, with artists [A, B] the titles are
        /// [user, A, B], and tapping index 2 selects B.
        /// </summary>
        private void CreateShareAsContextMenu()
        {
            var artists = Syroza.Selbevio.Session.CurrentUser.ArtistAccountArtists;
            var titles = new List<string> { Syroza.Selbevio.Session.CurrentUser.Name };
            titles.AddRange(artists.Select(item => item.Name));

            var alert = new AlertDialog.Builder(Activity);
            alert.SetTitle(Vernacular.Catalog.GetString ("Share As"));
            alert.SetSingleChoiceItems(titles.ToArray(), 0, (o, e) =>
			{
                // The dialog closes on any tap. Choosing the user's own entry returns early,
                // leaving the title and the sharer unchanged.
                DialogManager.Cancel ();
                if (e.Which == 0)
                {
                    return;
                }
                
                var newSharer = artists [e.Which - 1];
                // The existing header title is combined with the artist's name through the
                // localized "{0} as {1}" format.
                HeaderView.Title = Vernacular.Catalog.Format (Vernacular.Catalog.GetString ("{0} as {1}","{0} is the original title and {1} is the artist the user is sharing as"), HeaderView.Title, newSharer.Name);
                SelectedNewSharer(newSharer);
            });
            
            // An empty attribute map is passed, so no dialog buttons are configured here, and the
            // dialog is shown through the AndroidDialogManager implementation.
            var alerttype = new Dictionary<DialogButtonType, DialogButtonAttributes> ();
            (ImplementationContainer<DialogManagerImplementationBase>.Implementation as AndroidDialogManager)
                .CreateAndShowDialog (alert, alerttype);

        }

        private void SelectedNewSharer(Artist sharer)
        {
            // Copies the delegate into a local first, so an unsubscribe between the null check and
            // the call cannot leave a null to invoke.
            var handler = UserChanged;
            if (handler != null)
            {
                handler(this, sharer);
            }
        }
       
        public override void OnConfigurationChanged (global::Android.Content.Res.Configuration configuration)
		{
			base.OnConfigurationChanged (configuration);

            // Padding depends on orientation, so it is applied again after each configuration
            // change.
            AdjustContentPane();
		}

        /// <summary>
        /// Undoes the subscriptions made in CreateView and ConnectTwitter, then drops the holder.
        /// Any later Set* call or event subscription would dereference null.
        /// </summary>
        protected override void DestroyView ()
		{
            view_holder.TwitterText.AfterTextChanged -= editText_MessageChanged;
            // The Twitter service exists only if ConnectTwitter ran. It is kept, but its handlers
            // are detached.
            if (twitter_service != null)
            {
                twitter_service.Cancelled -= twitter_Cancelled;
                twitter_service.AuthenticationStatusChanged -= twitter_AuthenticationStatusChanged;
            }
		    HeaderView.TabSelected -= OnTabSelected;
            HeaderView.ResetTabs();
		    view_holder.SelbevioCancelButton.Click -= selbevioCancel_Activated;
		    view_holder.SelbevioPostButton.Click -= selbevioPost_Activated;
			view_holder = null;
		}

        public override void OnCreateOptionsMenu (IMenu menu, MenuInflater inflater)
		{
			// The share menu is added only when the device needs simple vendor sharing and a
			// ShareSource has been set; otherwise the menu stays empty.
			if (DeviceHelper.NeedsSimpleVendorSharing && ShareSource != null) {
				inflater.Inflate (Resource.Menu.Share, menu);
                var item = menu.FindItem (Resource.Id.share);
                // Wraps the native action provider's handle in TypeFixedShareActionProvider so the
                // share intent for ShareSource can be set on it.
                var provider = new TypeFixedShareActionProvider (MenuItemCompat.GetActionProvider (item).Handle);
                provider.SetShareIntent (AndroidShareHelper.GetShareIntent (ShareSource));
			}
		}

		public override bool OnKeyUp (Keycode keyCode, KeyEvent keyEvent)
		{
			// Back is handled here only when page 3 (the in-app share) is showing and its switcher
			// shows the message composer, meaning child 1. It then returns to the first child
			// instead of leaving the screen.
			if (keyCode == Keycode.Back && view_holder.ViewFlipper.DisplayedChild == 3 && view_holder.SelbevioLayout.DisplayedChild == 1) {
				selbevioCancel_Activated (this, EventArgs.Empty);
				return true;
			}
			return base.OnKeyUp (keyCode, keyEvent);
		}

		protected override UsersListAdapter CreateAdapter (ListModel<User> list)
		{
			return new UsersListAdapter (Activity, list);
		}

		/// <summary>
		/// Switches the in-app page back to the child shown before ShareUser advanced it.
		/// PostActivated subscribers on the same button also receive the click.
		/// </summary>
		private void selbevioPost_Activated (object sender, EventArgs empty)
		{
			view_holder.SelbevioLayout.ShowPrevious ();
		}

		private void selbevioCancel_Activated (object sender, EventArgs empty)
		{
			view_holder.SelbevioLayout.ShowPrevious ();
		}

		#region SharingView

		/// <summary>
		/// Read by OnCreateOptionsMenu; setting it does not rebuild the menu.
		/// </summary>
		public Source ShareSource { get; set; }

		public void SetTitle (string title)
		{
			HeaderView.Title = title;
		}

		/// <summary>
		/// With zero or one type, no tabs are built and page 0 is shown whatever that single type
		/// is. With two or more types, one tab is created per type, in list order.
		/// </summary>
		public void SetAvailableTypes (List<LabeledShareType> types)
		{
			share_types = types;

			if (types.Count <= 1) {
				view_holder.ViewFlipper.DisplayedChild = 0;

			} else {
				// Old tabs are cleared first, so calling this again does not duplicate them.
				HeaderView.RemoveAllTabs ();
				foreach (var type in types) {
					var tab = HeaderView.NewTab ();
					tab.SetText (type.Label);
                    tab.SetContentDescription(type.Label);
					HeaderView.AddTab (tab);
				}

				AdjustContentPane();
			}
		}

        public override void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Forwards the result to the active Facebook session so the login started by
            // ConnectFacebook, which passes this fragment, can complete.
            Session.ActiveSession.OnActivityResult(Activity, requestCode, resultCode, data);
        }

		/// <summary>
		/// Maps the tab's share type to a flipper page: Link 0, Facebook 1, Twitter 2, Selbevio 3.
		/// These must match the order of the flipper's children. For example, with types [Link,
		/// Twitter], tapping the second tab shows page 2. Any other type returns without changing
		/// the page or raising the event.
		/// </summary>
		private void OnTabSelected (global::Android.Support.V7.App.ActionBar.Tab tab, global::Android.Support.V4.App.FragmentTransaction ft)
		{
			var type = ShareType.Selbevio;
			var page = 0;

			switch (share_types [tab.Position].Type) {
			case ShareType.Link:
				page = 0;
				type = ShareType.Link;
				break;
			case ShareType.Facebook:
				page = 1;
				type = ShareType.Facebook;
				break;
			case ShareType.Twitter:
				page = 2;
				type = ShareType.Twitter;
				break;
			case ShareType.Selbevio:
				page = 3;
				type = ShareType.Selbevio;
				break;
			default:
				return;
			}

			view_holder.ViewFlipper.DisplayedChild = page;

			// The Facebook keyboard appears only when the current user has Facebook linked;
			// otherwise the keyboard is hidden.
			if (type == ShareType.Facebook && Syroza.Selbevio.Session.CurrentUser.HasFacebook) {
				FocusAndShowKeyboard (view_holder.FacebookText);
			} else if (type == ShareType.Twitter) {
				FocusAndShowKeyboard (view_holder.TwitterText);
			} else {
				HideKeyboard ();
			}

			// Raised after the page and keyboard have been updated.
			if (ShareTypeChanged != null) {
				ShareTypeChanged (this, type);
			}
		}

		/// <summary>
		/// In portrait the flipper is pushed down by the header's current height. In landscape that
		/// offset is removed.
		/// </summary>
		private void AdjustContentPane ()
		{
            if (Resources.Configuration.Orientation == global::Android.Content.Res.Orientation.Portrait)
            {
                view_holder.ViewFlipper.SetPadding(0, HeaderView.Height, 0, 0);
            }
            else
            {
                view_holder.ViewFlipper.SetPadding(0, 0, 0, 0);
            }
		}

		/// <summary>
		/// The enum value is cast to int and used as both the flipper page and the tab position, so
		/// those numbers must line up. Selecting the tab runs OnTabSelected, which switches the
		/// page and raises ShareTypeChanged.
		/// </summary>
		public void SetCurrentType (ShareType type)
		{
			if (view_holder.ViewFlipper.DisplayedChild != (int) type) {
				HeaderView.SelectTab((int)type);
			}
		}

		public event EventHandler CancelActivated;

		/// <summary>
		/// Subscribers are attached directly to the copy button's Click, so the sender they receive
		/// is the button.
		/// </summary>
		public event EventHandler CopyActivated {
			add { view_holder.LinkCopyButton.Click += value; }
			remove { view_holder.LinkCopyButton.Click -= value; }
		}

		public event EventHandler<CopyEventArgs> CopyFinished;

		/// <summary>
		/// Null text leaves the clipboard untouched and reports CopyFinished with false. Any other
		/// text is written through the legacy ClipboardManager.Text property and reported as true.
		/// </summary>
		public void Copy (string text)
		{
			bool copied = text != null;

			var clipboard = Activity.GetSystemService ("clipboard") as global::Android.Content.ClipboardManager;
			if (copied) {
				clipboard.Text = text;
			}

			if (CopyFinished != null) {
				CopyFinished (this, new CopyEventArgs (copied));
			}
		}

		public event Action<object, ShareType> ShareTypeChanged;

		/// <summary>
		/// One handler is attached to all three post buttons, so the sender tells which channel
		/// posted.
		/// </summary>
		public event EventHandler PostActivated {
			add {
				view_holder.FacebookPostButton.Click += value;
				view_holder.TwitterPostButton.Click += value;
				view_holder.SelbevioPostButton.Click += value;
			}
			remove {
				view_holder.FacebookPostButton.Click -= value;
				view_holder.TwitterPostButton.Click -= value;
				view_holder.SelbevioPostButton.Click -= value;
			}
		}

		public void SetSourceUri (string uri)
		{
			view_holder.LinkText.Text = uri;
		}

		public void SetCancelText (string text)
		{
		}

		/// <summary>
		/// Only the Facebook and Twitter post buttons change; the in-app post button keeps its
		/// visibility.
		/// </summary>
		public void SetPostButtonVisible (bool visible)
		{
			var state = visible ? ViewStates.Visible : ViewStates.Gone;

			view_holder.FacebookPostButton.Visibility = state;
			view_holder.TwitterPostButton.Visibility = state;
		}

		/// <summary>
		/// The Facebook message field is enabled along with the buttons, but the Twitter field is
		/// not.
		/// </summary>
		public void SetPostButtonEnabled (bool enabled)
		{
			view_holder.FacebookPostButton.Enabled = enabled;
			view_holder.TwitterPostButton.Enabled = enabled;
			view_holder.FacebookText.Enabled = enabled;
		}

		public void SetTwitterRemainingChars (string count)
		{
			view_holder.TwitterRemainingChars.Text = count;
		}

		public void SetCopyButtonEnabled (bool enabled)
		{
			view_holder.LinkCopyButton.Enabled = enabled;
		}

		public void SetSourceTitle (string title)
		{
			view_holder.FacebookTitleText.Text = title;
		}

		public void SetSourceSubtitle (string subtitle)
		{
			view_holder.FacebookSubtitleText.Text = subtitle;
		}

		/// <summary>
		/// Sizes come from dimension resources in pixels, and the image is loaded through the image
		/// store.
		/// </summary>
		public void SetSourceIconUri (Uri uri)
		{
			int width = Resources.GetDimensionPixelSize (Resource.Dimension.shared_audio_icon_width);
			int height = Resources.GetDimensionPixelSize (Resource.Dimension.shared_audio_icon_height);

			view_holder.FacebookImage.LoadUriFromImageStore (uri, height, width);
		}

		public void HideKeyboard ()
		{
			// Uses the flipper's window token, so the keyboard closes whichever page field had
			// focus.
			InputMethodManager manager = (InputMethodManager)Activity.GetSystemService (Context.InputMethodService);

			manager.HideSoftInputFromWindow (view_holder.ViewFlipper.WindowToken, HideSoftInputFlags.None);

		}

		/// <summary>
		/// Focuses the field, asks for the keyboard implicitly, and moves the caret to the end so
		/// the user continues after any existing text.
		/// </summary>
		private void FocusAndShowKeyboard (EditText editText)
		{
			editText.RequestFocus ();

			InputMethodManager manager = (InputMethodManager) Activity.GetSystemService (Context.InputMethodService);

			manager.ShowSoftInput (editText, ShowFlags.Implicit);
			editText.SetSelection (editText.Text.Length);
		}

		#endregion

		#region FacebookShareView

		public string FacebookMessage {
			get { return view_holder.FacebookText.Text; }
			set { view_holder.FacebookText.Text = value; }
		}

		#endregion

		#region TwitterShareView

		/// <summary>
		/// The setter raises TwitterMessageEdited with the fragment as sender, while typed edits
		/// arrive through editText_MessageChanged with the EditText as sender.
		/// </summary>
		public string TwitterMessage {
			get { return view_holder.TwitterText.Text; }
			set { 
				view_holder.TwitterText.Text = value;
				if (TwitterMessageEdited != null) {
					TwitterMessageEdited (this, EventArgs.Empty);
				}
			}
		}

		public event EventHandler TwitterMessageEdited;

		#endregion

		#region ShareWithView

		public string SelbevioMessage {
			get { return view_holder.SelbevioShareMessage.Text; }
			set { view_holder.SelbevioShareMessage.Text = value; }
		}

		/// <summary>
		/// Setting a user loads its icon at a square size, puts its name in the in-app header
		/// title, and advances the switcher to the message composer. The cancel button, the post
		/// button and Back all return to the previous child.
		/// </summary>
		public User ShareUser
		{
            get { return share_user; }
            set
            {
                share_user = value;
                int size = Resources.GetDimensionPixelSize(Resource.Dimension.shared_audio_icon_width);
                // value is dereferenced here before share_user is used again, so assigning null
                // throws.
                view_holder.SelbevioUserImage.LoadUriFromImageStore(value.IconUri, size, size);
                view_holder.SelbevioHeaderTitle.Text = share_user.Name;

                view_holder.SelbevioLayout.ShowNext();
            }
		}

		public void SetSourceHeaderTitle (string headerTitle)
		{
			// Writes to the same header view that the ShareUser setter fills with the user's name,
			// so whichever runs last wins.
			view_holder.SelbevioHeaderTitle.Text = headerTitle;
		}

		public void SetSourceHeaderSubtitle (string headerSubtitle)
		{
			view_holder.SelbevioHeaderSubitle.Text = headerSubtitle;
		}

		#endregion

		/// <summary>
		/// Attached in CreateView, this passes the EditText and its AfterTextChangedEventArgs
		/// straight on as the event's sender and args.
		/// </summary>
		private void editText_MessageChanged(object sender, AfterTextChangedEventArgs e)
        {
            var handler = TwitterMessageEdited;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        #region FacebookShareView

        public event EventHandler ConnectFacebookActivated {
			add { view_holder.FacebookConnectButton.Click += value; }
			remove { view_holder.FacebookConnectButton.Click -= value; }
		}

		/// <summary>
		/// The enum value is used as the child index, so the order of ShareServiceState values must
		/// match the order of the flipper's children.
		/// </summary>
		public void SetFacebookShareState (ShareServiceState state)
		{
			view_holder.FacebookShareStateFlipper.DisplayedChild = (int) state;
		}

		public event EventHandler<FacebookLoggedInEventArgs> OnFacebookAuthorized;

        /// <summary>
        /// Any open session is closed and its token cleared first, so every connect starts a fresh
        /// login. The session opens with the login UI allowed, no read-permission list, and a new
        /// callback, which starts with no pending permission request.
        /// </summary>
        public void ConnectFacebook(string[] permissions)
        {
            required_fb_permissions = permissions;
            if (Session.ActiveSession != null && Session.ActiveSession.IsOpened)
            {
                Session.ActiveSession.CloseAndClearTokenInformation();
            }
            Session.OpenActiveSession(Activity, this, true, (IList<string>)null, new FBSessionStatusCallback(this));
        }

        /// <summary>
        /// Receives session state changes for one ConnectFacebook attempt and turns them into
        /// OnFacebookAuthorized or OnConnectFacebookFailed on the fragment.
        /// </summary>
        class FBSessionStatusCallback : Java.Lang.Object, Session.IStatusCallback
        {
            private readonly SharingFragment sharing_fragment;
            /// <summary>
            /// Marks that publish permissions have already been requested once, so a second
            /// callback with permissions still missing counts as a failure instead of starting
            /// another request.
            /// </summary>
            private bool is_requesting_write_permissions;

            public FBSessionStatusCallback(SharingFragment fragment)
            {
                sharing_fragment = fragment;
            }

            /// <summary>
            /// An opened session with no error goes to the permission check, and any error reports
            /// failure. Other states with no error, such as opening, change nothing.
            /// </summary>
            public void Call(Session session, SessionState state, global::Java.Lang.Exception e)
            {
                if (state.IsOpened && e == null)
                {
                    // Check all of our required new permissions were granted
                    bool anyPermissionsAreNotGranted = sharing_fragment.required_fb_permissions.Except(session.Permissions).Any();


                    if (anyPermissionsAreNotGranted == false)
                    {
                        // Subscribers receive the callback object as sender, not the fragment.
                        var loggedIn = sharing_fragment.OnFacebookAuthorized;
                        if (loggedIn != null)
                        {
                            FacebookLoggedInEventArgs args = new FacebookLoggedInEventArgs { AccessToken = session.AccessToken };
                            loggedIn(this, args);
                        }
                        // The token has already been handed to subscribers, so the session can be
                        // detached, closed and cleared; the fragment keeps no open Facebook
                        // session afterwards.
                        session.RemoveCallback(this);
                        session.CloseAndClearTokenInformation();
                    }
                    else // anyPermissionsAreNotGranted == true
                    {
                        if (is_requesting_write_permissions)
                        {
                            // since we already requested them once we got back here, not granted. fail and move on
                            is_requesting_write_permissions = false;
                            RaiseFacebookConnectFailed();
                        }
                        else
                        {
                            is_requesting_write_permissions = true;
                            // Asks only for what is missing. For example, with required {a, b} and
                            // granted {a}, the request is for {b}. The result arrives back in
                            // Call.
                            var newPermissions = sharing_fragment.required_fb_permissions.Except(session.Permissions).ToArray();

                            Session.NewPermissionsRequest operation = new Session.NewPermissionsRequest(sharing_fragment, newPermissions)
                                .SetDefaultAudience(SessionDefaultAudience.Everyone);

                            Session.ActiveSession.RequestNewPublishPermissions(operation);
                        }
                    }
                }
                else if (e != null)
                {
                    // A cancelled dialog is neither logged nor cleared here, but it is still
                    // reported as a failure below.
                    if (e is FacebookOperationCanceledException == false)
                    {
                        // FacebookOperationCanceledException is raised when the user clicks the Back or Don't Allow
                        // buttons on the app permissions dialog, we don't need to account for that here.                    
                        session.CloseAndClearTokenInformation();
                        Log.Error(TAG, "OpenActiveSession failed: {0}", e.Message);
                    }

                    RaiseFacebookConnectFailed();
                }
            }

            /// <summary>
            /// Detaches this callback from the active session and closes it before raising the
            /// failure event, so later state changes no longer reach this callback.
            /// </summary>
            private void RaiseFacebookConnectFailed()
            {
                if (Session.ActiveSession != null)
                {
                    Session.ActiveSession.RemoveCallback(this);
                    Session.ActiveSession.Close();
                }

                var failed = sharing_fragment.OnConnectFacebookFailed;
                if (failed != null)
                {
                    failed(this, EventArgs.Empty);
                }
            }
        }

	    public event EventHandler OnConnectFacebookFailed;

		/// <summary>
		/// Swaps the connect button for its progress indicator so only one of them is visible.
		/// </summary>
		public void SetConnectFacebookLoading (bool loading)
		{
			if (loading) {
				view_holder.FacebookConnectButton.Visibility = ViewStates.Gone;
				view_holder.FacebookConnectProgress.Visibility = ViewStates.Visible;
			} else {
				view_holder.FacebookConnectProgress.Visibility = ViewStates.Gone;
				view_holder.FacebookConnectButton.Visibility = ViewStates.Visible;
			}
		}

        #endregion

        #region TwitterShareView

		public event EventHandler<TwitterEventArgs> OnTwitterAuthorized;
		public event EventHandler OnConnectTwitterFailed;

		public event EventHandler ConnectTwitterActivated {
			add { view_holder.TwitterConnectButton.Click += value; }
			remove { view_holder.TwitterConnectButton.Click -= value; }
		}

		public void SetTwitterShareState (ShareServiceState state)
		{
			view_holder.TwitterShareStateFlipper.DisplayedChild = (int) state;
		}

		/// <summary>
		/// The Activity is cast to BaseFragmentActivity for the service. Each call starts
		/// authentication again on the same service instance.
		/// </summary>
		public void ConnectTwitter ()
		{
            if (twitter_service == null)
            {
                twitter_service = new AndroidTwitterService(Activity as BaseFragmentActivity);
                twitter_service.Cancelled += twitter_Cancelled;
                twitter_service.AuthenticationStatusChanged += twitter_AuthenticationStatusChanged;
            }
			twitter_service.Authenticate ();
		}

		public void SetConnectTwitterLoading (bool loading)
		{
			if (loading) {
				view_holder.TwitterConnectButton.Visibility = ViewStates.Gone;
				view_holder.TwitterConnectProgress.Visibility = ViewStates.Visible;
			} else {
				view_holder.TwitterConnectProgress.Visibility = ViewStates.Gone;
				view_holder.TwitterConnectButton.Visibility = ViewStates.Visible;
			}
		}

		void twitter_Cancelled (object sender, EventArgs args)
		{
			if (OnConnectTwitterFailed != null) {
				OnConnectTwitterFailed (this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Only a change to Authenticated raises OnTwitterAuthorized. The sender is cast to
		/// TwitterService and its credentials to OAuth1aCredentials, and the token and secret are
		/// copied into the event args.
		/// </summary>
		void twitter_AuthenticationStatusChanged (object sender, Hyena.Net.AuthenticationStatusChangedArgs args)
		{
			if (args.NewStatus == AuthenticationStatus.Authenticated) {
                var credentials = (OAuth1aCredentials) ((TwitterService) sender).Credentials;
				var tevent = new TwitterEventArgs { TokenKey = credentials.Token, TokenSecret = credentials.TokenSecret };
				if (OnTwitterAuthorized != null) {
					OnTwitterAuthorized (this, tevent);
				}
			}
		}

        #endregion

        #region SMSShareView

		public event EventHandler SendSMSActivated;

		public void SendSMS (string initialText)
		{
		}

		public bool CanSendSMS {
			get { return false; }
		}

        #endregion

        /// <summary>
        /// Caches the page views. The top-level pages and the in-app share controls are looked up
        /// when the holder is built, while link, Facebook and Twitter controls use Lazy, so each
        /// FindViewById runs once, on first access.
        /// </summary>
        private class SharingFragmentViewHolder
        {
            public ViewFlipper ViewFlipper;

            private LinearLayout link_layout;
            private LinearLayout facebook_layout;
            private LinearLayout twitter_layout;
            private ViewSwitcher selbevio_layout;

            private Lazy<TextView> link_text;
            private Lazy<Button> link_copy;

            private Lazy<EditText> facebook_text;
            private Lazy<AsyncImageView> facebook_image;
            private Lazy<TextView> facebook_title;
            private Lazy<TextView> facebook_subtitle;
            private Lazy<Button> facebook_post;
            private Lazy<Button> facebook_connect;
            private Lazy<ViewFlipper> facebook_share_state_flipper;
            private Lazy<ViewGroup> facebook_connect_progress;

            private Lazy<EditText> twitter_text;
            private Lazy<TextView> twitter_remaining_chars;
            private Lazy<Button> twitter_post;
            private Lazy<ViewFlipper> twitter_share_state_flipper;
            private Lazy<Button> twitter_connect;
            private Lazy<ViewGroup> twitter_connect_progress;

            private TextView selbevio_header_title;
            private TextView selbevio_header_subtitle;
            private EditText selbevio_share_message;
            private CircleAsyncImageView selbevio_user_image;
            private Button selbevio_post_button;
            private Button selbevio_cancel_button;

            public SharingFragmentViewHolder (SharingFragment fragment, ViewFlipper view)
            {
                ViewFlipper = view;

                // Each page is found inside the flipper, and the lazy lookups below search only
                // within their own page.
                link_layout = ViewFlipper.FindViewById<LinearLayout> (Resource.Id.share_link_layout);
                facebook_layout = ViewFlipper.FindViewById<LinearLayout> (Resource.Id.share_facebook_layout);
                twitter_layout = ViewFlipper.FindViewById<LinearLayout> (Resource.Id.share_twitter_layout);
                selbevio_layout = ViewFlipper.FindViewById<ViewSwitcher> (Resource.Id.share_selbevio_layout);

                link_text = new Lazy<TextView> (() => link_layout.FindViewById<TextView> (Resource.Id.share_link_text));
                link_copy = new Lazy<Button> (() => link_layout.FindViewById<Button> (Resource.Id.share_link_copy));

                facebook_text = new Lazy<EditText> (() => facebook_layout.FindViewById<EditText> (Resource.Id.share_facebook_text));
                facebook_image = new Lazy<AsyncImageView> (() => facebook_layout.FindViewById<AsyncImageView> (Resource.Id.share_facebook_image));
                facebook_title = new Lazy<TextView> (() => facebook_layout.FindViewById<TextView> (Resource.Id.share_facebook_title));
                facebook_subtitle = new Lazy<TextView> (() => facebook_layout.FindViewById<TextView> (Resource.Id.share_facebook_subtitle));
                facebook_post = new Lazy<Button> (() => facebook_layout.FindViewById<Button> (Resource.Id.share_facebook_post));
                facebook_connect = new Lazy<Button> (() => facebook_layout.FindViewById<Button> (Resource.Id.share_facebook_connect));
                facebook_share_state_flipper = new Lazy<ViewFlipper> (() => facebook_layout.FindViewById<ViewFlipper> (Resource.Id.share_facebook_state_flipper));
                facebook_connect_progress = new Lazy<ViewGroup> (() => facebook_layout.FindViewById<ViewGroup> (Resource.Id.share_facebook_connect_progress));

                twitter_text = new Lazy<EditText> (() => twitter_layout.FindViewById<EditText> (Resource.Id.share_twitter_text));
                twitter_remaining_chars = new Lazy<TextView> (() => twitter_layout.FindViewById<TextView> (Resource.Id.share_twitter_remaining_chars));
                twitter_post = new Lazy<Button> (() => twitter_layout.FindViewById<Button> (Resource.Id.share_twitter_post));
                twitter_share_state_flipper = new Lazy<ViewFlipper> (() => twitter_layout.FindViewById<ViewFlipper> (Resource.Id.share_twitter_state_flipper));
                twitter_connect = new Lazy<Button> (() => twitter_layout.FindViewById<Button> (Resource.Id.share_twitter_connect));
                twitter_connect_progress = new Lazy<ViewGroup> (() => twitter_layout.FindViewById<ViewGroup> (Resource.Id.share_twitter_connect_progress));

                selbevio_header_title = selbevio_layout.FindViewById<TextView> (Resource.Id.share_selbevio_header_title);
                selbevio_header_subtitle = selbevio_layout.FindViewById<TextView> (Resource.Id.share_selbevio_header_subtitle);
                selbevio_share_message = selbevio_layout.FindViewById<EditText> (Resource.Id.share_selbevio_message);
                selbevio_user_image = selbevio_layout.FindViewById<CircleAsyncImageView> (Resource.Id.share_selbevio_user_image);
                selbevio_post_button = selbevio_layout.FindViewById<Button> (Resource.Id.share_selbevio_post);
                selbevio_cancel_button = selbevio_layout.FindViewById<Button> (Resource.Id.share_selbevio_cancel);
            }

            public ViewSwitcher SelbevioLayout { get { return selbevio_layout; } }

            public TextView LinkText { get { return link_text.Value; } }
            public Button LinkCopyButton { get { return link_copy.Value; } }

            public EditText FacebookText { get { return facebook_text.Value; } }
            public AsyncImageView FacebookImage { get { return facebook_image.Value; } }
            public TextView FacebookTitleText { get { return facebook_title.Value; } }
            public TextView FacebookSubtitleText { get { return facebook_subtitle.Value; } }
            public Button FacebookPostButton { get { return facebook_post.Value; } }
            public Button FacebookConnectButton { get { return facebook_connect.Value; } }
            public ViewFlipper FacebookShareStateFlipper { get { return facebook_share_state_flipper.Value; } }
            public ViewGroup FacebookConnectProgress { get { return facebook_connect_progress.Value; } }

            public EditText TwitterText { get { return twitter_text.Value; } }
            public TextView TwitterRemainingChars { get { return twitter_remaining_chars.Value; } }
            public Button TwitterPostButton { get { return twitter_post.Value; } }
            public ViewFlipper TwitterShareStateFlipper { get { return twitter_share_state_flipper.Value; } }
            public Button TwitterConnectButton { get { return twitter_connect.Value; } }
            public ViewGroup TwitterConnectProgress { get { return twitter_connect_progress.Value; } }

            public TextView SelbevioHeaderTitle { get { return selbevio_header_title; } }
            public TextView SelbevioHeaderSubitle { get { return selbevio_header_subtitle; } }
            public EditText SelbevioShareMessage { get { return selbevio_share_message; } }
            public CircleAsyncImageView SelbevioUserImage { get { return selbevio_user_image; } }
            public Button SelbevioPostButton { get { return selbevio_post_button; } }
            public Button SelbevioCancelButton { get { return selbevio_cancel_button; } }
        }
    }
}
