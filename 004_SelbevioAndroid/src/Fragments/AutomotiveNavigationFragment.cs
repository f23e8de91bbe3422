/*
 * Runs the automotive top bar: a segmented control of sections plus a separate home button. User
 * taps are reported through NavigationActivated with a scope index: 0 for the home button, and the
 * segment index plus 1 for a segment. Navigation that happens elsewhere arrives through
 * NavigationManager.Implementation.DidNavigate, and the fragment highlights the matching segment
 * or the home button on the main thread. Sections and connection state may be set before the view
 * exists; they are kept in fields and applied in CreateView. DestroyView detaches all handlers and
 * nulls the view fields, so later callbacks check those fields for null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Graphics.Drawables;

using Vernacular;
using Syroza;
using Syroza.Selbevio;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Views;

using Selbevio.Android.UI;

using Hyena;

namespace Selbevio.Android.Fragments
{
	public class AutomotiveNavigationFragment : BaseFragment
	{
		public const string TAG = "AutomotiveNavigationFragment";
		/// <summary>
		/// Raised with a TopLevelScopeArgs index: 0 from the home button, and segment index + 1
		/// from the segmented control.
		/// </summary>
		public event EventHandler<TopLevelScopeArgs> NavigationActivated;
		
		AutomotiveSegmentedControl segmented_control;
		ImageButton home_button;
		/// <summary>
		/// Copy of the last sections passed in, kept so CreateView can fill a newly created
		/// segmented control.
		/// </summary>
		List<string> nav_sections;
		bool is_connected;
		/// <summary>
		/// Set once the user taps a segment and never cleared here; after that, navigating to
		/// ITopicsView no longer selects Browse automatically.
		/// </summary>
		bool navigation_activated;
		
		/// <summary>
		/// Cast to int to address segments (Collection 0, Browse 1, Search 2, NowPlaying 3). Home
		/// is handled by the separate button, not by a segment index.
		/// </summary>
		enum AutomotiveNavigationType
		{
			Collection,
			Browse,
			Search,
			NowPlaying,
			Home
		}
		
		/// <summary>
		/// Destination types that HandleDidNavigate maps to the home button; player_views map to
		/// the NowPlaying segment.
		/// </summary>
		List<Type> home_views;
		List<Type> player_views;
		
		public AutomotiveNavigationFragment ()
		{
			home_views = new List<Type> {
				typeof(IAutomotiveHomeView),
				typeof(ISpotlightView),
				typeof(ITopAlbumsView)
			};
			
			player_views = new List<Type> {
				typeof(IPlayerView),
				typeof(IStationView),
				typeof(ISourceListView),
				typeof(IPlaylistView)
			};
		}
		
		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			
			// The DidNavigate handler is removed again in DestroyView and added back in CreateView,
			// so a recreated view keeps receiving navigation events.
			if (NavigationManager.Implementation != null)
				NavigationManager.Implementation.DidNavigate += HandleDidNavigate;
		}
		
		protected override View CreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate (Resource.Layout.fragment_automotive_navigation, container, false);
			
			// First Row
			segmented_control = view.FindViewById<AutomotiveSegmentedControl> (Resource.Id.segmented_control);
			
			// Second Row
			home_button = view.FindViewById<ImageButton>(Resource.Id.home_button);
			
			if (home_button != null) {
				home_button.SetBackgroundResource (Resource.Drawable.list_item__selected);
				home_button.Click += HomeButtonClicked;
			}
			
			if (segmented_control != null) {
				// The stored sections and connection state are applied here.
				if (nav_sections != null) {
					SetNavigationSections (nav_sections);
				}
				SetConnectionStatus (is_connected);
				segmented_control.SegmentActivated += HandleSegmentActivated;
			}
			
			if (NavigationManager.Implementation != null) {
				// OnCreate has already subscribed, so the handler is removed before it is added to
				// keep exactly one subscription and avoid handling each event twice.
				NavigationManager.Implementation.DidNavigate -= HandleDidNavigate;
				NavigationManager.Implementation.DidNavigate += HandleDidNavigate;
			}
			
			return view;
		}
		
		public void SetNavigationSections (List<string> sections)
		{
			// The localized "Home" entry is skipped when segments are added because the home
			// button stands for it. Example: ["Home", "Collection", "Browse"] yields two segments.
			var home = Catalog.GetString ("Home");
			if (segmented_control != null) {
				// ToList stores a copy, so later changes to the caller's list don't affect what
				// CreateView re-applies.
				nav_sections = sections.ToList ();
				foreach (var s in sections) {
					if (s != home) {
						segmented_control.AddSegment (s);
					}
				}
				// Leaves no segment checked after the segments are added.
				segmented_control.ClearCheck ();
			} else {
				nav_sections = sections.ToList ();
			}
		}
		
		public void SetConnectionStatus (bool isConnected)
		{
			if (segmented_control != null) {
				is_connected = isConnected;
				if (isConnected)
					segmented_control.SetSegmentsEnabledState (true);
				else {
					// When disconnected, only the Browse segment is disabled and Collection is
					// forced active. Reconnecting re-enables every segment but leaves the
					// selection as it is.
					segmented_control.SetSegmentEnabledState ((int)AutomotiveNavigationType.Browse, false);
					SetActiveNavigationSegment (AutomotiveNavigationType.Collection);
				}
			} else {
				is_connected = isConnected;
			}
		}
		
		public void SetNowPlayingEnabled (bool enabled)
		{
			// Unlike the other setters, this dereferences segmented_control directly, so it needs
			// a created view.
			segmented_control.SetSegmentEnabledState ((int)AutomotiveNavigationType.NowPlaying, enabled);
		}
		
		void HomeButtonClicked (object sender, EventArgs args)
		{
			// Home taps do nothing unless the service is reachable.
			if (Session.IsSelbevioServiceAccessible) {
				segmented_control.ClearCheck ();
				home_button.SetBackgroundResource (Resource.Drawable.list_item__selected);
				
				var e = new TopLevelScopeArgs (0);
				// Copying the delegate to a local means an unsubscribe between the null check and
				// the call cannot leave a null handler to invoke.
				var handler = NavigationActivated;
				if (handler != null)
					handler (sender, e);
			}
		}
		
		void HandleSegmentActivated (object sender, SegmentActivatedEventArgs e)
		{
			navigation_activated = true;
			home_button.SetBackgroundDrawable (null);
			// The +1 keeps 0 free for the home scope. Example: tapping segment 0 (Collection)
			// raises scope 1.
			var args = new TopLevelScopeArgs (e.SegmentIndex + 1);
			var handler = NavigationActivated;
			if (handler != null)
				handler (sender, args);
		}
		
		#region Cleanup
		protected override void DestroyView ()
		{
			if (segmented_control != null) {
				segmented_control.SegmentActivated -= HandleSegmentActivated;
				segmented_control = null;
			}
			if (home_button != null) {
				home_button.Click -= HomeButtonClicked;
				home_button = null;
			}
			if (NavigationManager.Implementation != null)
				NavigationManager.Implementation.DidNavigate -= HandleDidNavigate;
		}
		#endregion
		
		void SetActiveNavigationSegment (AutomotiveNavigationType type)
		{
			if (type == AutomotiveNavigationType.Home) {
				// The UI changes are marshalled to the main thread. The null checks run inside the
				// lambda because DestroyView may have cleared the fields before it executes.
				ThreadAssist.ProxyToMain (() => {
					if (segmented_control != null && home_button != null) {
						segmented_control.ClearCheck ();
						home_button.SetBackgroundResource (Resource.Drawable.list_item__selected);
					}
				});
			} else {
				ThreadAssist.ProxyToMain (() => {
					if (segmented_control != null && home_button != null) {
						segmented_control.SetSelectedSegment ((int)type);
						home_button.SetBackgroundDrawable (null);
					}
				});
			}
		}
		
		void HandleDidNavigate (object sender, DidNavigateEventArgs e)
		{
			// The checks run in order and the first match wins. For example, IDownloadsView
			// selects Collection only while the service is unreachable, and ITopicsView selects
			// Browse only until a segment has been tapped.
			if (player_views.Contains (e.Destination)) {
				SetActiveNavigationSegment (AutomotiveNavigationType.NowPlaying);
			} else if (home_views.Contains (e.Destination)) { 
				SetActiveNavigationSegment (AutomotiveNavigationType.Home);
			} else if (e.Destination == typeof(IDownloadsView) && !Session.IsSelbevioServiceAccessible) {
				SetActiveNavigationSegment (AutomotiveNavigationType.Collection);
			} else if (e.Destination == typeof(ITopicsView) && !navigation_activated) {
				SetActiveNavigationSegment (AutomotiveNavigationType.Browse);
			} else {
				// Any other destination only removes the home highlight and leaves the segment
				// selection unchanged.
				ThreadAssist.ProxyToMain (() => {
					if (home_button != null) {
						home_button.SetBackgroundDrawable (null);
					}
				});
			}
		}
	}
}
