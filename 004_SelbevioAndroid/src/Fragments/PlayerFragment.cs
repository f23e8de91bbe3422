/*
 * Acts as the view for a PlayerPresenter, showing the full-screen player and its collapsible
 * header/footer handle. The presenter calls the IPlayerView setters, which write through
 * PlayerFragmentViewHolder. The holder mirrors most values onto both the main controls and the
 * handle's copies, when those copies exist. User actions are exposed as events whose add/remove
 * accessors attach directly to the widgets, so they work only between CreateView and DestroyView,
 * while view_holder is set. When the current cover finishes loading, a blurred, tinted copy is
 * built off the main thread and set as the background on the main thread; this is deferred while
 * an ad is showing. Ads appear either as an image or as an HTML iframe in a WebView, whose first
 * request after a touch is opened outside the app.
 */
using System;
using System.Drawing;

using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Android.Support.V7.App;

using Hyena;

using Syroza.Selbevio.Connect;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Player;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;

using Selbevio.Android.Activities;
using Selbevio.Android.Chromecast;
using Selbevio.Android.Extensions;
using Selbevio.Android.UI;

using ViewExtensions = Selbevio.Android.UI.ViewExtensions;
using Selbevio.Android.Util;

using Session = Syroza.Selbevio.Session;

namespace Selbevio.Android.Fragments
{
	public partial class PlayerFragment : PlayerListFragment, IPlayerView
	{
		private const string TAG = "PlayerFragment";

		/// <summary>
		/// Set in CreateView and nulled in DestroyView. Most IPlayerView members and event
		/// accessors dereference it without a check, so they may only run while the view exists.
		/// ShowFooterHandleView, ShowHeaderHandleView, ResetPlayerBackground and the posted
		/// background updates check for null and return instead.
		/// </summary>
		private PlayerFragmentViewHolder view_holder;
		/// <summary>
		/// Last value from SetDownloadProgress. It is compared directly with seek bar progress,
		/// which this class keeps on a 0–100 scale, when clamping user drags on devices that cannot
		/// seek past the buffer.
		/// </summary>
		private int buffer_progress;
		/// <summary>
		/// Computed once in CreateView from the current user's advanced-settings flag. When false,
		/// the buffer level is still recorded but never drawn as secondary progress.
		/// </summary>
		private bool show_buffering_progress;
		/// <summary>
		/// Shared proxy fetched in CreateView. SeekPositionChangeListener reads its Duration to
		/// turn a seek bar percentage into milliseconds.
		/// </summary>
		private FrontendPlaybackControlProxy playback_control_proxy;

		/// <summary>
		/// These overrides return fixed answers to the base list fragment's configuration
		/// properties; none depends on state.
		/// </summary>
		protected override bool ViewHasHeader {
			get {
				return false;
			}
		}
		
		protected override bool IsMainFragment {
			get {
				return false;
			}
		}

		public override bool ReloadOnOrientationChange {
			get {
				return true;
			}
		}

		public override bool IsFooterEnabled {
			get {
				return false;
			}
		}

		/// <summary>
		/// Layout inflated by the base class. Several view-holder lookups are dereferenced without
		/// null checks (the time labels, seek bar, cast buttons, handle switcher, header
		/// container), so the layout must provide them.
		/// </summary>
		protected override int ListLayout {
			get {
				return Resource.Layout.player_only_footer;
			}
		}

		protected override void CreatePresenters (Bundle savedInstanceState)
		{
			// The base presenters are registered first; the player presenter is added afterwards
			// as a factory lambda that receives this fragment as its IPlayerView.
			base.CreatePresenters (savedInstanceState);		
			
			AddPresenter(() => new PlayerPresenter(this));
		}

		#region Setup/Cleanup

		/// <summary>
		/// Builds the view holder right after base inflation, then wires internal handlers, sets
		/// the initial seek bar state and notifies ViewCreated subscribers. Every widget-backed
		/// event accessor depends on view_holder, so nothing that subscribes to them can run before
		/// the holder is built.
		/// </summary>
		protected override View CreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			playback_control_proxy = FrontendPlaybackControlProxy.Instance;
			
			var view = base.CreateView (inflater, container, savedInstanceState);

			// From here on, the setters and event accessors can reach their widgets.
			view_holder = new PlayerFragmentViewHolder (view);

			view_holder.player_content_background.SetBackgroundResource (Resource.Drawable.default_background);

			// Both accessors forward to the view holder, so the scroll reset is attached to the
			// main and handle next/previous buttons alike. DestroyView removes it again.
			NextClicked += OnNextPreviousClicked;
			PreviousClicked += OnNextPreviousClicked;
			
			// A touch on the ad WebView marks the web client as touched, so its next intercepted
			// request is reported as a click-through.
			view_holder.ad_iframe_webview.Touch += HandleTouch;
			
			view_holder.player_handle_holder.header_menu_button.Click += OnHeaderMenuButtonClicked;
			
			// is_seekbar_interactive is still false on a fresh fragment, so this first call shows
			// an empty thumb and disables the seek bar until SetScrubbingEnabled(true) arrives.
			UpdateSeekBar ();

			// The delegate is copied to a local before the null check so a concurrent unsubscribe
			// cannot null it between the check and the call. Subscribers added before this point
			// are notified here, through ThreadAssist.ProxyToMainAlways rather than inline.
			var view_created = this.view_created;
			if (view_created != null) {
				ThreadAssist.ProxyToMainAlways (view_created);
			}

			// Evaluated after the view is built. Until then it keeps its previous or default
			// value, so early SetDownloadProgress calls draw nothing.
			show_buffering_progress = (Session.CurrentUser != null && Session.CurrentUser.HasAdvancedSettings);

			return view;
		}
		
		/// <summary>
		/// Undoes CreateView's wiring in reverse. The unsubscriptions must run before view_holder
		/// is nulled, because the event accessors dereference it.
		/// </summary>
		protected override void DestroyView ()
		{
			NextClicked -= OnNextPreviousClicked;
			PreviousClicked -= OnNextPreviousClicked;
			
			// Clearing the remembered icon makes the next single-track SetTrackInfo treat the
			// artwork as new and reset the background.
			last_current_uri = null;
			
			// Resource id 0 removes the background drawable from the content view.
			view_holder.player_content_background.SetBackgroundResource (0);
			// Detaches the seek listener from both seek bars, since it holds a reference to this
			// fragment.
			view_holder.SetSeekBarOnChangeListener (null);

			view_holder.player_handle_holder.header_menu_button.Click -= OnHeaderMenuButtonClicked;
			
			// web_client exists only after an iframe ad has been loaded by SetAdIFrameURL.
			if (web_client != null) {
				web_client.DidNavigate -= HandleDidNavigate;
			}
			
			view_holder.ad_iframe_webview.Touch -= HandleTouch;
			// After this, the null checks inside posted callbacks (PerformBlur,
			// CrossFadeBackground, ResetPlayerBackground) turn late results into no-ops.
			view_holder = null;
			
			base.DestroyView ();
		}

		/// <summary>
		/// Set on any configuration change and consumed by SetAdIFrameURL, so the same iframe URL
		/// is loaded again after a change instead of being skipped.
		/// </summary>
		private bool OrientationChange;

		public override void OnConfigurationChanged (Configuration configuration)
		{
			base.OnConfigurationChanged (configuration);
			OrientationChange = true;
		}
		
		/// <summary>
		/// Any next/previous tap, from either the main or the handle buttons, resets the base
		/// class's scroll state.
		/// </summary>
		private void OnNextPreviousClicked (object sender, EventArgs args)
		{
			ResetScrollState ();
		}

		/// <summary>
		/// The header menu button has two roles that depend on is_showing_station_catalog. It
		/// either raises StationCatalogActivated or toggles the host activity's sliding menu. If
		/// the host is not a BaseFragmentActivity, the second branch does nothing.
		/// </summary>
		private void OnHeaderMenuButtonClicked (object sender, EventArgs args)
		{		
			if (is_showing_station_catalog) {

				var handler = StationCatalogActivated;
				if (handler != null) {
					handler (sender, EventArgs.Empty);
				}

			} else {

				var activity = Activity as BaseFragmentActivity;
				if (activity != null) {
					activity.ToggleSlidingMenu ();
				}
				
			}
		}
		#endregion
		
		#region Open/Close

		public void Open ()
		{
			// Open and Close delegate visibility to the host activity. Both do nothing when the
			// fragment is not attached to a BaseFragmentActivity.
			var activity = Activity as BaseFragmentActivity;
			if (activity != null) {
				activity.ChangePlayerVisibility (true, true);
			}
		}
		
		public override void Close ()
		{
			var activity = Activity as BaseFragmentActivity;
			if (activity != null) {
				activity.ChangePlayerVisibility (false, true);
			}
		}
		
		/// <summary>
		/// Child 0 of the handle switcher is treated as the footer handle and child 1 as the header
		/// handle; ShowHeaderHandleView selects the other.
		/// </summary>
		public void ShowFooterHandleView ()
		{
			if (view_holder == null) {
				Log.Warning (TAG, "ShowFooterHandleView: view_holder was null", new object[0]);
				return;
			}
			
			view_holder.player_handle_holder.handle_switcher.DisplayedChild = 0;
		}

		public void ShowHeaderHandleView ()
		{
			if (view_holder == null) {
				Log.Warning (TAG, "ShowHeaderHandleView: view_holder was null", new object[0]);
				return;
			}
			
			view_holder.player_handle_holder.handle_switcher.DisplayedChild = 1;
		}
		#endregion
		
		#region Public Events

		private event Action view_created;
		/// <summary>
		/// Adding a handler while View is non-null invokes the whole delegate at once, so handlers
		/// that were already subscribed are called again too. Handlers added before the view exists
		/// are called from CreateView instead.
		/// </summary>
		public event Action ViewCreated {
			add {
				view_created += value;
				if (View != null) {
					view_created ();
				}
			}
			remove { view_created -= value; }
		}
		
