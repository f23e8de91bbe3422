		using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Views;
using Android.Widget;
using SlideMenu.Lib;
using SlideMenu.Lib.App;
using Selbevio.Android.Extensions;
using Selbevio.Android.Fragments;
using Selbevio.Android.Player;
using Selbevio.Android.UI;
using Selbevio.Android.Util;
using Syroza.Selbevio;
using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;
using Syroza.Selbevio.Connect;
using Syroza.Selbevio.Local;
using Syroza.Selbevio.Player;

namespace Selbevio.Android.Activities
{
	/// <summary>
	/// A base activity for all activites that use a generic fragment to represent
	/// a top level interface view. Replaces the content fragment with the provided
	/// fragment type on <see cref="global::Android.App.Activity.OnCreate" />. Also provides a convenience
	/// method for converting a string-string dictionary to an Android bundle.
	/// </summary>
	public class BaseFragmentActivity<TFragment> : BaseFragmentActivity where TFragment : Fragment, new()
	{
		/// <summary>
		/// Sealed so the content and navigation fragments are always placed after the base layout
		/// exists.
		/// </summary>
		protected sealed override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			// On recreation the fragment manager restores the fragments itself; replacing them
			// here would add duplicates.
			if (savedInstanceState != null)
				return;

			var fragment = new TFragment { Arguments = GetFragmentArguments() };

			var transaction = SupportFragmentManager.BeginTransaction ();
			transaction.Replace (Resource.Id.root_fragment_replaceable, fragment, fragment.GetType ().Name);

			if (ShouldHaveSlidingMenu)
			{
				navigation_fragment = new Selbevio.Android.Fragments.NavigationFragment { Arguments = GetFragmentArguments () };
				transaction.Replace (Resource.Id.sliding_menu_nav_list_container, navigation_fragment, "NavigationFragment");
			}

