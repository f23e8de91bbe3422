/*
 * Shows a list of tracks to pick for download, with a header area above it, and serves as the view
 * for the SelectDownloadsPresenter registered in CreatePresenters. CreateView builds the base
 * list, and CreateSelectHeaderView then picks one of three headers: a list-row header on tablets,
 * a slide-over artwork header on phones in portrait, or a side artwork panel on phones in
 * landscape. AddHeaderViews then puts the tablet header and a manage-downloads row at the top of
 * the list. The presenter feeds data through the Set methods, and SetDownloadLimit only takes
 * effect if it comes before the first SetListItems, because the limit is read only when the
 * adapter is built. Scroll callbacks are passed on to the slide-over handler, and DestroyView
 * unhooks its events and drops the view references.
 */
using System;
using System.Collections.Generic;

using Android.Widget;
using Android.Views;
using Android.Graphics;
using Android.Views.Animations;
using Android.OS;

using Syroza.Selbevio.UI.Views;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.Localization;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.Data;

using Selbevio.Android.UI;
using Selbevio.Android.UI.Adapters;
using Selbevio.Android.Data;
using Selbevio.Android.Activities;
using Selbevio.Android.Util;
using Android.Content;

namespace Selbevio.Android.Fragments
{
    public class SelectDownloadsFragment : BaseListFragment<SelectDownloadsListAdapter, SelectDownloadListItem, ListItemView>,
                                           ISelectDownloadsView
    {
        /// <summary>
        /// Last state passed to OnScrollStateChanged.
        /// </summary>
        private ScrollState scroll_state;

        private ViewGroup list_wrapper;

        /// <summary>
        /// Only created for phones in portrait, so it stays null on tablets and in landscape, and
        /// every use checks for null first.
        /// </summary>
        private SlideOverHeaderHandler header_handler;

        /// <summary>
        /// Rows that open download management; the ManageDownloadsActivated accessors attach
        /// handlers only to rows already in this list when the handler is added.
        /// </summary>
        private List<ListItemView> manage_downloads_views = new List<ListItemView> ();

        /// <summary>
        /// Found in whichever header gets built; PersonalizedRadioActivated binds to it, so
        /// subscribing before CreateSelectHeaderView runs, or after DestroyView sets it to null,
        /// attaches nothing.
        /// </summary>
        private Selbevio.Android.UI.FadeOnClickImageButton play_button;

        private View artwork_container;

        /// <summary>
        /// Layout inflated into the landscape artwork stub; subclasses can override it.
        /// </summary>
        protected virtual int HeaderLayout { get { return Resource.Layout.collection_header; } }

        private AsyncImageView header_image_view;

        private ListItemView tablet_header_view;

        /// <summary>
        /// Handed to the adapter only when SetListItems first creates it.
        /// </summary>
        private int download_limit;

        /// <summary>
        /// Side length of the square landscape artwork, computed in CreateSelectHeaderView and
        /// reused by SetHeaderImageUri to request an image of matching size.
        /// </summary>
        private int landscape_image_size;

        /// <summary>
        /// Defaults to the screen width in pixels; subclasses can override it.
        /// </summary>
        protected virtual int HeaderMinHeight { get { return Resources.DisplayMetrics.WidthPixels; } }

        /// <summary>
        /// Stored until CreateMessagingFooter copies them into the footer view; changing them later
        /// does not update a footer that already exists.
        /// </summary>
        private string footer_primary_text;
        private string footer_secondary_text;

        /// <summary>
        /// Always false in landscape. In portrait it is true while the spacer has scrolled up by
        /// less than its height minus the snap offset. For example, with height 600 and snap offset
        /// 100, a top of -300 gives 300 &lt; 500, which is true, and a top of -550 gives false.
        /// </summary>
        private bool ShouldHideHeader {
            get {
                if (DeviceHelper.IsLandscape) return false;

                int offset = Math.Abs (header_handler.ListHeaderSpacer.Top);
                int height = header_handler.ListHeaderSpacer.Height - header_handler.SnapToOffsetFromTop;

                return offset < height;
            }
        }
            
        /// <summary>
        /// Wraps the header rows in one vertical layout, so the list gets a single header entry
        /// holding the tablet header (when there is one) and then the manage-downloads row.
        /// </summary>
        private void AddHeaderViews (AbsListView listView, bool showBottomBorder)
        {
            global::Android.Widget.LinearLayout layout = new global::Android.Widget.LinearLayout (Activity) { Orientation = global::Android.Widget.Orientation.Vertical };
            listView.AddHeaderView (layout);

            if (tablet_header_view != null) {
                layout.AddView (tablet_header_view);
            }
                
            ListItemView managePlaylistsHeader = CreateManageDownloadsHeaderView (showBottomBorder);
            layout.AddView (managePlaylistsHeader);
            // Recorded so that SetSyncing and the ManageDownloadsActivated accessors can reach the
            // row.
            manage_downloads_views.Add (managePlaylistsHeader);
           
        }

        /// <summary>
        /// Tablets get a list-row header with its play button made visible. Phones in portrait get
        /// a SlideOverHeaderHandler whose spacer pushes the list below the artwork. Phones in
        /// landscape inflate the artwork stub next to the list and size it to fit the screen
        /// height.
        /// </summary>
        private void CreateSelectHeaderView (View view, bool showBottomBorder)
        {
            if (DeviceHelper.IsTablet) {
                tablet_header_view = CreateTabletHeaderView (true);
                play_button = tablet_header_view.FindViewById<Selbevio.Android.UI.FadeOnClickImageButton> (Resource.Id.play_button);
                play_button.Visibility = ViewStates.Visible;
            } else {
                // Starts from the header view's height, and the activity's own ActionBarHeight
                // replaces it when one is available; only the landscape size calculation uses it.
                int action_bar_height = HeaderView.Height;
                if (Activity is BaseFragmentActivity) {
                    action_bar_height = ((BaseFragmentActivity)Activity).ActionBarHeight;
                }

                if (!DeviceHelper.IsLandscape) {
                    var faded_color = Color.Black;

                    header_handler = new SlideOverHeaderHandler (AdapterView, list_wrapper, Resource.Layout.collection_header);

                    header_handler.FadeToColor = faded_color;
                    FrameLayout ActionBarOverlay = header_handler.HeaderView.FindViewById<FrameLayout> (Resource.Id.actionbar_child_overlay);

                    if (header_handler.HeaderView.LayoutParameters != null) {
                        // The header is 0.5625 of the screen width tall, so a 1080 px wide screen
                        // gives (int)607.5 = 607 px.
                        int calculated_size = (int)(Resources.DisplayMetrics.WidthPixels * 0.5625f);
                        header_handler.HeaderView.LayoutParameters.Height = calculated_size;

                        int nonscroll_size = calculated_size;
                        var t = header_handler.HeaderView.LayoutParameters.Width;
                        // The list spacer gets the same height so the first rows start just below
                        // the header. When the spacer already has layout params only its height
                        // changes; otherwise new params are made with the header's width, and the
                        // overlay is sized to match.
                        if (header_handler.ListHeaderSpacer.LayoutParameters != null) {
                            header_handler.ListHeaderSpacer.LayoutParameters.Height = nonscroll_size;
                        } else {
                            header_handler.ListHeaderSpacer.LayoutParameters = new AbsListView.LayoutParams (t, nonscroll_size);
                            if (ActionBarOverlay.LayoutParameters != null) {
                                ActionBarOverlay.LayoutParameters.Height = nonscroll_size;
                            } else {
                                ActionBarOverlay.LayoutParameters = new FrameLayout.LayoutParams (t, nonscroll_size);
                            }
                        }
                    }

                    // Portrait artwork lives inside the handler's header view, not in the
                    // fragment's view.
                    header_image_view = header_handler.HeaderView.FindViewById<Selbevio.Android.UI.AsyncImageView> (Resource.Id.artwork);

                    header_handler.ShowHeader (true, false);

                    play_button = header_handler.HeaderView.FindViewById<Selbevio.Android.UI.FadeOnClickImageButton> (Resource.Id.play_button);

                } else {
                    // Landscape inflates HeaderLayout into the stub, so the artwork sits beside
                    // the list instead of scrolling over it.
                    ViewStub artwork_container_stub = view.FindViewById<ViewStub> (Resource.Id.artwork_container_stub);
                    artwork_container_stub.LayoutResource = HeaderLayout;
                    artwork_container = artwork_container_stub.Inflate ();

                    header_image_view = view.FindViewById<Selbevio.Android.UI.AsyncImageView> (Resource.Id.artwork);

                    View list_wrapper = view.FindViewById<View> (Resource.Id.list_wrapper);

                    int info_buttons_height = Resources.GetDimensionPixelSize (Resource.Dimension.list_item_min_height);
                    Rect visible_rect = new Rect ();
                    Activity.Window.DecorView.GetWindowVisibleDisplayFrame (visible_rect);
                    // The square fills the height left after the action bar, one list row and the
                    // top of the visible frame. For example, 1080 - (168 + 144 + 63) = 705 px.
                    landscape_image_size = Resources.DisplayMetrics.HeightPixels - (action_bar_height + info_buttons_height + visible_rect.Top);

                    if (view.LayoutParameters != null) {
                        view.LayoutParameters.Height = landscape_image_size;
                    }
                    if (list_wrapper.LayoutParameters != null) {
                        list_wrapper.LayoutParameters.Height = landscape_image_size;
                    }
                    header_image_view.SetMinimumHeight (landscape_image_size);
                    header_image_view.SetMinimumWidth (landscape_image_size);
                    if (artwork_container != null) {
                        artwork_container.LayoutParameters.Width = landscape_image_size;
                    }

                    play_button = view.FindViewById<Selbevio.Android.UI.FadeOnClickImageButton> (Resource.Id.play_button);
                    FrameLayout ActionBarOverlay = view.FindViewById<FrameLayout> (Resource.Id.actionbar_child_overlay);
                    if (ActionBarOverlay != null) {
                        var p = ActionBarOverlay.LayoutParameters;
                        var s = landscape_image_size;
                        ActionBarOverlay.LayoutParameters.Width = s;
                        p.Height = s;
                    }
                }

                // Placeholder artwork, shown on phones until SetHeaderImageUri loads an image;
                // header_image_view is set in both phone branches.
                header_image_view.SetImageResource (Resource.Drawable.no_artwork_large);

                // Only the portrait header has a spacer: a tap scrolls to the list, and a long
                // press raises HeaderActionActivated.
                if (header_handler != null) {
                    header_handler.ListHeaderSpacer.Click += OnArtworkActivated;
                    header_handler.ListHeaderSpacer.LongClick += OnArtworkLongPress;
                }
            }
        }

        /// <summary>
        /// Builds a list-row header with a square image whose sides come from the
        /// list_item_header_image_size dimension.
        /// </summary>
        private ListItemView CreateTabletHeaderView (bool showBottomBorder)
        {
            Selbevio.Android.UI.HeaderListItemView headerView = new Selbevio.Android.UI.HeaderListItemView (Activity, Resource.Layout.list_item_header, null, null);

            var image_size = Resources.GetDimensionPixelSize (Resource.Dimension.list_item_header_image_size);
            headerView.ImageView.LayoutParameters.Height = image_size;
            headerView.ImageView.LayoutParameters.Width = image_size;
            headerView.ImageView.ForceSquare = true;
            headerView.SetBottomBorderVisible (showBottomBorder);
            return headerView;
        }

        private ListItemView CreateManageDownloadsHeaderView (bool showBottomBorder)
        {

            ListItemView manageDownloadsView = new Selbevio.Android.UI.HeaderListItemView (Activity, Resource.Layout.list_item_button_single_line, null, null);

            manageDownloadsView.SetBottomBorderVisible (showBottomBorder);
            manageDownloadsView.SetText (SelbevioCatalog.ManageDownloads);
            return manageDownloadsView;
        }

        /// <summary>
        /// The footer takes the text stored by SetFooterText at the moment it is created.
        /// </summary>
        private SimpleMessagingView CreateMessagingFooter ()
        {
            SimpleMessagingView footerView = new SimpleMessagingView (Activity);
            footerView.SetText (footer_primary_text, footer_secondary_text);
            return footerView;
        }

        /// <summary>
        /// Tapping the portrait artwork scrolls the list past the header.
        /// </summary>
        private void OnArtworkActivated (object sender, EventArgs args)
        {
            if (header_handler != null) {
                header_handler.ScrollToContent ();
            }
        }

        /// <summary>
        /// The delegate is copied to a local before the null check, so it cannot change between the
        /// check and the call.
        /// </summary>
        private void OnArtworkLongPress (object sender, View.LongClickEventArgs args)
        {
            var handler = HeaderActionActivated;
            if (handler != null) {
                handler (sender, args);
            }
        }

        public event EventHandler UnlimitedUpsellActivated;
        /// <summary>
        /// Handlers go straight onto the Click event of each manage-downloads row.
        /// </summary>
        event EventHandler ISelectDownloadsView.ManageDownloadsActivated {
            add {
                manage_downloads_views.ForEach (header => header.Click += value);
            }
            remove {
                manage_downloads_views.ForEach (header => header.Click -= value);
            }
        }
        public event EventHandler PersonalizedRadioActivated {
            add {
                if (play_button != null) {
                    play_button.Click += value;
                }
            }
            remove {
                if (play_button != null) {
                    play_button.Click -= value;
                }
            }
        }

        public event TrackDownloadedAddedHandler TrackAdded;
        public event EventHandler SearchActivated;
        public event EventHandler HeaderActionActivated;

        public void ShowContextMenu (Source source, int index, object userData)
        {
            ShowSourceMenu (source, index, userData);
        }

        /// <summary>
        /// For each manage-downloads row that shows an image, this swaps between the enabled and
        /// disabled sync icons and starts or clears the rotate_sync animation. Rows with no image
        /// view or no drawable are skipped. Each call with true loads and starts a new rotation.
        /// </summary>
        public void SetSyncing (bool syncing)
        {
            foreach (var view in manage_downloads_views) {
                var image_view = view.ImageView;
                if (image_view == null || image_view.Drawable == null) {
                    continue;
                }
                if (!syncing) {
                    image_view.ClearAnimation ();
                }
                int drawable_resid = syncing ? Resource.Drawable.ic_action_return_with_arrows_enabled : Resource.Drawable.ic_action_return_with_arrows_disabled;
                image_view.SetImageResource (drawable_resid);
                if (syncing) {
                    var rotation = AnimationUtils.LoadAnimation (Activity, Resource.Animation.rotate_sync);
                    image_view.StartAnimation (rotation);
                }
            }
        }

        public void SetDownloadLimit (int limit)
        {
            download_limit = limit;
        }

        /// <summary>
        /// Only the tablet header shows this text.
        /// </summary>
        public void SetDownloadsStationText (string primary, string secondary)
        {
            if (tablet_header_view != null) {
                tablet_header_view.SetText (primary, secondary);
            }
        }

        public void SetSearchHidden (bool hidden)
        {
            // unused
        }

        public void SetFooterText (string primary, string secondary)
        {
            footer_primary_text = primary;
            footer_secondary_text = secondary;
        }

        /// <summary>
        /// The artwork is requested as a square: landscape_image_size in landscape, or the screen
        /// width in portrait. The tablet header loads the same URI on its own.
        /// </summary>
        public void SetHeaderImageUri (Uri uri)
        {
            if (header_image_view != null) {
                int size = DeviceHelper.IsLandscape ? landscape_image_size : Resources.DisplayMetrics.WidthPixels;
                header_image_view.LoadUriFromImageStore (uri, size, size);
            }
            if (tablet_header_view != null) {
                tablet_header_view.SetImageUri (uri);
            }
        }

        public void BeginSearch ()
        {
            // unused
        }

        /// <summary>
        /// Landscape uses a list layout without a header, since the artwork sits beside the list
        /// there.
        /// </summary>
        protected override int ListLayout {
            get {
                return Selbevio.Android.Util.DeviceHelper.IsLandscape ? Resource.Layout.base_list_no_header : base.ListLayout;
            }
        }


        /// <summary>
        /// The footer is added as not selectable, so taps on the message do nothing.
        /// </summary>
        protected override void OnAddExtraFooters ()
        {
            SimpleMessagingView footerView = CreateMessagingFooter ();
            AdapterView.AddFooterView (footerView, null, false);
        }

        /// <summary>
        /// The base class handles the state first; the slide-over header then gets it so it can
        /// react when scrolling starts or stops.
        /// </summary>
        public override void OnScrollStateChanged (AbsListView view, ScrollState state)
        {
            base.OnScrollStateChanged (view, state);
            scroll_state = state;
            if (header_handler != null) {
                header_handler.OnScrollStateChanged (state);
            }

        }

        /// <summary>
        /// Scroll positions are passed to the portrait header so it can slide as the list moves.
        /// </summary>
        public override void OnScroll (AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
        {
            base.OnScroll (view, firstVisibleItem, visibleItemCount, totalItemCount);
            if (header_handler != null) {
                header_handler.OnScroll (firstVisibleItem, visibleItemCount, totalItemCount);
            }

        }

        /// <summary>
        /// Phones rebuild the fragment on rotation because the header they build depends on the
        /// orientation; tablets keep it.
        /// </summary>
        public override bool ReloadOnOrientationChange {
            get {
                return !DeviceHelper.IsTablet;
            }
        }

        /// <summary>
        /// list_wrapper has to be found before CreateSelectHeaderView, because the slide-over
        /// handler takes it. The header rows are added afterwards, once the base class has created
        /// AdapterView.
        /// </summary>
        protected override View CreateView (LayoutInflater inflater, ViewGroup parent, Bundle onSaveInstanceState)
        {
            View view = base.CreateView (inflater, parent, onSaveInstanceState);
            list_wrapper = view.FindViewById<ViewGroup> (Resource.Id.list_wrapper);

            SetEmptyImage (Selbevio.Android.Resource.Drawable.empty_state_downloads);

            CreateSelectHeaderView (view, false);
            AddHeaderViews (AdapterView, false);
            return view;
        }

        /// <summary>
        /// The spacer handlers are removed while header_handler still exists, then the references
        /// are dropped, and the adapter is told to clean up before the base view is torn down.
        /// </summary>
        protected override void DestroyView ()
        {
            play_button = null;

            if (header_handler != null) {
                header_handler.ListHeaderSpacer.Click -= OnArtworkActivated;
                header_handler.ListHeaderSpacer.LongClick -= OnArtworkLongPress;
            }

            if (artwork_container != null) {
                artwork_container = null;
            }
            header_handler = null;
            header_image_view = null;

            if (Adapter != null) {
                Adapter.OnDestroy ();
            }
            base.DestroyView ();
        }

        /// <summary>
        /// The presenter is created from a factory that gets this fragment as its view.
        /// </summary>
        protected override void CreatePresenters (Bundle savedInstanceState)
        {
            base.CreatePresenters (savedInstanceState);

            AddPresenter<SelectDownloadsPresenter> (
                () => new SelectDownloadsPresenter (this, true));
        }

        #region ISelectDownloadsView implementation
        /// <summary>
        /// The adapter is created on the first call with the download_limit set at that time; later
        /// calls keep the same adapter and only replace its items.
        /// </summary>
        public void SetListItems (IList<SelectDownloadListItem> listItems)
        {
            if (Adapter == null) {
                Adapter = new SelectDownloadsListAdapter (Activity, download_limit);
            }

            Adapter.TrackListItems = listItems;
        }

        public void AddRangeToList (IList<SelectDownloadListItem> listItems)
        {
        }

        /// <summary>
        /// Calls that arrive before SetListItems has created the adapter are ignored; after that,
        /// the item list is replaced just as SetListItems does.
        /// </summary>
        public void UpdateBadgeStates (IList<SelectDownloadListItem> listItems)
        {
            var adapter = Adapter;
            if (adapter == null) {
                return;
            }

            adapter.TrackListItems = listItems;
        }

        #endregion
    }
}