		public event EventHandler<PlayerOpenedEventArgs> PlayerOpened;

		/// <summary>
		/// Like every widget-backed event below, this attaches straight to the widgets through
		/// view_holder. Subscribing or unsubscribing when view_holder is null dereferences null, so
		/// handlers must be removed before DestroyView clears it.
		/// </summary>
		public event EventHandler PlayPauseClicked {
			add { view_holder.AddPlayClickHandler (value); }
			remove { view_holder.RemovePlayClickHandler (value); }
		}
		
		/// <summary>
		/// Next and previous handlers are attached to the main button and to the handle's copy when
		/// the handle layout has one.
		/// </summary>
		public event EventHandler NextClicked {
			add { view_holder.AddNextClickHandler (value); }
			remove { view_holder.RemoveNextClickHandler (value); }
		}
		
		public event EventHandler PreviousClicked {
			add { view_holder.AddPrevClickHandler (value); }
			remove { view_holder.RemovePrevClickHandler (value); }
		}
		
		public event EventHandler CollapseClicked {
			add { view_holder.player_handle_holder.header_close_button.Click += value; }
			remove { view_holder.player_handle_holder.header_close_button.Click -= value; }
		}
		
		/// <summary>
		/// Raised only from OnHeaderMenuButtonClicked, while the station catalog button is shown.
		/// </summary>
		public event EventHandler StationCatalogActivated;

		public event EventHandler ShuffleClicked {
			add { view_holder.shuffle_button.Click += value; }	
			remove { view_holder.shuffle_button.Click -= value; }
		}
		
		public event EventHandler RepeatClicked {		
			add { view_holder.repeat_mode_button.Click += value; }
			remove { view_holder.repeat_mode_button.Click -= value; }
		}
		
		public event EventHandler ThumbsUpClicked {
			add { view_holder.vote_up_button.Click += value; }
			remove { view_holder.vote_up_button.Click -= value; }
		}
		
		public event EventHandler ThumbsDownClicked {		
			add { view_holder.vote_down_button.Click += value; }
			remove { view_holder.vote_down_button.Click -= value; }
		}
		
		public event EventHandler BecomeMasterClicked {		
			add { view_holder.become_master_button.Click += value; }
			remove { view_holder.become_master_button.Click -= value; }
		}
		
		/// <summary>
		/// The artwork events and the swipe events below forward to artwork_scroll_view, a member
		/// of the base fragment.
		/// </summary>
		public event EventHandler PreviousArtworkActivated {		
			add { artwork_scroll_view.PreviousArtworkClick += value; }
			remove { artwork_scroll_view.PreviousArtworkClick -= value; }
		}
		
		public event EventHandler NextArtworkActivated {		
			add { artwork_scroll_view.NextArtworkClick += value; }
			remove { artwork_scroll_view.NextArtworkClick -= value; }
		}		

		public event EventHandler SwipeForward {		
			add { artwork_scroll_view.SwipeForward += value; }
			remove { artwork_scroll_view.SwipeForward -= value; }
		}		

		public event EventHandler SwipeBack {		
			add { artwork_scroll_view.SwipeBackward += value; }
			remove { artwork_scroll_view.SwipeBackward -= value; }
		}

		public event EventHandler MoreButtonClicked {
			add { view_holder.more_button.Click += value; }	
			remove { view_holder.more_button.Click -= value; }
		}
		
		public event EventHandler FavoriteButtonClicked {
			add { view_holder.favorite_button.Click += value; }	
			remove { view_holder.favorite_button.Click -= value; }
		}
		
		/// <summary>
		/// The song-info text views may be missing from the layout. In that case subscribing and
		/// unsubscribing are silently ignored.
		/// </summary>
		public event EventHandler TrackClicked {
			add {
				if (view_holder.track_name_songinfo_text != null) {
					view_holder.track_name_songinfo_text.Click += value;
				}
			}
			remove {
				if (view_holder.track_name_songinfo_text != null) {
					view_holder.track_name_songinfo_text.Click -= value;
				}
			}
		}

		/// <summary>
		/// The widget's LongClick uses LongClickEventArgs, so the handler is wrapped in a lambda
		/// stored in trackLongClick. Removal detaches that stored wrapper, not the value passed in.
		/// </summary>
		public event EventHandler TrackLongClicked {
			add { 
				if (view_holder.track_name_songinfo_text != null) {
					trackLongClick = (sender, e) => value (sender, e);
					view_holder.track_name_songinfo_text.LongClick += trackLongClick;
				}
			}
			remove { 
				if (view_holder.track_name_songinfo_text != null) {
					view_holder.track_name_songinfo_text.LongClick -= trackLongClick; 
				}
			}
		}
		
		public event EventHandler ArtistClicked {
			add {
				if (view_holder.artist_name_songinfo_text != null) {
					view_holder.artist_name_songinfo_text.Click += value;
				}
			}
			remove {
				if (view_holder.artist_name_songinfo_text != null) {
					view_holder.artist_name_songinfo_text.Click -= value;
				}
			}
		}

		public event EventHandler ArtistLongClicked {
			add { 
				if (view_holder.artist_name_songinfo_text != null) {
					artistLongClick = (sender, e) => value (sender, e);
					view_holder.artist_name_songinfo_text.LongClick += artistLongClick;
				}
			}
			remove { 
				if (view_holder.artist_name_songinfo_text != null) {				
					view_holder.artist_name_songinfo_text.LongClick -= artistLongClick;
				}
			}
		}

		public event EventHandler MoreButtonsClicked {
			add {
				if (view_holder.contextmenu_more_buttons != null) {
					view_holder.contextmenu_more_buttons.Click += value;
				}
			}
			remove {
				if (view_holder.contextmenu_more_buttons != null) {
					view_holder.contextmenu_more_buttons.Click -= value;
				}
			}
		}
		
		public event EventHandler MoreButtonsLongClicked {
			add { 
				if (view_holder.contextmenu_more_buttons != null) {
					moreButtonsLongClick = (sender, e) => value (sender, e);
					view_holder.contextmenu_more_buttons.LongClick += moreButtonsLongClick;
				}
			}
			remove { 
				if (view_holder.contextmenu_more_buttons != null) {
					view_holder.contextmenu_more_buttons.LongClick -= moreButtonsLongClick; 
				}
			}
		}

		/// <summary>
		/// Wrappers created by the long-click event accessors. Each is kept so the matching remove
		/// accessor can detach it.
		/// </summary>
		private EventHandler<global::Android.Views.View.LongClickEventArgs> trackLongClick;
		private EventHandler<global::Android.Views.View.LongClickEventArgs> artistLongClick;
		private EventHandler<global::Android.Views.View.LongClickEventArgs> moreButtonsLongClick;

		#endregion Public Events
		
		#region IPlayerView Implementation

		/// <summary>
		/// This overload does nothing; SetDuration(string) below writes the duration text.
		/// </summary>
		public void SetDuration (string duration, bool isText = false)
		{

		}

		/// <summary>
		/// Icon URI from the last single-track SetTrackInfo. A different URI triggers a background
		/// reset before the new artwork loads.
		/// </summary>
		private Uri last_current_uri;

		public void UpdatePlayerMode (bool remote, string remoteModeText, string becomeMasterButtonText, bool becomeMasterEnabled, bool isLive)
		{
			// Only the first four arguments are forwarded; isLive has no effect in this view.
			UpdateRemoteMode (remote, remoteModeText, becomeMasterButtonText, becomeMasterEnabled);
		}

		/// <summary>
		/// Only a true value changes anything; false leaves the flipper as it was. The left and
		/// right control flippers are shared with voting, more and favorite, so the last call that
		/// selects a child wins.
		/// </summary>
		public void SetShowRepeatButton (bool show)
		{
			if (show)
				view_holder.SetRepeatControlsVisible (true);
		}
		
		public void SetShowShuffleButton (bool show)
		{
			if (show)
				view_holder.SetShuffleControlsVisible (true);
		}
		
		public void SetShowMore (bool showEllipsis)
		{
			if (showEllipsis)
				view_holder.SetMoreControlsVisible (true);
		}
		
		/// <summary>
		/// Changes both the image and Enabled of the more button, unlike SetShowMore, which only
		/// switches the flipper.
		/// </summary>
		public void SetMoreEnabled (bool enabled)
		{
			view_holder.SetMoreControlsEnabled (enabled);
		}
		
		public void SetShowFavorite (bool showFavorite)
		{
			if (showFavorite)
				view_holder.SetFavoriteControlsVisible (true);
		}
		
		public void SetFavoriteEnabled (bool enabled, bool selected = false)
		{
			view_holder.SetFavoriteControlsEnabled (enabled, selected);
		}

		public void ShowFooter ()
		{

		}
		
		public event Action<object, object> PreviousArtworkActionActivated;
		
		public event Action<object, object> NextArtworkActionActivated;

		public event Action<int> SeekFinished;

		public event Action SeekStarted;

		public void SetSwipeForwardEnabled (bool enabled)
		{
			artwork_scroll_view.SetSwipeForwardEnabled (enabled);
		}

		public void SetSwipeBackEnabled (bool enabled)
		{
			artwork_scroll_view.SetSwipeBackwardEnabled (enabled);
		}

		/// <summary>
		/// progress is a fraction scaled to the 0–100 seek bar. For example, 0.257 becomes
		/// Math.Round(25.7) = 26. Math.Round rounds halves to even, so 0.125 gives 12. The elapsed
		/// and duration texts are mirrored onto the handle labels by the holder.
		/// </summary>
		public void SetPosition (string elapsed, string remainingOrDuration, double progress)
		{	
			view_holder.SetSeekBarProgress ((int)Math.Round (progress * 100));
			view_holder.SetCurrentTime (elapsed);
			view_holder.SetDuration (remainingOrDuration);
		}
		
		public void SetDuration (string duration)
		{
			view_holder.SetDuration (duration);
		}

