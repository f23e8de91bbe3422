/*
 * Shows the now-playing list: a presenter pushes sections in through SetNowPlayingSections, which
 * creates a PlayerListAdapter the first time and installs it through the Adapter setter. When the
 * fragment is also an IPlayerView, CreateView inflates an artwork header, wires taps on its title,
 * subtitle, more button and artwork to track events or the track menu, and registers a global
 * layout listener that sizes a spacer once and then removes itself. The Adapter setter wraps the
 * adapter with that header and a loading footer. OnScroll records how far the header has moved off
 * screen, and OnScrollStateChanged uses that figure to snap the list when scrolling stops.
 * DestroyView detaches the handlers CreateView attached.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;

using Hyena;
using Syroza;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Player;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;

using Android.Support.V7.Media;

using Selbevio.Android.Extensions;
using Selbevio.Android.UI;
using Selbevio.Android.UI.Adapters;
using Selbevio.Android.Activities;
using Selbevio.Android.Util;


namespace Selbevio.Android.Fragments
{
    public class PlayerListFragment : BaseListFragment<PlayerListAdapter, ObjectModel, ListItemView>, IPlayerListView, ViewTreeObserver.IOnGlobalLayoutListener
    {
        /// <summary>
        /// Log tag, also used by the nested FixedHeaderViewListAdapter.
        /// </summary>
        private const string TAG = "PlayerListFragment";
        /// <summary>
        /// Latest state reported to OnScrollStateChanged; artwork_Click ignores taps unless it is
        /// Idle.
        /// </summary>
        private ScrollState scroll_state;
        /// <summary>
        /// Backing value for State, which can hold Unknown even though Unknown is never forwarded
        /// to the base.
        /// </summary>
        private ListViewState list_view_state;

        /// <summary>
        /// Created in CreateView and handed to every PlayerListAdapter made here; its clicks become
        /// AutoPlayToggleActivated.
        /// </summary>
        private AutoplayFooterView autoplay_footer;

        /// <summary>
        /// Non-null only when the fragment is an IPlayerView; it decides whether the adapter gets
        /// wrapped and whether OnScroll and OnGlobalLayout do any work.
        /// </summary>
        protected ViewGroup list_header_container;
        protected TextView current_track_artwork_title, current_track_artwork_subtitle;
        protected ImageView more_button;
        protected SpacerView current_track_artwork_spacer;
        protected PlayerArtworkScrollView artwork_scroll_view;
        protected ViewFlipper track_info_presets_flipper;

        /// <summary>
        /// Kept so an adapter created later by SetNowPlayingSections starts with the current
        /// setting.
        /// </summary>
        bool display_artists;

        int current_track_index = -1;
        /// <summary>
        /// Header off-screen amount from 0 to 100, written by OnScroll and read by
        /// OnScrollStateChanged to pick a snap target.
        /// </summary>
        int last_artwork_offscreen_percentage;

        public PlayerListFragment()
        {
        }

        #region XAbstracts

        protected override int ListLayout { get { return Resource.Layout.fragment_player_list; } }

        protected override void CreatePresenters (Bundle savedInstanceState)
        {
            base.CreatePresenters (savedInstanceState);
            // The presenter is built from the AddPresenter factory and receives this fragment as
            // its view.
            AddPresenter(() => new PlayerListPresenter(this, true));
        }

        #endregion

        #region EventHandler handlers

        /// <summary>
        /// Runs on every layout pass until the list and header have real, differing bottoms, then
        /// sizes the spacer and unregisters. Portrait example: width 1080 and padding 8 give (1080
        /// - 16) / 3 = 354; list bottom 1800 and header bottom 1500 leave 300, so the spacer's
        /// minimum height is 300.
        /// </summary>
        public void OnGlobalLayout()
        { 
            // The views may not exist yet or may have been cleared by DestroyView; returning
            // leaves the listener registered for a later pass.
            if (AdapterView == null
                || list_header_container == null
                || current_track_artwork_spacer == null)
                return;

            if (AdapterView.Bottom > 0 && list_header_container.Bottom > 0 && 
                list_header_container.Bottom != AdapterView.Bottom) {
                int single_padding  = Resources.GetDimensionPixelSize (Resource.Dimension.spacer_xsmall);
                int artwork_size    = 0;
                int not_artwork_size = 0;

                // In landscape only half the screen width counts, so a 1920-pixel width with
                // padding 8 gives (960 - 16) / 3 = 314.
                if (Resources.Configuration.Orientation == global::Android.Content.Res.Orientation.Landscape) {
                    artwork_size = (Resources.DisplayMetrics.WidthPixels / 2 - single_padding * 2) / 3;
                    // Math.Max turns a header that ends below the list into 0 instead of a
                    // negative height.
                    not_artwork_size = Math.Max (0, AdapterView.Bottom - list_header_container.Bottom);
                } else {
                    artwork_size = (Resources.DisplayMetrics.WidthPixels - single_padding * 2) / 3;
                    not_artwork_size = Math.Max (0, AdapterView.Bottom - list_header_container.Bottom);
                }

                current_track_artwork_spacer.SetMinimumHeight (Math.Min (artwork_size, not_artwork_size));
                // Removal makes the sizing happen once; left registered, it would run on every
                // later layout pass.
                AdapterView.ViewTreeObserver.SafeRemoveOnGlobalLayoutListener (this);
            }
        }
        #endregion

        protected override View CreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View root = base.CreateView (inflater, container, savedInstanceState);

            // Created even without a header, because SetNowPlayingSections and SetIsAutoPlayOn use
            // it in every case.
            autoplay_footer = new AutoplayFooterView(inflater.Context);
            autoplay_footer.Click += AutoplayFooter_Click;

            // A plain PlayerListFragment skips all of this, so every header field stays null.
            if (this is IPlayerView) {
                // Inflated without a parent; it is attached to the list only when the Adapter
                // setter wraps the adapter.
                list_header_container = (ViewGroup)inflater.Inflate (Resource.Layout.list_header_player, null, false);
                current_track_artwork_title = list_header_container.FindViewById<TextView> (Resource.Id.playerlist_item_title);
                current_track_artwork_subtitle = list_header_container.FindViewById<TextView> (Resource.Id.playerlist_item_subtitle);
                more_button = list_header_container.FindViewById<ImageView>(Resource.Id.more_button);

                if (current_track_artwork_title != null) {
                    current_track_artwork_title.Click += OnMetadataActivated;
                    current_track_artwork_title.LongClick += OnMetadataActionActivated;
                }
                if (current_track_artwork_subtitle != null) {
                    current_track_artwork_subtitle.Click += OnMetadataActivated;
                    current_track_artwork_subtitle.LongClick += OnMetadataActionActivated;
                }
                if (more_button != null) {
                    more_button.Click += OnMetadataActivated;
                    more_button.LongClick += OnMetadataActionActivated;
                }

                // This view is not null-checked, so the header layout must contain it.
                artwork_scroll_view = list_header_container.FindViewById<PlayerArtworkScrollView>(Resource.Id.playerlist_scroll_view);
                artwork_scroll_view.CurrentTrackArtworkClick = artwork_Click;
                artwork_scroll_view.CurrentTrackArtworkLongClick = artwork_LongClick;

                int single_padding = Resources.GetDimensionPixelSize (Resource.Dimension.spacer_xsmall);
                int double_padding = single_padding * 2;
                // The artwork area is as tall as the screen width minus two paddings, e.g. 1080 -
                // 16 = 1064 pixels.
                artwork_scroll_view.LayoutParameters.Height = Resources.DisplayMetrics.WidthPixels - double_padding;

                current_track_artwork_spacer = list_header_container.FindViewById<SpacerView>(Resource.Id.store_header_spacer);
                // The flipper comes from the fragment's root layout, not from the header.
                track_info_presets_flipper = root.FindViewById<ViewFlipper>(Resource.Id.track_info_presets);

                bool is_landscape = Resources.Configuration.Orientation == global::Android.Content.Res.Orientation.Landscape;
                // Track metadata appears over the artwork only in portrait on phones.
                artwork_scroll_view.SetTrackMetadataVisibility(!is_landscape && !DeviceHelper.IsTablet);

                AdapterView.ViewTreeObserver.AddOnGlobalLayoutListener (this);
            }

            return root;
        }

        /// <summary>
        /// Each handler is removed before its field is set to null, so the inflated views stop
        /// calling into this fragment once the view is gone.
        /// </summary>
        protected override void DestroyView ()
        {
            // Assumes CreateView ran, because the footer is not null-checked.
            autoplay_footer.Click -= AutoplayFooter_Click;
            autoplay_footer = null;

            if (list_header_container != null) {
                list_header_container = null;

                if (current_track_artwork_title != null) {
                    current_track_artwork_title.Click -= OnMetadataActivated;
                    current_track_artwork_title.LongClick -= OnMetadataActionActivated;
                    current_track_artwork_title = null;
                }
                if (current_track_artwork_subtitle != null) {
                    current_track_artwork_subtitle.Click -= OnMetadataActivated;
                    current_track_artwork_subtitle.LongClick -= OnMetadataActionActivated;
                    current_track_artwork_subtitle = null;
                }
                if (more_button != null) {
                    more_button.Click -= OnMetadataActivated;
                    more_button.LongClick -= OnMetadataActionActivated;
                    more_button = null;
                }
                artwork_scroll_view = null;
            }

            base.DestroyView ();
        }

        /// <summary>
        /// The setter tears down the old adapter before installing the new one. With a header
        /// present, the adapter is wrapped together with the header and the loading footer;
        /// otherwise it is set directly, so assigning null clears the list.
        /// </summary>
        public override PlayerListAdapter Adapter {
            get  {
                return base.Adapter;
            }
            set {
                var current_adapter = Adapter;
                if (current_adapter != null) {
                    // OnDestroyAdapter runs before the adapter's own OnDestroy.
                    OnDestroyAdapter (current_adapter);
                    current_adapter.OnDestroy ();
                }

                if (value != null) {
                    OnCreateAdapter (value);
                }

                if (value != null && list_header_container != null) {
                    var header_view = new ListView.FixedViewInfo(AdapterView as ListView){
                        View = list_header_container,
                        IsSelectable = false,
                        Data = null
                    };

                    // In the wrapped form the loading indicator is always the single footer.
                    var footer_view = new ListView.FixedViewInfo(AdapterView as ListView){
                        View = list_loading_indicator,
                        IsSelectable = false,
                        Data = null
                    };

                    var header_infos = new List<ListView.FixedViewInfo> { header_view };
                    var footer_infos = new List<ListView.FixedViewInfo> { footer_view };

                    var header_adapter = new FixedHeaderViewListAdapter(header_infos, footer_infos, value);
                    AdapterView.Adapter = header_adapter;
                } else {
                    AdapterView.Adapter = value;
                }
            }
        }

        /// <summary>
        /// The getter returns the stored value, so after Unknown is set State reads Unknown while
        /// the base keeps its previous state.
        /// </summary>
        public override ListViewState State {
            get {
                return list_view_state;
            }

            set {
                if (value != ListViewState.Unknown) {
                    base.State = value;
                }
                list_view_state = value;
            }
        }

        /// <summary>
        /// Header/footer adapter whose IsEnabled logs an out-of-bounds position and reports it as
        /// enabled instead of throwing.
        /// </summary>
        protected class FixedHeaderViewListAdapter : HeaderViewListAdapter
        {
            public FixedHeaderViewListAdapter(List<ListView.FixedViewInfo> headerInfo, List<ListView.FixedViewInfo> footerInfo, IListAdapter adapter)
                : base(headerInfo, footerInfo, adapter)
            {
            }

            public override bool IsEnabled(int position)
            {
                try {
                    return base.IsEnabled(position);
                } catch (Java.Lang.IndexOutOfBoundsException e) {
                    Log.Error(TAG, e, "We were out of bounds!");
                    return true;
                }
            }
        }

        public void SetCurrentTrackIndex(int index)
        {
            current_track_index = index;
        }

        /// <summary>
        /// Raises TrackActionActivated with the current artwork as the payload; analytics are sent
        /// only when there is a subscriber.
        /// </summary>
        void artwork_LongClick(object sender, EventArgs args)
        {
            if (TrackActionActivated != null) {
                TrackActionActivated(sender, artwork_scroll_view.CurrentTrackArtwork);
                SendSourceCardSegmentEvent("Long Press", "Image", "Track");
            }
        }

        void artwork_Click(object sender, EventArgs args)
        {
            // A touch that ends a scroll or fling over the artwork must not count as a tap.
            if (scroll_state != ScrollState.Idle)
                return;

            if (TrackActivated != null) {
                TrackActivated(sender, EventArgs.Empty);
                SendSourceCardSegmentEvent("Short Press", "Image", "Track");
            }
        }

        /// <summary>
        /// Short presses on the title, subtitle or more button open the menu for the frontend's
        /// current track.
        /// </summary>
        void OnMetadataActivated(object sender, EventArgs args)
        {
            ShowTrackMenu (SelbevioPlayerFrontend.CurrentTrack, 0, args);
            SendSourceCardSegmentEvent("Short Press", "Text", "Ellipses/Metadata");
        }

        /// <summary>
        /// Long presses open the same menu as short presses; only the analytics label differs.
        /// </summary>
        void OnMetadataActionActivated(object sender, View.LongClickEventArgs args)
        {
            ShowTrackMenu (SelbevioPlayerFrontend.CurrentTrack, 0, args);
            SendSourceCardSegmentEvent("Long Press", "Text", "Ellipses/Metadata");
        }

        #region IPlayerListView implementation

        /// <summary>
        /// Of these events, the code here raises only TrackActivated, TrackActionActivated and
        /// AutoPlayToggleActivated.
        /// </summary>
        public event Action<object, object> SourceActionActivated;
        public event Action<object, object> StationOptionActivated;
        public event Action<object, object> AutoPlayToggleActivated;
        public event Action<object, object> TrackActivated;
        public event Action<object, object> TrackActionActivated;
        public event Action<object, object> MetadataActivated;
        public event Action<object, object> MetadataActionActivated;

        /// <summary>
        /// Setting SourceContextForTracks comes first. The adapter is then created through the
        /// Adapter setter so it gets wrapped with the header. Sections are handed over only when
        /// there is a source, a non-empty queue or a named station; otherwise the list state
        /// becomes Empty and the adapter keeps its previous contents.
        /// </summary>
        public void SetNowPlayingSections (Source nowPlayingSource, List<PlaybackKey> nowPlayingKeys, ListModel<Track> nowPlayingTracks, ListModel<Source> queuedSources, Station selectedStation, bool resetting)
        {
            SourceContextForTracks = nowPlayingSource;

            var adapter = Adapter;

            if (adapter == null) {
                adapter = new PlayerListAdapter(Activity, autoplay_footer, display_artists);
                Adapter = adapter;
            }

            var has_source = nowPlayingSource != null;
            var has_queue = queuedSources != null && queuedSources.Count > 0;
            // A station with a null or empty name counts as no station.
            var has_selected_station = selectedStation != null && !String.IsNullOrEmpty (selectedStation.Name);

            if (has_source || has_queue || has_selected_station) {
                adapter.SetNowPlayingSections(nowPlayingSource,
                                          nowPlayingKeys,
                                          nowPlayingTracks,
                                          queuedSources,
                                          selectedStation);


                // The scroll count is reset only when sections were set and the caller asked for a
                // reset.
                if (resetting) {
                    ResetScrollCount();
                }
            } else {
                this.State = ListViewState.Empty;
            }
        }

        /// <summary>
        /// Returns false when no adapter exists yet; otherwise returns whatever SetQueueOnly
        /// reports.
        /// </summary>
        public bool TryReplaceQueueWith (ListModel<Source> queue)
        {
            PlayerListAdapter adapter = Adapter;
            return adapter != null && adapter.SetQueueOnly (queue);
        }

        /// <summary>
        /// Returns false when there is no adapter to refresh.
        /// </summary>
        public bool TryReloadAdapter ()
        {
            PlayerListAdapter adapter = Adapter;

            if (adapter != null) {
                adapter.NotifyDataSetChanged ();
                return true;
            } else {
                return false;
            }
        }

        public void SetSource(Source source)
        {
        }

        public void SetShowHeader (bool show)
        {
        }

        /// <summary>
        /// Needs the footer from CreateView; it is null after DestroyView.
        /// </summary>
        public void SetIsAutoPlayOn(bool isAutoplay)
        {
            this.autoplay_footer.SetAutoPlayStatus (isAutoplay);
        }

        /// <summary>
        /// Stores the flag for future adapters and pushes it to the current one, if any.
        /// </summary>
        public void SetDisplayArtists(bool displayArtists)
        {
            display_artists = displayArtists;
            var adapter = Adapter;

            if (adapter != null) {
                adapter.DisplayArtists = display_artists;
            }
        }
        /// <summary>
        /// The event is raised with this fragment as sender, not the footer.
        /// </summary>
        private void AutoplayFooter_Click(object sender, EventArgs args)
        {
            if(AutoPlayToggleActivated != null)
                AutoPlayToggleActivated(this, EventArgs.Empty);
        }

        /// <summary>
        /// When wrapped, the count includes the header and footer, so this is true only when the
        /// whole list fits on screen.
        /// </summary>
        bool AllItemsAreVisible { get { return AdapterView.LastVisiblePosition + 1 == AdapterView.Count; } }

        /// <summary>
        /// Hook for subclasses, called with the new 0–100 value each time it changes; it does
        /// nothing here.
        /// </summary>
        protected virtual void HeaderScrolledOffScreenBy (int percent)
        {
        }

        public override void OnScrollStateChanged (AbsListView view, ScrollState state)
        {
            base.OnScrollStateChanged (view, state);

            scroll_state = state;

            // No snapping on Gingerbread or older, while still moving, when everything fits, or
            // once the header is fully off screen.
            if(DeviceHelper.IsGingerbreadOrLower || state != ScrollState.Idle || AllItemsAreVisible || last_artwork_offscreen_percentage >= 100)
                return;

            // At most half hidden snaps back to the top; more than half snaps to position 2. Post
            // defers the scroll until after the current callback.
            if (last_artwork_offscreen_percentage <= 50) {
                view.Post (() => view.SmoothScrollToPositionFromTop(0, 0));
            } else {
                view.Post (() => view.SmoothScrollToPositionFromTop(2, 0));
            }
        }

        public override void OnScroll (AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
        {
            base.OnScroll (view, firstVisibleItem, visibleItemCount, totalItemCount);

            if (list_header_container == null)
                return;

            // Max with 1 avoids dividing by zero before the header has been measured.
            int header_height = Math.Max (list_header_container.MeasuredHeight, 1);
            int artwork_top_fixed = list_header_container.Top;

            // The header's top goes negative as it scrolls up. Example: top -300 and height 800
            // give -30000 / 800 = -37 after integer truncation, and Abs turns that into 37.
            int percent = Convert.ToInt32 (artwork_top_fixed * 100 / header_height);
            percent = Math.Abs (percent > 100 ? 100 : percent);
            // Once the first visible item is past position 1, the header counts as fully off
            // screen.
            percent = firstVisibleItem > 1 ? 100 : percent;

            // The hook fires only on change, and the same expression stores the new value.
            if (last_artwork_offscreen_percentage != percent) {
                HeaderScrolledOffScreenBy (last_artwork_offscreen_percentage = percent);
            }
        }

        #region Intercept buttons presses when player is open

        /// <summary>
        /// Returns true only when the player slider is open and the touch point falls within the
        /// artwork view's hit rectangle. A missing activity, slider or artwork view gives false.
        /// </summary>
        public override bool OnTouchEventIntercepted (MotionEvent e)
        {
            var activity = Activity as BaseFragmentActivity;
            if(activity == null)
                return false;

            if(activity.PlayerSlider == null) {
                Log.Warning(TAG, "OnTouchEventIntercepted: PlayerSlider was null");
                return false;
            }

            if(artwork_scroll_view == null) {
                Log.Warning(TAG, "OnTouchEventIntercepted: artwork_scroll_view was null");
                return false;
            }

            if(activity.PlayerSlider.IsOpened) {
                Rect bounds = new Rect ();
                artwork_scroll_view.GetHitRect (bounds);

                return bounds.Contains ((int)e.GetX (), (int)e.GetY ());
            } else
                return false;
        }

        #endregion

        #endregion
    }
}