			transaction.Commit ();
		}
	}

	/// <summary>
	/// Add new activities by inheriting from this class. Provides basic functionality to wrap each activity in a fragment so
	/// it can be used in a fragment manager that handles Stack functionality. In addition this class provides behavior to make it easy to add
	/// a sliding menu / tab panel to your menu.
	/// </summary>
	public class BaseFragmentActivity : ActionBarActivity, ISlidingActivityBase, INowPlayingFooterView, ViewTreeObserver.IOnGlobalLayoutListener {
		public const global::Android.Content.PM.ConfigChanges ScreenConfigChanges = ConfigChanges.Keyboard |
		                                                                            ConfigChanges.KeyboardHidden |
		                                                                            ConfigChanges.Orientation |
		                                                                            ConfigChanges.ScreenSize |
		                                                                            ConfigChanges.SmallestScreenSize;

		const string TAG = "BaseFragmentActivity";
		const string rating_string = "http://play.google.com/store/apps/details?id=com.selbevio.android.ui";

		public int ActionBarHeight { get { return action_bar_height; } }
		public virtual bool AuthenticationRequired { get { return true; } }
		public virtual bool ShouldHaveSlidingMenu { get { return AuthenticationRequired; } }
		/// <summary>
		/// Options menu only when there is a sliding menu and a sign-in requirement.
		/// </summary>
		public virtual bool ShouldHaveOptionsMenu { get { return ShouldHaveSlidingMenu && AuthenticationRequired; } }

		public bool IsFooterEnabled
		{
			get { return PlayerSlider != null && PlayerSlider.IsVisibleAsFooter; }
			set
			{
				if (PlayerSlider == null)
					return;

				last_known_player_footer_state = value;

				// The requested state is stored before any early return, so a request made while
				// the keyboard is up is still applied when the keyboard hides.
				if (IsFooterEnabled == value)
					return;

				// The footer stays hidden while the keyboard is shown; OnGlobalLayout restores the
				// stored state later.
				if (value && is_keyboard_displayed)
					return;

				// A root fragment that opts out of the footer vetoes showing it, but never vetoes
				// hiding it.
				if (value && RootFragment != null && !RootFragment.IsFooterEnabled)
					return;

				ShowPlayerFooter (value, true);
			}
		}

		private RemoteControlHelper RemoteControlHelper { get { return lazy_rc_helper.Value; } }

		public Selbevio.Android.UI.ShelfSlider ShelfSlider;
		public PlayerSlider PlayerSlider { get; private set; }
		public SlidingMenu SlidingMenu { get { return SlideHelper != null ? SlideHelper.SlidingMenu : null; } }
		// A host that shows its screens through the navigation manager has them in primary_content_view.
		public BaseFragment RootFragment { get { return (SupportFragmentManager.FindFragmentById (Resource.Id.primary_content_view) ?? SupportFragmentManager.FindFragmentById (Resource.Id.root_fragment_replaceable)) as BaseFragment; } }

		private Lazy<RemoteControlHelper> lazy_rc_helper;
		private WebPrompt web_prompt = new WebPrompt();
		private PlayerFragment player_fragment;
		private BroadcastReceiver finish_receiver;
		protected SlidingActivityHelper SlideHelper;
		private RatingMonitor rating_monitor = new RatingMonitor (() => NavigationManager.NavigateToExternalUri (new Uri (rating_string)));
		private NowPlayingFooterPresenter footer_presenter;
		protected NavigationFragment navigation_fragment;

		private View content_view_root;
		private bool last_known_player_footer_state;
		private bool is_keyboard_displayed;
		private bool action_bar_locked;
		private int action_bar_height;

		protected virtual Bundle GetFragmentArguments ()
		{
			// Returns the intent's own extras bundle, which may be null.
			return Intent == null ? null : Intent.Extras;
		}

		protected Bundle ConvertDictionaryToBundle (IDictionary<string, string> dict)
		{
			// Null gives null; an empty dictionary gives an empty bundle.
			if (dict == null)
				return null;

			var bundle = new Bundle ();
			foreach (var key in dict.Keys)
				bundle.PutString (key, dict[key]);

			return bundle;
		}

		protected void CreateShelfSlider (LayoutInflater inflater)
		{
			// Added to the decor view, not the content layout, so it sits above the sliding menu
			// and the action bar.
			ShelfSlider = (Selbevio.Android.UI.ShelfSlider) inflater.Inflate (Resource.Layout.shelf_slider, (ViewGroup) Window.DecorView, false);
			(Window.DecorView as ViewGroup).AddView (ShelfSlider);
			ShelfSlider.BringToFront ();
		}

		protected void DestroyShelfSlider ()
		{
			// The field is cleared only when the slider was attached.
			if (ShelfSlider != null && ShelfSlider.Parent != null)
			{
				var parent = ShelfSlider.Parent as ViewGroup;
				parent.RemoveView (ShelfSlider);
				ShelfSlider = null;
			}
		}

		#region Activity lifecycle

		// Modal fragments implementation
		const string DIALOG_FRAGMENT_TAG = "com.selbevio.android.ui.Dialog";
		int dialog_count = 0;

		/// <summary>
		/// Called when this activity is created. Sets up the fragment
		/// container, its fragments, and event handlers.
		/// </summary>
		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			this.Window.DecorView.SetBackgroundDrawable (null);
			lazy_rc_helper = new Lazy<RemoteControlHelper> (() => new RemoteControlHelper (this, new ComponentName (this, Java.Lang.Class.FromType (typeof(RemoteControlReceiver)))));
			VolumeControlStream = Stream.Music;
			Selbevio.Android.Application.Instance.ForegroundActivity = this;
			var inflater = LayoutInflater.From(this);

			var layout_group = inflater.Inflate (Resource.Layout.base_fragment_activity_canvas, null, false);
			SetContentView (layout_group);

			if (ShouldHaveSlidingMenu)
			{
				var sliding_menu = inflater.Inflate (Resource.Layout.sliding_menu_nav_list, null, false);
				// -1 is MATCH_PARENT for both width and height.
				var sliding_menu_layout_params = new ViewGroup.LayoutParams (-1, -1);

				// SlidingMenu reads through SlideHelper, so the helper must exist before any
				// SlidingMenu property is touched below.
				SlideHelper = new SlidingActivityHelper (this);
				SlideHelper.OnCreate (savedInstanceState);
				SlideHelper.RegisterAboveContentView (layout_group, sliding_menu_layout_params);
				SetBehindContentView (sliding_menu, sliding_menu_layout_params);

				SlidingMenu.SlidingEnabled = true;
				SlidingMenu.BehindScrollScale = 0.15f;
				SlidingMenu.SetBehindOffsetRes (Resource.Dimension.slide_menu_offset);
				SlidingMenu.SetShadowDrawable (Resource.Drawable.shadow);
				SlidingMenu.SetShadowWidthRes (Resource.Dimension.slide_menu_shadow);
				SlidingMenu.TouchModeAbove = SlidingMenu.TouchmodeFullscreen;
				SlidingMenu.AttachToActivity (this, SlidingMenu.SlidingWindow, true);
				SlidingMenu.Open += OnSlidingMenuOpen;
				SlidingMenu.Close += OnSlidingMenuClose;
				layout_group.Clickable = true;
			}

			TransactPlayerFragment ();

			CreateShelfSlider (inflater);

			PlayerSlider = layout_group.FindViewById<PlayerSlider> (Resource.Id.player_slider);

			finish_receiver = new FinishActivityReceiver(this);
			var filter = new IntentFilter("com.selbevio.android.ui.session.FullDeauth");
			// Partial deauth finishes only screens that need authentication; screens that do not
			// need it close only on full deauth.
			if (AuthenticationRequired)
				filter.AddAction ("com.selbevio.android.ui.session.PartialDeauth");
			RegisterReceiver (finish_receiver, filter);

			// NB: Attaching this GlobalLayoutListener may be seen as a heavy-handed, memory-leakerific approach/solution (it is). Other options did not yield better results.
			content_view_root = layout_group;
			// The listener keeps this activity reachable from the view tree until OnDestroy
			// removes it.
			content_view_root.ViewTreeObserver.AddOnGlobalLayoutListener(this);

			UpdateActionbarHeight ();
		}

		#region IOnGlobalLayoutListener implementation

		public void OnGlobalLayout ()
		{
			if (content_view_root == null || PlayerSlider == null)
				return;

			var root_view = content_view_root.RootView;
			if (root_view != null)
			{
				var threshold_height = Resources.GetDimensionPixelSize (Resource.Dimension.player_footer_height);
				var keyboard_height = root_view.Height - content_view_root.Height;

				// The keyboard counts as shown when the root view exceeds the content root by more
				// than the footer height. E.g. root 1920 px, content 1100 px gives 820 px, above a
				// 150 px footer, so the keyboard is up. The is_keyboard_displayed flag makes each
				// transition run once, since global layout fires often.
				if (keyboard_height > threshold_height && !is_keyboard_displayed)
				{
					// Captured before hiding so the footer can be brought back exactly as it was.
					last_known_player_footer_state = IsFooterEnabled;
					is_keyboard_displayed = true;
					ShowPlayerFooter (false, true);
					PlayerSlider.Close (true);

					if (RootFragment != null)
						RootFragment.OnKeyboardShown ();
				}
				else if (keyboard_height <= threshold_height && is_keyboard_displayed)
				{
					is_keyboard_displayed = false;
					ShowPlayerFooter (last_known_player_footer_state, true);

					if (RootFragment != null)
						RootFragment.OnKeyboardHidden ();
				}
			}
		}

		#endregion

		private void UpdateActionbarHeight()
		{
			int[] actionbar_attr = new [] {global::Android.Resource.Attribute.ActionBarSize};
			var ta = ObtainStyledAttributes (actionbar_attr);
			// Falls back to 0 when the theme does not define actionBarSize. The array is recycled
			// right after.
			action_bar_height = ta.GetDimensionPixelSize (0, 0);
			ta.Recycle ();
		}

		private void ShowPlayerFooter (bool show, bool animated)
		{
			// Without a current source there is nothing to show, so a show request is ignored.
			// Hide requests always proceed.
			if (show && SelbevioPlayerFrontend.CurrentSource == null)
				return;

			var fragmentContainer = FindViewById<FrameLayout> (Resource.Id.root_fragment_replaceable);
			if (fragmentContainer == null || PlayerSlider == null)
				return;

			// Padding is applied only after the footer is shown and removed before it hides, so
			// content is never left padded under a missing footer.
			if (show)
			{
				// NB: This height of the player footer determines the "bottom" padding to be
				// applied to the fragment container. It is also the value used within the player
				// footer layouts to determine the main container's height. For these reasons
				// it should be defined in ONE place in ONE dimension file and the rest of the layout
				// should respect that dimension.
				var height = Resources.GetDimensionPixelSize (Resource.Dimension.player_footer_height);
				PlayerSlider.ShowPlayerAsFooter (animated, () =>
				{
					fragmentContainer.SetPadding(0, 0, 0, height);
				});
			}
			else
			{
				fragmentContainer.SetPadding(0,0,0,0);
				PlayerSlider.HidePlayerAsFooter (animated, null);
			}
		}

		private void HookUpPlayerSliderEventHandlers()
		{
			if (PlayerSlider == null)
				return;

			PlayerSlider.Dragged += player_slider_Dragged;
			PlayerSlider.Opened += player_slider_Opened;
			PlayerSlider.Closed += player_slider_Closed;
		}

		private void UnHookPlayerSliderEventHandlers()
		{
			if (PlayerSlider == null)
				return;

			PlayerSlider.Dragged -= player_slider_Dragged;
			PlayerSlider.Opened -= player_slider_Opened;
			PlayerSlider.Closed -= player_slider_Closed;
		}

		private void player_slider_Ready ()
		{
			// Unsubscribes itself so setup runs once per Ready subscription.
			PlayerSlider.Ready -= player_slider_Ready;
			if (AuthenticationRequired) {
				HookUpPlayerSliderEventHandlers ();

				footer_presenter = new NowPlayingFooterPresenter(this);

				if (PlayerSlider.IsOpened)
					player_fragment.ShowHeaderHandleView();
				else
					player_fragment.ShowFooterHandleView();
			}
		}

		private void player_fragment_ViewCreated ()
		{
			if (PlayerSlider == null)
			{
				Hyena.Log.Warning (TAG, "player_fragment_ViewCreated: PlayerSlider is null");
				return;
			}
			// The view can be created more than once, so old handlers are removed first and never
			// attach twice.
			UnHookPlayerSliderEventHandlers ();
			if (!PlayerSlider.IsReady) {
				PlayerSlider.Ready += player_slider_Ready;
			} else {
				player_slider_Ready ();
			}
		}

		private void player_slider_Dragged (object sender, PlayerDraggedEventArgs e)
		{
			// Once the player's top edge is past 80% of the action bar height (e.g. 112 / 1.25 =
			// 89.6 px), the page behind becomes visible again.
			if (e.Top >= SupportActionBar.Height / 1.25)
				RootFragmentVisibilityChanged (true);

			// NB: Would like to find a way to calculate this, but it varies between tablets and handsets
			double multiplier = DeviceHelper.IsTablet ? 3.5 : 2.5;

			// Filthy hack :[ Total time spent before paying down tech debt: 3 days
			var threshold = (int) Math.Ceiling (SupportActionBar.Height * multiplier);

			// While the slider is collapsing the action bar is left alone. This is a bit test, so
			// other flags set alongside Collapsing do not matter.
			if (PlayerSlider != null && (((int) PlayerSlider.PlayerDragState & (int) PlayerDragStateValues.Collapsing) == (int) PlayerDragStateValues.Collapsing))
				return;

			if (e.Top < threshold && SupportActionBar.IsShowing)
				HideActionBar ();
			else if (e.Top >= threshold && !SupportActionBar.IsShowing)
				ShowActionBar();
		}

		protected virtual void player_slider_Opened (object sender, EventArgs e)
		{
			RootFragmentVisibilityChanged (false);

			if (SupportActionBar != null && SupportActionBar.IsShowing)
				HideActionBar();

			if (player_fragment != null)
				player_fragment.ShowHeaderHandleView ();
		}

		protected virtual void player_slider_Closed (object sender, EventArgs e)
		{
			RootFragmentVisibilityChanged (true);

			if (SupportActionBar != null && !SupportActionBar.IsShowing)
				ShowActionBar();

			if (player_fragment != null)
				player_fragment.ShowFooterHandleView();
		}

		private void RootFragmentVisibilityChanged(bool isVisible)
		{
			if (RootFragment != null && RootFragment.View != null)
				RootFragment.View.Visibility = isVisible ? ViewStates.Visible : ViewStates.Invisible;
		}

		private void TransactPlayerFragment()
		{
			// Both checks are needed: the frame may hold a restored fragment while the field is
			// still null.
			if (SupportFragmentManager.FindFragmentById (Resource.Id.player_parent_frame) == null && player_fragment == null)
			{
				var transaction = SupportFragmentManager.BeginTransaction ();
				player_fragment = new PlayerFragment { Arguments = GetFragmentArguments () };
				transaction.Replace (Resource.Id.player_parent_frame, player_fragment, typeof (PlayerFragment).Name);
				// CommitAllowingStateLoss lets this run even when state has already been saved.
				// The player fragment's view is created later, so ViewCreated is hooked after the
				// commit.
				transaction.CommitAllowingStateLoss ();
				player_fragment.ViewCreated += player_fragment_ViewCreated;
			}
		}

		public void ChangePlayerVisibility (bool show, bool animate = true)
		{
			if (SupportFragmentManager == null)
				return;

			if (!IsFooterEnabled && show) // This prevents a flicker when toggling a shown player slider, or when opening a slider with album art and previous footer state was disabled
				IsFooterEnabled = true;

			if (PlayerSlider == null)
			{
				Hyena.Log.Warning (TAG, "ChangePlayerVisibility called while PlayerSlider is null.");
				return;
			}
			if (show && !PlayerSlider.IsOpened)
				PlayerSlider.Open (animate);
			else if (!show && PlayerSlider.IsOpened)
				PlayerSlider.Close (animate);
		}

		public void SetSlidingMenuEnabled (bool enabled)
		{
			if (SlidingMenu != null)
				SlidingMenu.SlidingEnabled = enabled;
		}

		public void DisableContainerTopMargin()
		{
			var container = Window.DecorView.FindViewById<View>(Resource.Id.root_fragment_replaceable);
			// Reassigning LayoutParameters forces a relayout, so it is skipped when the margin is
			// already right.
			if (container != null && container.LayoutParameters is ViewGroup.MarginLayoutParams)
			{
				var layout_params = (ViewGroup.MarginLayoutParams)container.LayoutParameters;
				if (layout_params.TopMargin != 0)
				{
					layout_params.TopMargin = 0;
					container.LayoutParameters = layout_params;
				}
			}
		}

		public void EnableContainerTopMargin()
		{
			var container = Window.DecorView.FindViewById<View>(Resource.Id.root_fragment_replaceable);
			if (container != null && container.LayoutParameters is ViewGroup.MarginLayoutParams)
			{
				var layout_params = (ViewGroup.MarginLayoutParams)container.LayoutParameters;
				if (layout_params.TopMargin != action_bar_height)
				{
					layout_params.TopMargin = action_bar_height;
					container.LayoutParameters = layout_params;
				}
			}
		}

		private void HideActionBar ()
		{
			// While locked, player drags and slider events cannot change action bar visibility.
			if (!action_bar_locked)
				SupportActionBar.Hide();
		}

		public void LockActionBarVisibility()
		{
			action_bar_locked = true;
		}

		public void UnlockActionBarVisibility()
		{
			action_bar_locked = false;
		}

		private void ShowActionBar ()
		{
			if (!action_bar_locked)
				SupportActionBar.Show();
		}

		protected override void OnDestroy ()
		{
			// Handlers come off before base teardown so menu events cannot reach a destroyed
			// activity.
			if (ShouldHaveSlidingMenu && SlidingMenu != null)
			{
				SlidingMenu.Open -= OnSlidingMenuOpen;
				SlidingMenu.Close -= OnSlidingMenuClose;
			}

			if (footer_presenter != null)
			{
				footer_presenter.Dispose ();
				footer_presenter = null;
			}

			if (player_fragment != null)
			{
				player_fragment.ViewCreated -= player_fragment_ViewCreated;
				player_fragment = null;
			}

			UnHookPlayerSliderEventHandlers();
			PlayerSlider = null;

			if (finish_receiver != null)
			{
				// Unregistered here because the receiver is registered in OnCreate; registration
				// and removal must pair across the activity lifetime.
				UnregisterReceiver(finish_receiver);
				finish_receiver.Dispose();
				finish_receiver = null;
			}

			// IsValueCreated is checked first because reading RemoteControlHelper would otherwise
			// create the helper just to dispose it.
			if (lazy_rc_helper.IsValueCreated && RemoteControlHelper != null)
			{
				RemoteControlHelper.Dispose ();

				// NB: Still don't know why we're trying to use this disposed value right after the dispose above
				lazy_rc_helper = null;
			}
			if (content_view_root != null)
			{
				content_view_root.ViewTreeObserver.SafeRemoveOnGlobalLayoutListener(this);
				content_view_root = null;
			}
			base.OnDestroy ();
		}

		protected override void OnNewIntent (Intent intent)
		{
			base.OnNewIntent (intent);
			// Later GetFragmentArguments calls then return the new intent's extras.
			Intent = intent;
		}

		public override bool OnSearchRequested ()
		{
			// Search opens only for an authenticated session.
			return Session.IsAuthenticated && base.OnSearchRequested ();
		}

		protected override void OnResume ()
		{
			base.OnResume ();
			Hyena.Log.Info (TAG, "OnResume: {0}", GetType().Name);

			if (Session.IsAuthenticated)
			{
				// Handle headphones pressed
				RemoteControlHelper.RegisterMediaButtons (false, false);
			}

			Selbevio.Android.Application.Instance.SetForeground (true);
			Selbevio.Android.Application.Instance.ForegroundActivity = this;

			// trigger local music manual scan if needed
			var provider = FileStorage.ExternalStorageProvider;
			if (provider != null)
				provider.ManuallyRefreshState ();

			// Ensure that, if we have a dialog open, that it is the one most recently displayed.
			DialogManager.Redisplay();

			var ai = PackageManager.GetApplicationInfo(PackageName, PackageInfoFlags.MetaData);
			if (ai != null) {
				var metadata = ai.MetaData;
				string fbAppID = metadata.GetString ("com.facebook.sdk.ApplicationId");
				Xamarin.Facebook.AppEventsLogger.ActivateApp (this, fbAppID);
			}

			rating_monitor.MaybeDisplayDialog ();

			web_prompt.MaybeShowPrompt ();
			ImplementationContainer<IConnectSession>.Implementation.OnResumed ();

			GC.Collect (); // UGH! ATTEMPTING TO RESOLVE SPONGY MEMORY ISSUES
		}

		protected override void OnPause ()
		{
			base.OnPause ();
			// Dialogs are hidden on pause and shown again by Redisplay on resume.
			DialogManager.Hide ();
			// Cleared so no code treats a paused activity as the foreground one.
			Selbevio.Android.Application.Instance.ForegroundActivity = null;
			Selbevio.Android.Application.Instance.SetForeground (false);
			NavigationManager.PersistCurrentNavigationData();
			ImplementationContainer<IConnectSession>.Implementation.OnSuspended ();
		}

		/// <summary>
		/// The activity is not recreated for the handled changes, so size-dependent pieces are
		/// rebuilt here: the menu offset, the shelf slider and the action bar height.
		/// </summary>
		public override void OnConfigurationChanged (Configuration config)
		{
			if (ShouldHaveSlidingMenu)
				SlidingMenu.SetBehindOffsetRes (Resource.Dimension.slide_menu_offset);

			// The old slider is removed first so only one stays attached to the decor view.
			DestroyShelfSlider();
			var inflater = LayoutInflater.From (this);
			CreateShelfSlider(inflater);

			UpdateActionbarHeight ();

			base.OnConfigurationChanged (config);
		}
		#endregion

		#region Key and menu control

		public override bool OnKeyDown (Keycode keyCode, KeyEvent keyEvent)
		{
			// Use hardware volume buttons to control Connect-related volume
			var casting = ImplementationContainer<IConnectSession>.Implementation.IsCasting;
			// While casting, volume keys adjust the remote session and are consumed, so the local
			// music stream volume is untouched.
			if (keyCode == Keycode.VolumeUp && casting)
			{
				ImplementationContainer<IConnectSession>.Implementation.OnVolumeUp ();
				return true;
			}
			if (keyCode == Keycode.VolumeDown && casting)
			{
				ImplementationContainer<IConnectSession>.Implementation.OnVolumeDown ();
				return true;
			}
			return base.OnKeyDown(keyCode, keyEvent);
		}

		public override bool OnKeyUp (Keycode keyCode, KeyEvent keyEvent)
		{
			// Priority order: menu key, then Back closing an open player, then the sliding menu,
			// then the root fragment, then the default.
			if (keyCode == Keycode.Menu && ShouldHaveSlidingMenu) {
				ToggleSlidingMenu ();
				return true;
			}

			if (keyCode == Keycode.Back && PlayerSlider.IsOpened) {
				PlayerSlider.Close (true);
				return true;
			}

			if (ShouldHaveSlidingMenu && SlideHelper.OnKeyUp ((int) keyCode, keyEvent))
				return true;

			// Find the current fragment and see if it wants to handle the key up
			if (RootFragment != null && RootFragment.OnKeyUp(keyCode, keyEvent))
				return true;

			return base.OnKeyUp (keyCode, keyEvent);
		}
		#endregion

		#region ISlidingActivityBase View manipulation

		/// <summary>
		/// Sets the content view of the sliding menu.
		/// </summary>
		/// <param name="behindView">Sliding menu element.</param>
		/// <param name="params">Layout view params.</param>
		public void SetBehindContentView(View behindView, ViewGroup.LayoutParams @params)
		{
			((ISlidingActivityBase) this).SetBehindContentView (behindView, @params);
		}

		/// <summary>
		/// Toggle the sliding menu.
		/// </summary>
		public void ToggleSlidingMenu()
		{
			
			// Does nothing while sliding is disabled through SetSlidingMenuEnabled.
			if (SlidingMenu.SlidingEnabled)
				((ISlidingActivityBase) this).Toggle();
		}

		public void ShowSearchAndGiveFocus()
		{
			ToggleSlidingMenu();
			navigation_fragment.GiveSearchFocus ();
		}

		/// <summary>
		/// View finder helper to make fast lookups.
		/// </summary>
		/// <param name="id">Identifier.</param>
		public override View FindViewById(int id)
		{
			var view = base.FindViewById (id);
			// Views not found in the content tree are looked up in the sliding menu layout.
			return view != null ? view : ShouldHaveSlidingMenu ? SlideHelper.FindViewById (id) : null;
		}

		#region ISlidingActivityBase Methods

		/// <summary>
		/// Sets the content view of the sliding menu.
		/// </summary>
		/// <param name="layoutResId">Layout res identifier.</param>
		void ISlidingActivityBase.SetBehindContentView (int layoutResId)
		{
			((ISlidingActivityBase) this).SetBehindContentView (LayoutInflater.Inflate (layoutResId, null));
		}

		/// <summary>
		/// Sets the content view of the sliding menu with default parameters.
		/// </summary>
		/// <param name="view">View.</param>
		void ISlidingActivityBase.SetBehindContentView (View view)
		{
			var @params = new ViewGroup.LayoutParams (ViewGroup.LayoutParams.FillParent,
				ViewGroup.LayoutParams.FillParent);
			((ISlidingActivityBase) this).SetBehindContentView (view, @params);
		}

		/// <summary>
		/// Sets the content view of the sliding menu.
		/// </summary>
		/// <param name="view">View.</param>
		/// <param name="layoutParams">Layout params.</param>
		void ISlidingActivityBase.SetBehindContentView (View view, ViewGroup.LayoutParams layoutParams)
		{
			SlideHelper.SetBehindContentView (view, layoutParams);
		}

		/// <summary>
		/// Toggle the sliding menu.
		/// </summary>
		void ISlidingActivityBase.Toggle ()
		{
			SlideHelper.Toggle ();
		}

		/// <summary>
		/// Show content of the sliding menu.
		/// </summary>
		void ISlidingActivityBase.ShowContent ()
		{
			SlideHelper.ShowContent ();
		}

		/// <summary>
		/// Show the sliding menu.
		/// </summary>
		void ISlidingActivityBase.ShowMenu ()
		{
			SlideHelper.ShowMenu ();
		}

		/// <summary>
		/// Show the secundary menu.
		/// </summary>
		void ISlidingActivityBase.ShowSecondaryMenu ()
		{
			SlideHelper.ShowSecondaryMenu ();
		}

		/// <summary>
		/// Sets the the sliding action bar enabled.
		/// </summary>
		/// <param name="slidingActionBarEnabled">If set to <c>true</c> sliding action bar enabled.</param>
		void ISlidingActivityBase.SetSlidingActionBarEnabled(bool slidingActionBarEnabled)
		{
			SlideHelper.SetSlidingActionBarEnabled (slidingActionBarEnabled);
		}
		#endregion
		#endregion

		#region App events

		private class FinishActivityReceiver : BroadcastReceiver
		{
			BaseFragmentActivity activity;

			/// <summary>
			/// The runtime uses this constructor; activity stays null then, so OnReceive does
			/// nothing.
			/// </summary>
			public FinishActivityReceiver(IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

			public FinishActivityReceiver(BaseFragmentActivity activity)
			{
				this.activity = activity;
			}

			public override void OnReceive (Context context, Intent intent)
			{
				if (activity == null)
					return;

				activity.Finish ();
			}

			protected override void Dispose (bool disposing)
			{
				// Drops the activity reference so a leftover receiver cannot finish it.
				activity = null;
				base.Dispose (disposing);
			}
		}

		/// <summary>
		/// Forwards straight to PlayerSlider, so subscribe only while it is set; OnDestroy clears
		/// it.
		/// </summary>
		public event EventHandler FooterActivated
		{
			add { PlayerSlider.FooterActivated += value; }
			remove { PlayerSlider.FooterActivated -= value; }
		}

		void INowPlayingFooterView.SetVisible (bool visible)
		{
			IsFooterEnabled = visible;
		}

		private void OnSlidingMenuOpen (object sender, EventArgs args)
		{
			if (RootFragment != null)
				RootFragment.OnSideNavOpen ();
		}

		private void OnSlidingMenuClose (object sender, EventArgs args)
		{
			if (RootFragment != null)
				RootFragment.OnSideNavClose ();
		}

		#endregion

		#region Modal fragments implementation

		public void PresentDialogFragment (DialogFragment dialogFragment, bool clearTop = true)
		{
			if (clearTop)
				ClearAllModalFragments ();

			// Each dialog gets a unique tag by suffixing a running count, e.g. the first is
			// DIALOG_FRAGMENT_TAG + "0".
			dialogFragment.Show (SupportFragmentManager, DIALOG_FRAGMENT_TAG + dialog_count++);
		}

		public void PresentFragmentModally(BaseFragment fragment, bool animated = true, bool clearTop = true, int transitionResId = 0)
		{
			// Wrap our fragment in a 'milestone dialog fragment' so we control its transition and view behavior
			if (clearTop)
				ClearAllModalFragments ();

			var wrapper_fragment = new ModalFragmentWrapper (fragment, DialogFragment.StyleNoFrame, Resource.Style.Theme_Selbevio, transitionResId);

			wrapper_fragment.Show (SupportFragmentManager, DIALOG_FRAGMENT_TAG + dialog_count++, animated);

			// Posted to the main thread so subclasses run after this call returns.
			Hyena.ThreadAssist.ProxyToMain(OnFragmentPresentedModally);
		}

		// e.g. on root fragments to clear backstack
		public void ClearAllModalFragments (FragmentTransaction transaction = null)
		{
			PerformActionOnAllModalFragments (modalFragment => 
				{
					bool self_committing = false;
					var current_transaction = transaction;
					if (current_transaction == null)
					{
						self_committing = true;

						// this action is executing outside of a fragment transition response
						current_transaction = SupportFragmentManager.BeginTransaction();
					}

					current_transaction.Remove(modalFragment);

					if (self_committing)
					{
						current_transaction.Commit();
					}
				});
			// Tags restart at zero, so the next modal reuses the suffix "0".
			dialog_count = 0;
		}

		// invoke this to avoid keeping track of our dialog fragments - it wraps the lookup by tag and gives you the modal wrapper
		public void PerformActionOnAllModalFragments (Action<ModalFragmentWrapper> action)
		{
			// top down
			for (int i = dialog_count; i >= 0; i--)
			{
				// currently used for stuff like Context Menu
				var fragment = SupportFragmentManager.FindFragmentByTag(DIALOG_FRAGMENT_TAG + i);

				var modalFragment = fragment as ModalFragmentWrapper;
				if (modalFragment != null)
				{
					action(modalFragment);
				}
			}
		}

		/// <summary>
		/// Is invoked via #PresentFragmentModally () after transaction has completed
		/// Hook into this in your subclasses if you need to perform an operation after transaction
		/// </summary>
		protected virtual void OnFragmentPresentedModally() {}

		#endregion
	}
}