		/// <summary>
		/// Stored even when not drawn, so the seek clamp in SeekPositionChangeListener always has a
		/// current buffer level.
		/// </summary>
		public void SetDownloadProgress (int progress)
		{
			buffer_progress = progress;
			if (show_buffering_progress) {
				view_holder.SetSeekBarSecondaryProgress (buffer_progress);
			}
		}
		
		public void SetStreamQuality (string quality)
		{
			view_holder.SetStreamQuality (quality);
		}
		
		/// <summary>
		/// Chooses the main image from two inputs: play and whether the current source asks for a
		/// stop button. On phones it also chooses a separate handle image.
		/// </summary>
		public void SetPlayPause (bool play)
		{
			int footerResource;
			int playerResource;
			
			// No current source counts as not stoppable.
			var isStoppable = SelbevioPlayerFrontend.CurrentSource != null && SelbevioPlayerFrontend.CurrentSource.ShouldShowStopButton ();
			if (isStoppable) {
				// Show the stop buttons
				playerResource = play ? Resource.Drawable.player_stop_to_play_stop_black : Resource.Drawable.player_play_stop_black;	
			} else {
				// Show the play/pause buttons
				playerResource = play ? Resource.Drawable.player_pause_to_play : Resource.Drawable.player_play_stop_black;	
			}

			// Just use the old resources for phones
			var is_tablet = DeviceHelper.IsTablet;
			// A footer resource of 0 tells SetPlayButtonImageResource to reuse playerResource for
			// the handle button, which is what tablets get.
			footerResource = 0;
			if (!is_tablet) {
				if (isStoppable) {
					// With play false, phones get footer_controls_pause_to_play in both branches;
					// only play true differs between stoppable and non-stoppable sources.
					footerResource = play ? Resource.Drawable.footer_controls_stop_to_play : Resource.Drawable.footer_controls_pause_to_play;
				} else {
					footerResource = play ? Resource.Drawable.footer_controls_play_to_pause : Resource.Drawable.footer_controls_pause_to_play;	
				}
			}

			view_holder.SetPlayButtonImageResource (playerResource, footerResource);
		}

		/// <summary>
		/// Order matters: the background is reset if the icon changed, the texts are updated, the
		/// URI is remembered, and then the artwork load starts with
		/// CurrentTrackArtworkLoadCompleted as its callback. Sending the same icon URI again keeps
		/// the existing blurred background until the load completes.
		/// </summary>
		public void SetTrackInfo (TrackInfo info)
		{
			// System.Uri compares by value here, so two equal URIs built separately do not count
			// as a change.
			if (last_current_uri != info.IconUri) {
				// Just set the background to default stuff until we have a chance to blur
				ResetPlayerBackground ();
			}
			
			SetCurrentArtworkTrackInfo (info);
			
			last_current_uri = info.IconUri;

			// For no source or a LiveRadioStream, the scroll view's remembered URI info is cleared
			// before the single-track load.
			if (SelbevioPlayerFrontend.CurrentSource == null || SelbevioPlayerFrontend.CurrentSource is LiveRadioStream) {
				artwork_scroll_view.ClearLastUriInfo ();
			}

			artwork_scroll_view.SetSingleTrackInfo (info, CurrentTrackArtworkLoadCompleted);
		}

		/// <summary>
		/// The three-track form neither compares nor records last_current_uri and never resets the
		/// background up front; it only updates the texts and starts the artwork load.
		/// </summary>
		public void SetTrackInfo (TrackInfo previous, TrackInfo current, TrackInfo next)
		{
			SetCurrentArtworkTrackInfo (current);
			artwork_scroll_view.SetMulitpleTrackInfo (previous, current, next, CurrentTrackArtworkLoadCompleted);
		}
		
		/// <summary>
		/// Writes track and artist both through the view holder (main and handle labels) and into
		/// the artwork title/subtitle views of the base class, which may be absent.
		/// </summary>
		private void SetCurrentArtworkTrackInfo (TrackInfo info)
		{
			view_holder.SetTrackName (info.TrackName);
			
			if (current_track_artwork_title != null) {
				current_track_artwork_title.Text = info.TrackName;
			}

			view_holder.SetArtistName (info.ArtistName);

			if (current_track_artwork_subtitle != null) {
				current_track_artwork_subtitle.Text = info.ArtistName;
			}
		}

		public void SetSourceName (string sourceName)
		{	
			view_holder.player_handle_holder.SetSourceName (sourceName);
		}
		
		public void SetSourceCreatorName (string creatorName)
		{
			view_holder.player_handle_holder.SetSourceType (creatorName);
		}

		public void SetShouldTruncateSourceMiddle (bool truncateSourceMiddle)
		{
			view_holder.player_handle_holder.SetSourceNameTruncationMiddle (truncateSourceMiddle);
		}

		/// <summary>
		/// The mini artwork may be missing from the handle layout. If present, the image is loaded
		/// at the footer artwork size from dimension resources.
		/// </summary>
		public void SetFooterIconUri (Uri uri)
		{
			var artwork = view_holder.player_handle_holder.footer_artwork_mini;
			if (artwork != null) {
				artwork.LoadUriFromImageStore (uri,
				                               Resources.GetDimensionPixelSize (Resource.Dimension.player_footer_artwork_width),
				                               Resources.GetDimensionPixelSize (Resource.Dimension.player_footer_artwork_height));
			}
		}

		/// <summary>
		/// Callback from the artwork scroll view when the current cover finishes loading. It does
		/// nothing after the view is gone. While an ad is showing it records success and returns;
		/// SetAdVisible(false) replays it. On success it takes the cover bitmap and blurs it off
		/// the main thread. On failure, or when no bitmap is available, it falls back to the
		/// default background.
		/// </summary>
		private void CurrentTrackArtworkLoadCompleted (bool success)
		{
			if (View == null) {
				return;
			}

			// IsAdShowing reads view_holder, which the View check above guards in practice.
			var is_showing_ad = IsAdShowing;
			if (is_showing_ad) {
				Log.Info (TAG, "Current track artwork loaded. Defering background update until ad segment complete");
				// Only a successful load is remembered, so after the ad a failed load leaves the
				// background that was showing.
				background_needs_reset = success;
				return;
			}

			if (success) {
				
				// The blur needs a Bitmap, so any other drawable type is logged with its runtime
				// type and treated like a failure.
				var drawable = artwork_scroll_view.CurrentTrackArtwork.Drawable as BitmapDrawable;
				if (drawable == null) {
					Log.Error (TAG, "CurrentTrackArtworkLoadCompleted invoked with success, but CurentTrackArtwork.Drawable is not BitmapDrawable");
					
					if (artwork_scroll_view.CurrentTrackArtwork.Drawable != null) {
						Log.Error (TAG, "Drawable is {0}", artwork_scroll_view.CurrentTrackArtwork.Drawable.GetType ());
					} else {
						Log.Error (TAG, "Drawable is null");
					}
					
					ResetPlayerBackground ();
					return;
				}
				
				var bitmap = drawable.Bitmap;
				if (bitmap == null) {
					Log.Error (TAG, "CurrentTrackArtworkLoadCompleted invoked with success, but bitmap was null");
					ResetPlayerBackground ();
					return;				
				}
				
				// Before the first layout, the measured size is 0. A blur target of that size
				// would be empty, so the work waits for a global layout pass instead.
				if (View.MeasuredHeight > 0 && View.MeasuredWidth > 0) {
					var blurSize = new Size (View.MeasuredWidth, View.MeasuredHeight);
					// The size is captured now on the main thread, and the lambda only uses the
					// captured values off it.
					Hyena.ThreadAssist.InvokeOffMainThread (() => PerformBlur (bitmap, blurSize));
				} else {
					View.ViewTreeObserver.AddOnGlobalLayoutListener (new GlobalLayoutListener (this, bitmap));
				}
			} else {
				ResetPlayerBackground ();
			}
		}

		/// <summary>
		/// One-shot layout listener that waits until the fragment view has a non-zero size, then
		/// removes itself and starts the blur with that size. If the view or its tree observer is
		/// gone, it returns and stays registered. Layouts that still measure 0 also leave it
		/// registered for the next pass.
		/// </summary>
		private class GlobalLayoutListener : Java.Lang.Object, ViewTreeObserver.IOnGlobalLayoutListener
		{
			private Bitmap bitmap;
			private PlayerFragment fragment;

			public GlobalLayoutListener (PlayerFragment fragment, Bitmap bitmap)
			{
				this.fragment = fragment;
				this.bitmap = bitmap;
			}
			
			public void OnGlobalLayout ()
			{
				if (fragment == null || fragment.View == null || fragment.View.ViewTreeObserver == null) {
					return;
				}
				
				if (fragment.View.MeasuredHeight > 0 && fragment.View.MeasuredWidth > 0) {
					// Removed before the blur is queued, so later layout passes cannot start
					// another blur for the same bitmap.
					fragment.View.ViewTreeObserver.SafeRemoveOnGlobalLayoutListener (this);
				
					var blurSize = new Size (fragment.View.MeasuredWidth, fragment.View.MeasuredHeight);
					ThreadAssist.InvokeOffMainThread (() =>  {
						if (fragment != null) {
							fragment.PerformBlur (bitmap, blurSize);
						}
					});
				}
			}
		}

		/// <summary>
		/// Cross-fades to the default background only when the option resource is on and there is a
		/// current background to fade from, since the transition needs two layers. Otherwise the
		/// resource is set directly.
		/// </summary>
		private void ResetPlayerBackground ()
		{
			if (view_holder == null) {
				return;
			}
			
			if (Resources.GetBoolean (Resource.Boolean.option_cross_fade_artwork) && view_holder.player_content_background.Background != null) {
				CrossFadeBackground (Resources.GetDrawable (Resource.Drawable.default_background));
			} else {
				view_holder.player_content_background.SetBackgroundResource (Resource.Drawable.default_background);
			}
		}

		public event EventHandler<PresetSelectedArgs> PresetClicked;
		
		public event EventHandler MinimumPresetLabelClicked;
		
		public event EventHandler MaximumPresetLabelClicked;
		
		public event EventHandler DurationTimeLabelClicked {
			add { view_holder.AddDurationTimeClickHandler (value); }
			remove { view_holder.RemoveDurationTimeClickHandler (value); }
		}

		public void SetPresetCount (int count)
		{

		}

		public void SetCurrentPresetIndex (int index)
		{

		}

		public void SetPresetLabels (string minLabel, string maxLabel)
		{

		}

		public void SetPresetEnabled (int index, bool enabled)
		{

		}

		public void SetPresetMaxEnabled (bool enabled)
		{

		}

		public void SetPresetMinEnabled (bool enabled)
		{

		}

		public void SetPresetControlVisible (bool visible)
		{

		}

		public void SetScrubbingEnabled (bool enabled)
		{
			is_seekbar_interactive = enabled;
			UpdateSeekBar ();
		}

		public void SetPreviousEnabled (bool enabled, bool sendTapEvents)
		{
			view_holder.SetPrevEnabled (enabled, sendTapEvents);
		}
		
		public void SetNextEnabled (bool enabled, bool sendTapEvents)
		{
			view_holder.SetNextEnabled (enabled, sendTapEvents);
		}

		public void SetShowCastButton (bool show)
		{			
			view_holder.SetChromecastButtonVisible (show);
		}
		
		public void SetCastActive (bool active)
		{
			
		}
		
		public event EventHandler CastClicked;

		private bool is_showing_station_catalog;
		public void SetShowStationCatalogButton (bool show)
		{
			is_showing_station_catalog = show;
			
			var resource = show ? Resource.Drawable.player_collapse_nostripe : Resource.Drawable.player_menu_collapse_nostripe;
			view_holder.player_handle_holder.header_menu_button.SetImageResource (resource);
		}
		
		public void SetHasUnreadNotifications (bool hasUnreadNotifications)
		{
		}

		public void SetAdUpgradeButtonVisibility (bool isHidden)
		{
			view_holder.ad_upgrade_text_view.SetBoolAsViewState (!isHidden, ViewStates.Gone);
			view_holder.ad_interruption_text_view.SetBoolAsViewState (!isHidden, ViewStates.Gone);
		}
		
		public void UpdatePlayerListVisibility ()
		{
			
		}

		#endregion IPlayerView Implementation
		
		/// <summary>
		/// Runs off the main thread and returns early if the fragment is no longer added. It blurs
		/// the cover to the view's size and tints it darker. It paints the reflection image over
		/// the lower half and posts the result to the content background.
		/// </summary>
		private void PerformBlur (Bitmap bitmap, Size blurSize)
		{
			ThreadAssist.AssertNotInMainThread ();
			
			if (!IsAdded) {
				return;
			}

			// If the blur returns null, the default background is decoded as a mutable bitmap. It
			// must be mutable because a Canvas is drawn onto it below.
			var blurredImage = BitmapUtil.GetWestinghouseBlur (bitmap, blurSize);
			if (blurredImage == null) {
				blurredImage = BitmapFactory.DecodeResource (Resources, Resource.Drawable.default_background, new BitmapFactory.Options { InMutable = true });
			}
			// The drawable wraps the same bitmap that the canvas draws on afterwards, so the
			// reflection painted below appears in the drawable. The tint color is applied with
			// PorterDuff Darken.
			var darkenedDrawable = new BitmapDrawable (blurredImage);
			var tintColor = Resources.GetColor (Resource.Color.player_artwork_color_filter);
			darkenedDrawable.SetColorFilter (tintColor, PorterDuff.Mode.Darken);
			var canvas = new Canvas (blurredImage);
										
			var reflection = BitmapFactory.DecodeResource (Resources, Resource.Drawable.player_reflection);
			// Covers the bottom half of the bitmap. For a 1080×1920 result, the rect is (0, 960,
			// 1080, 1920), and the reflection is stretched into it.
			var point = new Rect (0, canvas.Height/2, canvas.Width, canvas.Height);
			canvas.DrawBitmap (reflection, null, point, new Paint (PaintFlags.AntiAlias));

			// View changes happen on the main thread. The null check covers a view destroyed while
			// the blur was running.
			ThreadAssist.ProxyToMain (() => {
				if (view_holder == null) {
					return;
				}
				
				if (Resources.GetBoolean (Resource.Boolean.option_cross_fade_artwork) && view_holder.player_content_background.Background != null) {
					CrossFadeBackground (darkenedDrawable);
				}
				else {
					view_holder.player_content_background.SetBackgroundDrawable (darkenedDrawable);
				}
			});
		}
		
		/// <summary>
		/// Builds a two-layer TransitionDrawable from the current background to the new drawable.
		/// CrossFadeEnabled makes the old layer fade out rather than stay under the new one. The
		/// transition lasts the platform's short animation time.
		/// </summary>
		private void CrossFadeBackground (Drawable newDrawable)
		{
			var layers = new [] {
				view_holder.player_content_background.Background,
				newDrawable
			};
			
			var crossFaded = new TransitionDrawable (layers) { CrossFadeEnabled = true };
			ThreadAssist.ProxyToMain (() => {
				if (view_holder == null) {
					return;
				}
				
				view_holder.player_content_background.SetBackgroundDrawable (crossFaded);
				crossFaded.StartTransition (Resources.GetInteger (global::Android.Resource.Integer.ConfigShortAnimTime));
			});
		}
		
		public void SetShuffleState (bool is_shuffle)
		{
			// The shuffle image depends only on the flag; the click handling stays with
			// ShuffleClicked subscribers.
			var resourceId = is_shuffle ? Resource.Drawable.player_buttons_shuffle : Resource.Drawable.player_buttons_shuffle_black;
			view_holder.shuffle_button.SetImageDrawable (Resources.GetDrawable (resourceId));
		}

		public void SetRepeatModeState (RepeatMode repeatMode)
		{
			// Starts at the "none" image, so a RepeatMode value not matched by the switch shows
			// the same image as None.
			var imageResource = Resource.Drawable.player_repeat_none_black;
			
			switch (repeatMode) {
			case RepeatMode.None:
				imageResource = Resource.Drawable.player_repeat_none_black;
				break;

			case RepeatMode.One:
				imageResource = Resource.Drawable.player_repeat_one;
				break;
				
			case RepeatMode.All:
				imageResource = Resource.Drawable.player_repeat_all;
				break;
			}
			view_holder.repeat_mode_button.SetImageDrawable (Resources.GetDrawable (imageResource));
		}
		
		/// <summary>
		/// Kept on the fragment rather than the view, so it survives view recreation. OnViewCreated
		/// uses it to restore the up-vote image and reports it through PlayerCreated.
		/// </summary>
		private bool is_thumbed_up;
		
		public void ResetInternalThumbState ()
		{
			is_thumbed_up = false;
		}
		
		/// <summary>
		/// With initial true only the images change; the remembered up-vote state is left alone.
		/// </summary>
		public void SetThumbState (bool isThumbedDown, bool isThumbedUp, bool initial = false)
		{
			if (!initial) {
				is_thumbed_up = isThumbedUp;
			}
			view_holder.SetVotingControlsState (isThumbedDown, isThumbedUp);
		}
		
		public event EventHandler<PlayerCreatedEventArgs> PlayerCreated;
		
		/// <summary>
		/// Runs after CreateView, so view_holder exists. The down-vote is always shown as cleared
		/// here; only the remembered up-vote is restored before PlayerCreated is raised with it.
		/// </summary>
		public override void OnViewCreated (View view, Bundle savedInstanceState)
		{
			base.OnViewCreated (view, savedInstanceState);
			view_holder.SetVotingControlsState (false, is_thumbed_up);

			var handler = PlayerCreated;
			if (handler != null) {
				handler (this, new PlayerCreatedEventArgs (is_thumbed_up));
			}
		}
		
		public void SetShowThumbs (bool showThumbs)
		{
			// For a LiveRadioStream source the flippers are left as they are, whatever showThumbs
			// says.
			if (SelbevioPlayerFrontend.CurrentSource == null || !(SelbevioPlayerFrontend.CurrentSource is LiveRadioStream)) {
				view_holder.SetVotingControlsVisible (showThumbs);
			}
		}
		
		public void SetPreviousTrackBadgeState (SourceBadgeState state)
		{
			artwork_scroll_view.SetPrevTrackArtworkBadgeState (state);
		}

		public void SetNextTrackBadgeState (SourceBadgeState state)
		{
			artwork_scroll_view.SetNextTrackArtworkBadgeState (state);
		}

		public void SetCurrentTrackBadgeState (SourceBadgeState state)
		{
			artwork_scroll_view.SetCurrentTrackArtworkBadgeState (state);
		}
		
		public void SetShowAutoplayToggle (bool showAutoplay)
		{
			// Adapter belongs to the base list fragment and is null until the list has been set
			// up, in which case the request is dropped.
			if (Adapter != null) {
				Adapter.ShowAutoPlayFooter = showAutoplay;
			}
		}

		public void ResetScrollPosition ()
		{
			
		}

		/// <summary>
		/// The buffering switcher is updated on both the main and handle views. The seek bar is
		/// toggled only when scrubbing is allowed; otherwise UpdateSeekBar has already disabled it.
		/// </summary>
		public void SetBufferingState (bool isBuffering)
		{
			view_holder.UpdateBufferingState (isBuffering);
			if (is_seekbar_interactive) {
				view_holder.SetSeekBarEnabled (!isBuffering);
			}
		}
		
		public void SetShuffleRepeatEnabled (bool enabled)
		{
			view_holder.shuffle_button.Enabled = enabled;
			view_holder.repeat_mode_button.Enabled = enabled;
		}

		/// <summary>
		/// Switches the controls between local and remote playback. In remote mode, the seek bar is
		/// hidden but keeps its space, the time and quality labels are removed from layout, and the
		/// become-master button shows the given text. becomeMasterEnabled controls that button's
		/// indicator image and Enabled. The handle gets the shield image, and the seek bar state is
		/// recomputed last.
		/// </summary>
		private void UpdateRemoteMode (bool remote, string remoteModeText, string becomeMasterButtonText, bool becomeMasterEnabled)
		{
			// KINDA HACK!
			// On >= Ice Cream sandwich, there's this default debug drawable under the new footer
			// and when we toggle visibility of that shield, it messes up layouts. 
			// it's hidden behind the background but still, it's weird.
			if (DeviceHelper.IsIceCreamSandwichOrHigher) {
				(view_holder.player_controls_shield_image.Parent as global::Android.Views.ViewGroup).LayoutTransition.SetAnimateParentHierarchy(false);
			}

			if (remote) {
				view_holder.SetSeekBarVisibility (ViewStates.Invisible);
				view_holder.UpdateTimeVisibility (ViewStates.Gone);
				view_holder.UpdateStreamQualityVisibility (ViewStates.Gone);
				view_holder.become_master_button.Visibility = ViewStates.Visible;
				view_holder.become_master_button.Text = becomeMasterButtonText;
			} else {
				view_holder.SetSeekBarVisibility (ViewStates.Visible);
				view_holder.UpdateTimeVisibility (ViewStates.Visible);
				view_holder.UpdateStreamQualityVisibility (ViewStates.Visible);
				view_holder.become_master_button.Visibility = ViewStates.Invisible;
			}
			if (!becomeMasterEnabled) {
				view_holder.become_master_button.SetCompoundDrawables (null, null, null, null);
			} else {
				// Passing 0 for the top, right and bottom drawables leaves those sides empty, so
				// only the left indicator is drawn.
				view_holder.become_master_button.SetCompoundDrawablesWithIntrinsicBounds (Resource.Drawable.player_queue_jump_indicator, default (int), default (int), default (int));
			}
			view_holder.become_master_button.Enabled = becomeMasterEnabled;	

			view_holder.player_controls_shield_image.Visibility = remote ? ViewStates.Visible : ViewStates.Gone;
			
			// InSampleSize 4 decodes at a quarter of the width and height. For example, a 400×80
			// image becomes 100×20, which is then tiled horizontally across the footer controls.
			var styleOptions = new BitmapFactory.Options { InSampleSize = 4 };
			var shieldResource = remote ? Resource.Drawable.player_controls_shield_orange : Resource.Drawable.player_reflection;
			var shieldDrawable = new BitmapDrawable (BitmapFactory.DecodeResource (Resources, shieldResource, styleOptions));
			shieldDrawable.TileModeX = Shader.TileMode.Repeat;
			view_holder.player_handle_holder.UpdateRemote (remote, remoteModeText, becomeMasterEnabled, shieldDrawable);

			// Remote mode does not disable seeking by itself; the seek bar stays enabled only if
			// the player can seek and scrubbing was allowed.
			UpdateSeekBar ();
		}
		
		/// <summary>
		/// The seek bar is interactive only when the player reports it can seek and
		/// SetScrubbingEnabled(true) was called; each such call installs a new listener on both
		/// seek bars. Otherwise an empty BitmapDrawable replaces the thumb, so none is drawn, and
		/// both seek bars are disabled.
		/// </summary>
		private void UpdateSeekBar ()
		{			
			if (SelbevioPlayerFrontend.CanSeek && is_seekbar_interactive) {
				var thumb = Resources.GetDrawable (Resource.Drawable.player_slipthumb);
				thumb.Bounds = new Rect (0, 0, thumb.IntrinsicWidth, thumb.IntrinsicHeight);
				
				// Converts the thumb's pixel width to density-independent units by dividing by
				// dpi/160. For example, a 48 px thumb at 320 dpi gives 48 / 2.0 = 24, so the
				// offset is 12.
				var width = (int)Math.Round (thumb.IntrinsicWidth / ((int)Resources.DisplayMetrics.DensityDpi / 160.0));
				view_holder.SetSeekBarThumbOffset (width / 2);
				view_holder.SetSeekBarThumb (thumb);

				view_holder.SetSeekBarOnChangeListener (new SeekPositionChangeListener (this));
				view_holder.SetSeekBarEnabled (true);
			} else {
				view_holder.SetSeekBarThumb (new BitmapDrawable ());
				view_holder.SetSeekBarEnabled (false);
			}
		}
		
		/// <summary>
		/// Listener shared by the main and handle seek bars. It keeps a reference to the fragment
		/// to read its buffer level, its seek events and the playback duration.
		/// </summary>
		private class SeekPositionChangeListener : Java.Lang.Object, SeekBar.IOnSeekBarChangeListener
		{
			private PlayerFragment fragment;
			
			public SeekPositionChangeListener (PlayerFragment fragment)
			{
				this.fragment = fragment;
			}
			
			public void OnProgressChanged (SeekBar seekBar, int progress, bool fromUser)
			{
				// Programmatic changes are ignored. This includes the clamp below, because setting
				// Progress from code reports fromUser as false.
				if (!fromUser) {
					return;
				}
				
				// This works around an issue on the nexus 7, where dragging past the buffer will actually result in playback
				// continuing at the buffer location.  Due to the way the previous player used to play to the end of the buffered
				// portion, it was never an issue.  Now that we are playing only what's buffered, there were reports like SELBEVIO-6689
				if (DeviceHelper.DeviceCannotSeekPastBuffer && progress > fragment.buffer_progress) {
					Log.Warning (TAG, "Device cannot seek past buffer, clamping seek position to buffer position");
					seekBar.Progress = fragment.buffer_progress;
				}
			}
			
			public void OnStartTrackingTouch (SeekBar seekBar)
			{
				// The delegate is copied to a local so it cannot become null between the check and
				// the call.
				var action = fragment.SeekStarted;
				if (action != null) {
					action ();
				}
			}
			
			public void OnStopTrackingTouch (SeekBar seekBar)
			{
				var action = fragment.SeekFinished;
				if (action != null) {
					// Uses the bar's progress at release, after any clamp, as a percentage of the
					// total duration. For example, 42 on a 200,000 ms track gives 200000 × 0.42 =
					// 84,000 ms.
					var position = (int)(fragment.playback_control_proxy.Duration.TotalMilliseconds * (seekBar.Progress / 100.0));
					action (position);
				}
			}
		}
		
		#region Ads
		
		public event EventHandler AdActivated {
			add { view_holder.ad_artwork_image.Click += value; }
			remove { view_holder.ad_artwork_image.Click -= value; }
		}
		
		public event EventHandler AdsUpgradeNowActivated {
			add { view_holder.ad_upgrade_text_view.Click += value; }
			remove { view_holder.ad_upgrade_text_view.Click -= value; }
		}

		public event EventHandler AdBannerDisplayed {
			add { view_holder.ad_artwork_image.ImageLoaded += value; }
			remove { view_holder.ad_artwork_image.ImageLoaded -= value; }
		}

		public event EventHandler AdIFrameActivated {
			add { view_holder.ad_iframe_webview.Click += value; }
			remove { view_holder.ad_iframe_webview.Click -= value; }
		}

		private bool IsAdShowing {
			// Child 1 of the list container holds the ad; child 0 holds the normal player list.
			get { return view_holder.player_list_container.DisplayedChild == 1; }
		}
		
		/// <summary>
		/// Set when the cover finished loading while an ad was showing; cleared when
		/// SetAdVisible(false) replays the background update.
		/// </summary>
		private bool background_needs_reset;
		/// <summary>
		/// False until SetScrubbingEnabled(true). Read by UpdateSeekBar and SetBufferingState.
		/// </summary>
		private bool is_seekbar_interactive;
		
		/// <summary>
		/// Switches every ad-dependent view together: the list container, the header text switcher,
		/// the header menu button and mini artwork (hidden but keeping their space), and the base
		/// presets flipper when present. While visible, the footer remote-mode flipper shows child
		/// 2; hiding the ad does not change that flipper back.
		/// </summary>
		public void SetAdVisible (bool visible)
		{
			view_holder.player_list_container.DisplayedChild = visible ? 1 : 0;
			
			view_holder.player_handle_holder.player_header_text_switcher.DisplayedChild = visible ? 1 : 0;
			view_holder.player_handle_holder.header_menu_button.SetBoolAsViewState (!visible, ViewStates.Invisible);
			
			if (track_info_presets_flipper != null) {
				track_info_presets_flipper.DisplayedChild = visible ? 1 : 0;
			}
			if (view_holder.player_handle_holder.footer_artwork_mini != null) {
				view_holder.player_handle_holder.footer_artwork_mini.SetBoolAsViewState (!visible, ViewStates.Invisible);
			}
			if (visible) {
				view_holder.player_handle_holder.footer_remote_mode_flipper.DisplayedChild = 2;
			} else {
				view_holder.ad_artwork_image.SetImageDrawable (null);
				if (background_needs_reset) {
					background_needs_reset = false;
					
					// Replays with success, so the blur uses whatever artwork the scroll view
					// holds now, not the artwork from when the deferred load finished.
					CurrentTrackArtworkLoadCompleted (true);
				}
			}
		}

		/// <summary>
		/// Switches the ad area to image mode. The old image is cleared first so the previous ad is
		/// not shown while the new one loads, and the loader background is set until then.
		/// </summary>
		public void SetAdImageUri (Uri imageUri)
		{			
			view_holder.ad_iframe_webview.Visibility = ViewStates.Gone;
			view_holder.ad_artwork_image.Visibility = ViewStates.Visible;
			
			view_holder.ad_artwork_image.SetImageDrawable (null);

			view_holder.player_content_background.SetBackgroundResource (Resource.Drawable.p_blurred_loader_dark);
			view_holder.ad_artwork_image.LoadUriFromWeb (imageUri);
		}

		/// <summary>
		/// Replaced with a new client on every new iframe URL. DestroyView detaches the navigation
		/// handler of the current one.
		/// </summary>
		private A2XWebViewClient web_client;
		/// <summary>
		/// Last iframe URL loaded; the same URL is skipped unless a configuration change happened
		/// since.
		/// </summary>
		private string iframe_url;

		public void SetAdIFrameURL (string iframeURL)
		{
			if (iframeURL.Equals (iframe_url) && !OrientationChange) {
				return;
			}

			// Consumes the configuration-change flag, so the next call with this URL is skipped
			// again.
			OrientationChange = false;
			iframe_url = iframeURL;
			view_holder.player_content_background.SetBackgroundResource (Resource.Drawable.p_blurred_loader_dark);
			
			view_holder.ad_artwork_image.SetImageDrawable (null);
			view_holder.ad_artwork_image.Visibility = ViewStates.Gone;
			
			view_holder.ad_iframe_webview.Visibility = ViewStates.Visible;		
			// JavaScript is enabled so the iframe ad content can run inside the WebView.
			view_holder.ad_iframe_webview.Settings.JavaScriptEnabled = true;
			web_client = new A2XWebViewClient ();
			view_holder.ad_iframe_webview.SetWebViewClient (web_client);
			web_client.DidNavigate += HandleDidNavigate;
			// The URL is HTML-encoded before it is placed in the src attribute, so quotes or
			// ampersands in it cannot end the attribute early. The iframe has a fixed 300×250 size
			// with no margins or scrolling.
			var unit = global::Android.Text.TextUtils.HtmlEncode (iframeURL);
			view_holder.ad_iframe_webview.LoadData ("<html style=\"margin:0; padding:0;\"><body style=\"margin:0; padding:0;\"><iframe src=\"" + unit + 
			                          "\" width=\"300\" height=\"250\" marginwidth=\"0\" marginheight=\"0\" frameborder=\"0\" scrolling=\"no\"></iframe></body></html>",
			                        "text/html",
			                        "utf-8");
		}
		
		/// <summary>
		/// Detects a click-through: after a touch, the first request the WebView makes is reported
		/// once through DidNavigate. The request itself is not altered; the base result is always
		/// returned.
		/// </summary>
		private class A2XWebViewClient : WebViewClient
		{
			private bool touched;
			private bool opened;
			
			public event EventHandler<WebClientEventArgs> DidNavigate;
			
			public A2XWebViewClient () : base ()
			{

			}

			public override WebResourceResponse ShouldInterceptRequest (WebView view, string url)
			{
				// The flags change only when a handler is attached, so a touch stays pending until
				// one exists. After a report, opened blocks further reports until the next touch.
				if (touched && !opened) {
					var handler = DidNavigate;
					if (handler != null) {
						handler (this, new WebClientEventArgs (view, url));
						opened = true;
						touched = false;
					}
				}

				return base.ShouldInterceptRequest(view, url);
			}

			/// <summary>
			/// Called with true on each touch. Clearing opened lets every new touch produce one
			/// more report.
			/// </summary>
			public void SetTouched (bool touched)
			{
				this.touched = touched;
				this.opened = false;
			}
		}
		
		/// <summary>
		/// Carries the WebView and the intercepted URL from the web client to HandleDidNavigate.
		/// </summary>
		public class WebClientEventArgs : EventArgs
		{
			public WebClientEventArgs (WebView webView, string url)
			{
				WebView = webView;
				Url = url;
			}

			public string Url { get; private set; }
			public WebView WebView { get; private set; }
		}
		
		/// <summary>
		/// The ad's click-through, reported off the UI thread, opens its target outside the app.
		/// </summary>
		private void HandleDidNavigate (object sender, WebClientEventArgs e)
		{
			// The URL is parsed as a System.Uri and opened on the main thread.
			ThreadAssist.ProxyToMain (() => NavigationManager.NavigateToExternalUri (new Uri (e.Url)));
		}

		private void HandleTouch (object sender, View.TouchEventArgs e)
		{
			web_client.SetTouched (true);
			// Leaving Handled false lets the WebView still process the touch, so the iframe
			// receives the tap.
			e.Handled = false;
		}		
		
		public void SetThumbsEnabled (bool enabled)
		{
			// Only the alpha changes, 1.0 or 0.2; the vote buttons keep receiving clicks.
			view_holder.SetVotingControlsEnabled (enabled);
		}
		
		#endregion Ads
		
		#region PlayerFragmentViewHolder
		
		/// <summary>
		/// Looks up the main player widgets once from the inflated view and gives the fragment
		/// setters that update the main widget. Most setters also update the handle's copy, which
		/// may be null when the handle layout lacks it. The main time labels, seek bar, buttons and
		/// cast button are assumed present; the song-info texts, flippers and vote/more/favorite
		/// buttons are checked.
		/// </summary>
		private class PlayerFragmentViewHolder
		{
			public ViewGroup player_content_background;
			public ImageView player_controls_shield_image;
			
			private ImageButton play_button;
			private ImageButton next_button;
			private ImageButton prev_button;
			private ViewSwitcher track_buffering_switcher;
			
			private TextView current_time_text;
			private TextView duration_time_text;
			private TextView stream_quality_text;
			private SeekBar seek_bar;

			public ImageButton shuffle_button;
			public ImageButton repeat_mode_button;
			public TextView track_name_songinfo_text;
			public TextView artist_name_songinfo_text;
			public ImageView contextmenu_more_buttons;
			
			public Button become_master_button;
			public MediaRouteButton chromecast_button;
			
			public PlayerHandleViewHolder player_handle_holder;

			private ViewFlipper left_control_flipper;
			public ImageButton vote_up_button;

			private ViewFlipper right_control_flipper;
			public ImageButton vote_down_button;
			public ImageButton more_button;
			public ImageButton favorite_button;
			public ViewSwitcher player_list_container;
			
			public AsyncImageView ad_artwork_image;
			public WebView ad_iframe_webview;
			public TextView ad_upgrade_text_view;
			public TextView ad_interruption_text_view;
			
			public PlayerFragmentViewHolder (View view)
			{
				player_handle_holder = new PlayerHandleViewHolder (view);
				
				player_content_background = view.FindViewById<ViewGroup> (Resource.Id.player_content);
				player_controls_shield_image = view.FindViewById<ImageView> (Resource.Id.player_controls_shield_image);
				
				play_button = view.FindViewById<ImageButton> (Resource.Id.player_button_play);
				next_button = view.FindViewById<ImageButton> (Resource.Id.player_button_next);
				prev_button = view.FindViewById<ImageButton> (Resource.Id.player_button_prev);
				track_buffering_switcher = view.FindViewById<ViewSwitcher> (Resource.Id.player_track_buffering_switcher);
				
				current_time_text = view.FindViewById<TextView> (Resource.Id.player_header_current_time_text);
				duration_time_text = view.FindViewById<TextView> (Resource.Id.player_header_duration_time_text);
				stream_quality_text = view.FindViewById<TextView> (Resource.Id.player_stream_quality_text);
				seek_bar = view.FindViewById<SeekBar> (Resource.Id.player_seekbar);

				shuffle_button = view.FindViewById<ImageButton> (Resource.Id.player_button_shuffle);
				repeat_mode_button = view.FindViewById<ImageButton> (Resource.Id.player_button_repeat);				
				track_name_songinfo_text = view.FindViewById<TextView> (Resource.Id.player_track_name);
				
				artist_name_songinfo_text = view.FindViewById<TextView> (Resource.Id.player_artist_name);
				contextmenu_more_buttons = view.FindViewById<ImageView> (Resource.Id.contextmenu_more_buttons);
				become_master_button = view.FindViewById<Button> (Resource.Id.player_remote_become_master_button);
				
				chromecast_button = view.FindViewById<MediaRouteButton> (Resource.Id.player_chromecast_button);
				// The button uses a shared dialog factory; the handle's cast button gets the same
				// one in its own constructor.
				chromecast_button.DialogFactory = SelbevioMediaRouteDialogFactory.Default;
				
				// The route selector is copied to the main cast button, and to the handle's if it
				// exists, only when the registered connect session is an AndroidChromecastSession
				// with a selector.
				var connectSession = Syroza.Selbevio.ImplementationContainer<IConnectSession>.Implementation as AndroidChromecastSession;
				if (connectSession != null && connectSession.RouteSelector != null) {
					chromecast_button.RouteSelector = connectSession.RouteSelector;
					if (player_handle_holder.chromecast_button != null) {
						player_handle_holder.chromecast_button.RouteSelector = connectSession.RouteSelector;
					}
				}
				
				// Control Buffers Left
				left_control_flipper = view.FindViewById<ViewFlipper> (Resource.Id.left_player_control_flipper);
				vote_up_button = view.FindViewById<ImageButton> (Resource.Id.player_button_vote_up);

				// Control Buffers Right
				right_control_flipper = view.FindViewById<ViewFlipper> (Resource.Id.right_player_control_flipper);
				vote_down_button = view.FindViewById<ImageButton> (Resource.Id.player_button_vote_down);
				
				more_button = view.FindViewById<ImageButton> (Resource.Id.left_player_control_flipper_more_button);
				favorite_button = view.FindViewById<ImageButton> (Resource.Id.right_player_control_flipper_favorite_button);
								
				player_list_container = view.FindViewById<ViewSwitcher>(Resource.Id.player_list_container);
				
				ad_iframe_webview = view.FindViewById<WebView>(Resource.Id.ad_iframe_webview);
				ad_artwork_image = view.FindViewById<AsyncImageView>(Resource.Id.ad_image);
				ad_upgrade_text_view = view.FindViewById<TextView>(Resource.Id.upgrade_now_text);
				ad_interruption_text_view = view.FindViewById<TextView>(Resource.Id.ad_interruption_text);
				
				// Both time labels get the measured width of "0:00:00", so they keep a fixed width
				// as the text changes, for example from "9:59" to "10:00". The handle's time
				// labels get the same width when present.
				var sampleTime = "0:00:00";
				var sampleTimeWidth = (int)current_time_text.Paint.MeasureText (sampleTime);
				current_time_text.SetWidth (sampleTimeWidth);
				duration_time_text.SetWidth (sampleTimeWidth);
				
				if (player_handle_holder.current_time_text != null) {					
					player_handle_holder.current_time_text.SetWidth (sampleTimeWidth);
				}
				if (player_handle_holder.duration_time_text != null) {
					player_handle_holder.duration_time_text.SetWidth (sampleTimeWidth);
				}
			}
			
			public void SetArtistName (string name)
			{
				player_handle_holder.SetArtistName (name);
	
				if (artist_name_songinfo_text != null) {
					artist_name_songinfo_text.Text = name;
				}
			}
			
			public void SetTrackName (string name)
			{
				player_handle_holder.SetTrackName (name);
	
				if (track_name_songinfo_text != null) {
					track_name_songinfo_text.Text = name;
				}
			}
			
			/// <summary>
			/// Each seek bar setter below writes the main seek bar and repeats the write on the
			/// handle's seek bar when the handle layout has one.
			/// </summary>
			public void SetSeekBarProgress (int progress)
			{
				seek_bar.Progress = progress;
				if (player_handle_holder.seek_bar != null) {
					player_handle_holder.seek_bar.Progress = progress;
				}
			}
			
			public void SetSeekBarSecondaryProgress (int progress)
			{
				seek_bar.SecondaryProgress = progress;
				if (player_handle_holder.seek_bar != null) {
					player_handle_holder.seek_bar.SecondaryProgress = progress;
				}
			}
			
			public void SetSeekBarOnChangeListener (SeekBar.IOnSeekBarChangeListener listener)
			{
				seek_bar.SetOnSeekBarChangeListener (listener);
				if (player_handle_holder.seek_bar != null) {
					player_handle_holder.seek_bar.SetOnSeekBarChangeListener (listener);
				}
			}
			
			public void SetSeekBarThumbOffset (int offset)
			{
				seek_bar.ThumbOffset = offset;
				if (player_handle_holder.seek_bar != null) {
					player_handle_holder.seek_bar.ThumbOffset = offset;
				}
			}

			public void SetSeekBarThumb (Drawable drawable)
			{
				seek_bar.SetThumb (drawable);
				if (player_handle_holder.seek_bar != null) {
					player_handle_holder.seek_bar.SetThumb (drawable);
				}
			}
			
			public void SetSeekBarVisibility (ViewStates visibility)
			{
				seek_bar.Visibility = visibility;
				if (player_handle_holder.seek_bar != null) {
					player_handle_holder.seek_bar.Visibility = visibility;
				}
			}
			
			public void SetSeekBarEnabled (bool enabled)
			{
				seek_bar.Enabled = enabled;
				if (player_handle_holder.seek_bar != null) {
					player_handle_holder.seek_bar.Enabled = enabled;
				}
			}

			public void SetCurrentTime (string time)
			{
				current_time_text.Text = time;
				if (player_handle_holder.current_time_text != null) {
					player_handle_holder.current_time_text.Text = time;
				}
			}
			
			public void SetDuration (string time)
			{
				duration_time_text.Text = time;
				if (player_handle_holder.duration_time_text != null) {
					player_handle_holder.duration_time_text.Text = time;
				}
			}
			
			public void SetStreamQuality (string quality)
			{
				if (stream_quality_text != null) {
					stream_quality_text.Text = quality;
				}
				if (player_handle_holder.stream_quality_text != null) {
					player_handle_holder.stream_quality_text.Text = quality;
				}
				
			}
			
			/// <summary>
			/// Affects only the main panel's buffering switcher and duration label; the handle's
			/// time views are left as they are.
			/// </summary>
			public void UpdateTimeVisibility (ViewStates state)
			{
				track_buffering_switcher.Visibility = state;
				duration_time_text.Visibility = state;
			}
			
			public void UpdateStreamQualityVisibility (ViewStates state)
			{
				if (stream_quality_text != null) {
					// The quality label shows the requested state only for users with advanced
					// settings; for everyone else it is Gone whatever state is passed.
					stream_quality_text.Visibility = (Session.CurrentUser != null && Session.CurrentUser.HasAdvancedSettings) ? state : ViewStates.Gone;
				}
			}

			public void UpdateBufferingState (bool isBuffering)
			{
				// Child 0 is shown while buffering and child 1 otherwise, on both the main
				// switcher and the handle's.
				track_buffering_switcher.DisplayedChild = isBuffering ? 0 : 1;
				
				if (player_handle_holder.buffering_switcher != null) {
					player_handle_holder.buffering_switcher.DisplayedChild = isBuffering ? 0 : 1;
				}
			}
			
			public void AddNextClickHandler (EventHandler handler)
			{
				next_button.Click += handler;
				if (player_handle_holder.next_button != null) {
					player_handle_holder.next_button.Click += handler;
				}
			}
			
			public void RemoveNextClickHandler (EventHandler handler)
			{
				next_button.Click -= handler;
				if (player_handle_holder.next_button != null) {
					player_handle_holder.next_button.Click -= handler;
				}
			}
			
			/// <summary>
			/// The alpha (1.0 enabled, 0.2 disabled) goes to both next buttons, but Enabled follows
			/// sendTapEvents and is set on the main button only. A dimmed button can therefore
			/// still send taps when sendTapEvents is true.
			/// </summary>
			public void SetNextEnabled (bool enabled, bool sendTapEvents)
			{
				var alpha = enabled ? 1.0f : 0.2f;
				
				next_button.ChangeAlpha (alpha);
				if (player_handle_holder.next_button != null) {
					player_handle_holder.next_button.ChangeAlpha (alpha);
				}
				next_button.Enabled = sendTapEvents;
			}
			
			public void SetPrevEnabled (bool enabled, bool sendTapEvents)
			{
				var alpha = enabled ? 1.0f : 0.2f;
				
				prev_button.ChangeAlpha (alpha);
				if (player_handle_holder.prev_button != null) {
					player_handle_holder.prev_button.ChangeAlpha (alpha);
				}
				prev_button.Enabled = sendTapEvents;
			}
			
			public void AddPrevClickHandler (EventHandler handler)
			{
				prev_button.Click += handler;
				if (player_handle_holder.prev_button != null) {
					player_handle_holder.prev_button.Click += handler;
				}
			}
			
			public void RemovePrevClickHandler (EventHandler handler)
			{
				prev_button.Click -= handler;
				if (player_handle_holder.prev_button != null) {
					player_handle_holder.prev_button.Click -= handler;
				}
			}
			
			public void AddPlayClickHandler (EventHandler handler)
			{
				play_button.Click += handler;
				if (player_handle_holder.play_button != null) {
					player_handle_holder.play_button.Click += handler;
				}
			}
			
			public void RemovePlayClickHandler (EventHandler handler)
			{
				play_button.Click -= handler;
				if (player_handle_holder.play_button != null) {
					player_handle_holder.play_button.Click -= handler;
				}
			}
			
			public void AddDurationTimeClickHandler (EventHandler handler)
			{
				duration_time_text.Click += handler;
				if (player_handle_holder.duration_time_text != null) {
					player_handle_holder.duration_time_text.Click += handler;
				}
			}
			
			public void RemoveDurationTimeClickHandler (EventHandler handler)
			{
				duration_time_text.Click -= handler;
				if (player_handle_holder.duration_time_text != null) {
					player_handle_holder.duration_time_text.Click -= handler;
				}
			}
			
			/// <summary>
			/// A footer resource of 0 makes the handle's play button reuse the main resource.
			/// </summary>
			public void SetPlayButtonImageResource (int resource, int footerResource = 0)
			{
				play_button.SetImageResource (resource);
				if (player_handle_holder.play_button != null) {
					player_handle_holder.play_button.SetImageResource (footerResource == 0 ? resource : footerResource);
				}
			}
			
			/// <summary>
			/// The flippers' children are used as follows: 0 shows shuffle (left) and repeat
			/// (right), 1 shows the vote buttons on both, and 2 shows more (left) and favorite
			/// (right). Showing one group hides the others. Voting is changed only when both
			/// flippers exist, and hiding it falls back to child 0.
			/// </summary>
			public void SetVotingControlsVisible (bool visible)
			{
				if (left_control_flipper != null && right_control_flipper != null) {
					var element = visible ? 1 : 0;
					left_control_flipper.DisplayedChild = element;
					right_control_flipper.DisplayedChild = element;
				}
			}
			
			public void SetMoreControlsVisible (bool visible)
			{
				if (left_control_flipper != null) {
					var element = visible ? 2 : 0;
					left_control_flipper.DisplayedChild = element;
				}
			}
			
			public void SetFavoriteControlsVisible (bool visible)
			{
				if (right_control_flipper != null) {
					var element = visible ? 2 : 0;
					right_control_flipper.DisplayedChild = element;
				}
			}
			
			/// <summary>
			/// Passing false selects child 1, which is the voting child on the left flipper, not an
			/// empty state.
			/// </summary>
			public void SetShuffleControlsVisible (bool visible)
			{
				if (left_control_flipper != null) {
					var element = visible ? 0 : 1;
					left_control_flipper.DisplayedChild = element;
				}
			}
			
			public void SetRepeatControlsVisible (bool visible)
			{
				if (right_control_flipper != null) {
					var element = visible ? 0 : 1;
					right_control_flipper.DisplayedChild = element;
				}
			}
			
			public void SetVotingControlsState (bool isVotedDown, bool isVotedUp)
			{
				if (vote_up_button != null && vote_down_button != null) {			
					// The up-vote and down-vote backgrounds are chosen independently, so both can
					// show as selected if both flags are true.
					int thumbup = isVotedUp ? Resource.Drawable.player_thumb_up_liked : Resource.Drawable.player_thumb_up;
					int thumbdown = isVotedDown ? Resource.Drawable.player_thumb_down_liked : Resource.Drawable.thumb_down_item;

					vote_up_button.SetBackgroundResource (thumbup);
					vote_down_button.SetBackgroundResource (thumbdown);
				}
			}
			
			public void SetVotingControlsEnabled (bool enabled)
			{
				if (vote_up_button != null && vote_down_button != null) {
					var alpha = enabled ? 1.0f : 0.2f;
					vote_up_button.ChangeAlpha (alpha);
					vote_down_button.ChangeAlpha (alpha);
				}
			}
			
			public void SetMoreControlsEnabled (bool enabled)
			{
				if (more_button != null) {
					// The disabled ellipsis image goes with Enabled false, so the button looks and
					// acts disabled together.
					var resource = enabled ? Resource.Drawable.player_ellipsis : Resource.Drawable.player_ellipsis_disabled;
					more_button.SetImageResource (resource);
					more_button.Enabled = enabled;
				}
			}

			public void SetFavoriteControlsEnabled (bool enabled, bool selected)
			{
				if (favorite_button != null) {

					// The four cases are: enabled+selected gives fav_on, enabled gives fav_off,
					// disabled+selected gives fav_on_disabled, and disabled gives
					// fav_off_disabled. Enabled always follows the enabled flag.
					int favorite;
					if (enabled) {
						favorite = selected ? Resource.Drawable.player_fav_on : Resource.Drawable.player_fav_off;
					} else {
						favorite = selected ? Resource.Drawable.player_fav_on_disabled : Resource.Drawable.player_fav_off_disabled;
					}
					favorite_button.SetImageResource (favorite);
					favorite_button.Enabled = enabled;
				}
			}
			
			public void SetChromecastButtonVisible (bool visible)
			{
				// The main cast button is removed from layout when hidden; the handle holder also
				// adjusts its remote indicator.
				chromecast_button.SetBoolAsViewState (visible, ViewStates.Gone);
				player_handle_holder.SetChromecastButtonVisible (visible);
			}
		}
		
		/// <summary>
		/// Looks up the header/footer handle widgets inside the handle switcher. The main setters
		/// mirror into them, and the fragment uses them directly for the source labels, remote mode
		/// and the header buttons. Many of them are optional, and their users check them for null.
		/// The switcher, header container, remote indicator, remote-mode flipper, footer
		/// track/artist labels and cast button are dereferenced directly.
		/// </summary>
		private class PlayerHandleViewHolder
		{
			public ViewSwitcher handle_switcher;

			public ImageButton play_button;
			public ImageButton next_button;
			public ImageButton prev_button;

			public ViewFlipper footer_remote_mode_flipper;
			public ImageView footer_remote_indicator;
			public AsyncImageView footer_artwork_mini;
			public ViewGroup footer_controls;
			private TextView footer_track_name;
			private TextView footer_artist_name;
			
			private TextView footer_remote_track_name;
			private TextView footer_remote_artist_name;
			private TextView footer_playing_elsewhere;
			
			public ViewSwitcher buffering_switcher;
			public TextView current_time_text;
			public TextView duration_time_text;
			public TextView stream_quality_text;
			public ViewGroup header_container;
			public ImageButton header_close_button;
			public ImageButton header_menu_button;
			public TextView header_source_name;
			public TextView header_source_type;
			public SeekBar seek_bar;
			
			/// <summary>
			/// Remembered from UpdateRemote, so SetChromecastButtonVisible can bring the remote
			/// indicator back when the cast button hides.
			/// </summary>
			private bool isRemote;
			
			public MediaRouteButton chromecast_button;
			public ViewSwitcher player_header_text_switcher;
	
			public PlayerHandleViewHolder (View view)
			{
				handle_switcher = view.FindViewById<ViewSwitcher>(Resource.Id.player_handle_switcher);
				footer_track_name = handle_switcher.FindViewById<TextView> (Resource.Id.footer_track_name);
				footer_artist_name = handle_switcher.FindViewById<TextView> (Resource.Id.footer_artist_name);
				play_button = handle_switcher.FindViewById<ImageButton> (Resource.Id.footer_button_play); 
				next_button = handle_switcher.FindViewById<ImageButton> (Resource.Id.footer_button_next);	
				prev_button = handle_switcher.FindViewById<ImageButton> (Resource.Id.footer_button_prev);
				footer_controls = handle_switcher.FindViewById<ViewGroup> (Resource.Id.footer_controls);

				footer_remote_mode_flipper = handle_switcher.FindViewById<ViewFlipper> (Resource.Id.footer_remote_mode_flipper);
				footer_remote_indicator = handle_switcher.FindViewById<ImageView> (Resource.Id.player_playing_elsewhere_icon_footer);
				footer_artwork_mini = handle_switcher.FindViewById<AsyncImageView>(Resource.Id.footer_artwork_mini);
				footer_remote_track_name = handle_switcher.FindViewById<TextView> (Resource.Id.footer_remote_track_name);
				footer_remote_artist_name = handle_switcher.FindViewById<TextView> (Resource.Id.footer_remote_artist_name);
				
				buffering_switcher = handle_switcher.FindViewById<ViewSwitcher> (Resource.Id.footer_track_buffering_switcher);								
				current_time_text = handle_switcher.FindViewById<TextView> (Resource.Id.footer_current_time_text);
				duration_time_text = handle_switcher.FindViewById<TextView> (Resource.Id.footer_duration_time_text);
				stream_quality_text = handle_switcher.FindViewById<TextView> (Resource.Id.player_stream_quality_text);
				
				header_container = handle_switcher.FindViewById<ViewGroup>(Resource.Id.player_header_container);				
				header_menu_button = handle_switcher.FindViewById<ImageButton> (Resource.Id.player_header_menu_button);
				header_close_button = handle_switcher.FindViewById<ImageButton>(Resource.Id.player_header_close_button);
				// The source labels and text switcher are looked up inside the header container
				// rather than the whole switcher.
				header_source_name = header_container.FindViewById<TextView> (Resource.Id.footer_source_name);
				header_source_type = header_container.FindViewById<TextView> (Resource.Id.footer_source_type);
				
				player_header_text_switcher = header_container.FindViewById<ViewSwitcher> (Resource.Id.player_header_text_switcher);
				
				seek_bar = handle_switcher.FindViewById<SeekBar> (Resource.Id.footer_player_seekbar);			
				footer_playing_elsewhere = handle_switcher.FindViewById<TextView> (Resource.Id.footer_playing_elsewhere);
				chromecast_button = handle_switcher.FindViewById<MediaRouteButton> (Resource.Id.player_handle_chromecast_button);
				chromecast_button.DialogFactory = SelbevioMediaRouteDialogFactory.Default;
			}
			
			public void SetSourceName (string name)
			{
				if (header_source_name != null) {
					header_source_name.Text = name;
				}
			}

			public void SetSourceType (string type)
			{
				if (header_source_type != null) {
					header_source_type.Text = type;
				}
			}

			public void SetSourceNameTruncationMiddle (bool truncateMiddle)
			{			
				if (header_source_name != null) {
					// Middle truncation keeps both the start and end of a long source name;
					// otherwise the end is cut off.
					var truncateAt = truncateMiddle ? global::Android.Text.TextUtils.TruncateAt.Middle : global::Android.Text.TextUtils.TruncateAt.End;
					header_source_name.Ellipsize = truncateAt;
				}
			}
			
			public void SetArtistName (string name)
			{
				footer_artist_name.Text = name;
				if (footer_remote_artist_name != null) {
					footer_remote_artist_name.Text = name;
				}
			}

			public void SetTrackName (string name)
			{
				footer_track_name.Text = name;
				if (footer_remote_track_name != null) {
					footer_remote_track_name.Text = name;
				}
			}
			
			/// <summary>
			/// Records remote mode and selects flipper child 1 for remote or child 0 for local. The
			/// remote indicator is shown in remote mode only when the cast button is not visible.
			/// The playing-elsewhere text is set either way, and a disabled become-master forces
			/// the indicator invisible even in remote mode. The shield drawable becomes the footer
			/// controls' background when they exist.
			/// </summary>
			public void UpdateRemote (bool remote, string remoteModeText, bool becomeMasterEnabled, Drawable shieldDrawable)
			{
				isRemote = remote;
				
				if (remote) {
					// Chromecast might be connected, but that's when we want to show both connection notice and shield.
					var chromecastConnected = chromecast_button != null && chromecast_button.Visibility == ViewStates.Visible;
					// Example: remote with a visible cast button leaves the indicator as it was,
					// while remote without one shows it.
					if (!chromecastConnected) {
						footer_remote_indicator.Visibility = ViewStates.Visible;	
					}
					footer_remote_mode_flipper.DisplayedChild = 1;

				} else {
					footer_remote_indicator.Visibility = ViewStates.Invisible;
					footer_remote_mode_flipper.DisplayedChild = 0;
				}
				
				footer_playing_elsewhere.Text = remoteModeText;
				if (!becomeMasterEnabled) {
					footer_remote_indicator.Visibility = ViewStates.Invisible;
				}
				
				if (footer_controls != null) {
					footer_controls.SetBackgroundDrawable (shieldDrawable);
				}
			}
			
			public void SetChromecastButtonVisible (bool visible)
			{
				if (chromecast_button != null) {
					chromecast_button.SetBoolAsViewState (visible, ViewStates.Gone);

					// On tablets, we hide the remote indicator in favor of the cast icon, on phones, we want both options.
					if (!DeviceHelper.IsTablet) {
						// Showing the cast button hides the indicator. Hiding it shows the
						// indicator again only if the last UpdateRemote was remote.
						if (visible) {
							footer_remote_indicator.Visibility = ViewStates.Invisible;
						} else if (isRemote) {
							footer_remote_indicator.Visibility = ViewStates.Visible;
						}
					}
				}
			}
		}
		#endregion
	}
}
