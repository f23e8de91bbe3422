/*
 * Provides the spotlight card views, each showing one SpotlightListItem. The adapter-based stories
 * override CreateListView, GetItemListSlice, CreateAdapter, CreateView and PopulateView, and hand
 * CreateView and PopulateView to the adapter as its view factory and binder. GetItemListSlice caps
 * the content and stores item_display_count, which PopulateView reads later, so the slice has to
 * be taken before cells are populated. The carousel shows a horizontal list, and the
 * keep-listening variant ends it with a spacer cell that lies over a search cell and hit-tests
 * touches for that cell's buttons. The singlet shows the first content item as square artwork on a
 * blurred background, and the education story appends a footer row to an embedded list.
 */
using System;
using Android.Widget;
using Selbevio.Android.UI.Adapters;
using Android.Content;
using System.Collections.Generic;
using Android.Graphics;
using Syroza.Selbevio;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;
using Android.Util;
using Syroza.Android.UI.Drawables;
using Android.Graphics.Drawables;
using Syroza.Selbevio.Data;
using Android.Views;
using System.Linq;

namespace Selbevio.Android.UI
{
    /// <summary>
    /// Horizontal carousel of at most max_item_display_count cells. Each populated cell is narrowed
    /// by item_tease_amount pixels.
    /// </summary>
    public class SpotlightCarouselStory : SpotlightAdapterListItemView
    {
        private int item_side_padding;
        private int item_tease_amount;
        private CarouselItemSize item_size;
        /// <summary>
        /// Set by GetItemListSlice and used by PopulateView to recognise the last cell.
        /// </summary>
        private int item_display_count;
        private int max_item_display_count;

        /// <summary>
        /// Dimension values are read as pixel sizes, and the display cap comes from an integer
        /// resource.
        /// </summary>
        public SpotlightCarouselStory(Context context, Action<object, int, int, SpotlightContentItem> itemActivated, Action<object, int, int, SpotlightContentItem, object> itemActionActivated, int position, CarouselItemSize itemSize)
            : base(context, itemActivated, itemActionActivated, position)
        {
            item_size = itemSize;
            item_tease_amount = Resources.GetDimensionPixelSize(Resource.Dimension.spotlight_gallery_tease_amount);
            max_item_display_count = Resources.GetInteger(Resource.Integer.spotlight_carousel_max_display_items);
            item_side_padding = Resources.GetDimensionPixelSize(Resource.Dimension.standard_inset);
        }

        protected int ItemSidePadding
        {
            get
            {
                return item_side_padding;
            }
        }

        public HorizontalList CarouselView
        {
            get
            {
                // This cast holds because CreateListView always returns a HorizontalList.
                return (HorizontalList)ListView;
            }
        }

        protected override IAdapterView CreateListView()
        {
            var list_view = new HorizontalList(Context);

            list_view.Scrolled += OnCarouselScrolled;

            // MatchGridView takes its column count from the spotlight_grid_columns resource, and
            // any other size uses a single column.
            if (item_size == CarouselItemSize.MatchGridView)
            {
                list_view.NumColumns = Resources.GetInteger(Resource.Integer.spotlight_grid_columns);
            }
            else
            {
                list_view.NumColumns = 1;
            }

            return list_view;
        }

        /// <summary>
        /// On every scroll, each grid cell gets the carousel's current ScrollX and ParentWidth. The
        /// type check skips spacers and any position that returns no view.
        /// </summary>
        void OnCarouselScrolled(object sender, EventArgs args)
        {
            var carousel = (HorizontalList)sender;

            for (int i = 0; i < carousel.Adapter.Count; i++)
            {
                var carousel_item_view = carousel.GetItemViewAt(i);

                if (carousel_item_view is SpotlightContentGridItemView)
                {
                    ((SpotlightContentGridItemView)carousel_item_view).OnParentScrolled(carousel.ScrollX, ParentWidth);
                }
            }
        }

        /// <summary>
        /// CreateView and PopulateView are passed as method groups, so the adapter calls back into
        /// this instance.
        /// </summary>
        protected override SpotlightContentItemListAdapter CreateAdapter(SpotlightListItem item, List<SpotlightContentItem> contentItems)
        {
            return new SpotlightContentItemListAdapter(Context, CreateView, PopulateView, contentItems);
        }

        protected override global::Android.Views.View CreateView(int position, global::Android.Views.View.IOnClickListener activated, global::Android.Views.View.IOnClickListener action_activated)
        {
            return new SpotlightContentGridItemView(Context, activated, action_activated);
        }

        protected override List<SpotlightContentItem> GetItemListSlice(SpotlightListItem item)
        {
            // For example, 12 items with a cap of 8 show 8, and 3 items with the same cap show 3.
            item_display_count = Math.Min(item.Content.Count, max_item_display_count);

            return item.Content.Take(item_display_count).ToList();
        }

        protected override void PopulateView(SpotlightContentItem model, global::Android.Views.View view)
        {
            SpotlightContentGridItemView grid_item = (SpotlightContentGridItemView)view;

            grid_item.SetItem(model);
            // Only stations get a leading icon. The other three icon arguments, and the first one
            // for non-stations, are passed as 0.
            int primary_icon_resource_id = model.IsStation ? Resource.Drawable.miniplayer_station_icon_dark : 0;
            grid_item.SetPrimaryTextIcon(
                primary_icon_resource_id, 
                0, 
                0, 
                0);

            // When the tag carries position info and this is the last displayed cell, a right
            // margin of half the side padding is added, so a 32 px inset gives 16 px. Right
            // padding is cleared in both branches.
            if (view.Tag is ListItemPositionInfo)
            {
                ListItemPositionInfo list_item_position_info = (ListItemPositionInfo)view.Tag;
                if (list_item_position_info.PositionInList == item_display_count - 1)
                {
                    grid_item.SetContainerMarginRight(item_side_padding / 2);
                }

                grid_item.SetContainerPaddingRight(0);
            }
            else
            {
                grid_item.SetContainerPaddingRight(0);
            }

            // Large cells also get a left padding of half the side padding.
            if (item_size == CarouselItemSize.Large)
            {
                grid_item.SetContainerPaddingLeft(item_side_padding / 2);
            }

            grid_item.SetContainerPaddingTop(0);

            // Shortens the cell by the tease amount.
            grid_item.CellWidth -= item_tease_amount;
            grid_item.ParentWidth = ParentWidth;
        }
    }

    /// <summary>
    /// Vertical fixed-height list whose item cap is passed in by the caller instead of read from
    /// resources.
    /// </summary>
    public class SpotlightEmbeddedListViewStory : SpotlightAdapterListItemView
    {
        protected int item_display_count;
        protected int max_item_display_count;

        public SpotlightEmbeddedListViewStory(Context context, Action<object, int, int, SpotlightContentItem> itemActivated, Action<object, int, int, SpotlightContentItem, object> itemActionActivated, int position, int itemDisplayCount)
            : base(context, itemActivated, itemActionActivated, position)
        {
            max_item_display_count = itemDisplayCount;
        }

        protected override global::Android.Views.View CreateView(int position, global::Android.Views.View.IOnClickListener activated, global::Android.Views.View.IOnClickListener action_activated)
        {
            return new SpotlightContentListItemView(Context, activated, action_activated);
        }

        protected override void PopulateView(SpotlightContentItem model, global::Android.Views.View view)
        {
            var list_item_view = (SpotlightContentListItemView)view;
            list_item_view.SetItem(model);
        }

        protected override IAdapterView CreateListView()
        {
            return new FixedHeightListView(Context);
        }

        protected override SpotlightContentItemListAdapter CreateAdapter(SpotlightListItem item, List<SpotlightContentItem> contentItems)
        {
            return new SpotlightContentItemListAdapter(Context, CreateView, PopulateView, contentItems);
        }

        protected override List<SpotlightContentItem> GetItemListSlice(SpotlightListItem item)
        {
            // Stores the capped count, so 2 items with a cap of 5 yield 2 rows.
            item_display_count = System.Math.Min(item.Content.Count, max_item_display_count);

            return item.Content.Take(item_display_count).ToList();
        }
    }

    /// <summary>
    /// Shows only the first content item, as square artwork over a blurred copy of itself, with its
    /// comment text and attribution beneath.
    /// </summary>
    public class SpotlightSingletStory : SpotlightListItemView, INestedAdapterView
    {
        protected SpotlightContentItem content_item;
        protected Action<object, int, int, SpotlightContentItem> item_activated;
        protected Action<object, int, int, SpotlightContentItem, object> item_action_activated;
        protected ViewGroup background_container;
        protected AsyncImageView artwork_image;
        protected TextView comment_text;
        protected TextView comment_attribution;
        protected GridListItemView artwork_grid_item;

        protected int side_padding;
        /// <summary>
        /// Passed back as the card position in both click callbacks.
        /// </summary>
        protected int card_position;

        public SpotlightSingletStory(Context context, Action<object, int, int, SpotlightContentItem> itemActivated, Action<object, int, int, SpotlightContentItem, object> itemActionActivated, int position)
            : base(context, false)
        {
            item_activated = itemActivated;
            item_action_activated = itemActionActivated;
            card_position = position;

            // Half-inset padding that SetParentWidth takes off each side of the artwork.
            side_padding = Resources.GetDimensionPixelSize(Resource.Dimension.standard_inset_half);

            // Sets up the header and background containers before the inflated content is added to
            // content_container.
            InitializeBackgroundContainerAndHeaderTitle();
            InitializeContentView();
        }

        void InitializeBackgroundContainerAndHeaderTitle()
        {
            header_title.SetTextColor(Color.White);

            background_container = FindViewById<ViewGroup>(Resource.Id.background_container);
            background_container.SetBackgroundColor(Resources.GetColor(Resource.Color.header_icon_background));

            var background_header_container = FindViewById<View>(Resource.Id.header_mask_container);
            background_header_container.SetPadding(0, Resources.GetDimensionPixelSize(Resource.Dimension.spotlight_singlet_art_padding), 0, 0);
        }
        
        void InitializeContentView()
        {
            var inflater = LayoutInflater.FromContext(Context);

            var content_view = inflater.Inflate(Resource.Layout.spotlight_singlet_content, null, false);

            InitializeArtwork(content_view);
            InitializeCommentTextViews(content_view);

            var content_container = FindViewById<ViewGroup>(Resource.Id.content_container);
            content_container.AddView(content_view);
        }

        void InitializeArtwork(View contentView)
        {
            artwork_grid_item = contentView.FindViewById<GridListItemView>(Resource.Id.artist_cell);
            // Strips the grid cell down to its badge by removing its background, text, padding and
            // explicit marker.
            artwork_grid_item.SetContainerBackground(null);
            artwork_grid_item.SetText(null, null, null);
            artwork_grid_item.SetContainerPadding(0, 0, 0, 0);
            artwork_grid_item.SetTertiaryExplicitContainerVisibility(false);

            artwork_image = contentView.FindViewById<AsyncImageView>(Resource.Id.artwork_image);
            artwork_image.Click += OnArtworkClicked;
            artwork_image.LongClick += OnArtworkLongClicked;
        }

        void InitializeCommentTextViews(View contentView)
        {
            comment_text = contentView.FindViewById<TextView>(Resource.Id.comment_text);
            comment_attribution = contentView.FindViewById<TextView>(Resource.Id.comment_attribution);
        }

        /// <summary>
        /// Stores the item even when it has no content; in that case the previous artwork stays. If
        /// the first content item is the same object (==) as before, only the badge is refreshed
        /// and no image is requested again.
        /// </summary>
        public override void SetItem(SpotlightListItem item)
        {
            list_item = item;

            if (item.Content == null ||
                item.Content.Count == 0)
            {
                return;
            }

            if (content_item == item.Content[0])
            {
                artwork_grid_item.SetBadgeIcon(content_item.BadgeState);
                return;
            }

            content_item = item.Content[0];

            // Resets the background and shows the placeholder art before the asynchronous load, so
            // a new item never shows the previous item's art.
            background_container.SetBackgroundColor(Resources.GetColor(Resource.Color.header_icon_background));
            artwork_image.SetImageResource(Resource.Drawable.unknown_artist_body);
            artwork_grid_item.SetBadgeIcon(content_item.BadgeState);
            artwork_grid_item.SetBadgeType(
                content_item.IsLiveRadio
                    ? BadgeType.Live
                    : BadgeType.None
            );

            // The requested size comes from the artwork's current layout params, which
            // SetParentWidth sets.
            Session.Images.Get(
                content_item.ContentUri,
                artwork_image.LayoutParameters.Width,
                artwork_image.LayoutParameters.Height,
                OnArtworkLoaded
            );

            comment_text.Text = content_item.Tertiary;
            // Without a username, the attribution is hidden with Gone, so it takes no space.
            if (! String.IsNullOrEmpty(content_item.Username))
            {
                comment_attribution.SetBoolAsViewState(true, ViewStates.Invisible);
                // Localised "{0} by {1}": {0} is RelativeTime and {1} is Username, so "3h" gives
                // "3h by " followed by the user's name.
                var format_string = Vernacular.Catalog.GetString("{0} by {1}", "{0} is the time the comment was written, {1} is the author's name");
                comment_attribution.Text = String.Format(format_string, content_item.RelativeTime, content_item.Username);
            }
            else
            {
                comment_attribution.SetBoolAsViewState(false, ViewStates.Gone);
            }
        }

        void OnArtworkLoaded(Uri uri, Syroza.Android.UI.Drawables.SelfDisposingBitmapDrawable drawable, bool cancelled)
        {
            // A result is dropped if it was cancelled, came with no drawable, or belongs to a URI
            // that no longer matches content_item. This last case is a late load for an item that
            // has since been replaced.
            if (cancelled ||
                drawable == null ||
                uri != content_item.ContentUri)
            {
                return;
            }

            artwork_image.SetImageDrawable(drawable);
            // The same drawable is blurred to fill the card background.
            background_container.SetBlurredBackground(drawable, true, true);
        }

        void OnArtworkClicked(object sender, EventArgs args)
        {
            if (item_activated != null)
            {
                // The row index is always 0 because the card holds one item.
                item_activated(sender, card_position, 0, content_item);
            }
        }

        void OnArtworkLongClicked(object sender, EventArgs args)
        {
            if (item_action_activated != null)
            {
                item_action_activated(sender, card_position, 0, content_item, null);
            }
        }

        /// <summary>
        /// Makes the background a width × width square and fits the artwork inside it, inset on
        /// both sides. For example, width 1080 with 24 px padding gives a 1080 × 1080 background
        /// and 1032 × 1032 artwork.
        /// </summary>
        public void SetParentWidth(int width)
        {
            var frame_layout_params = background_container.LayoutParameters;
            var artwork_layout_params = artwork_image.LayoutParameters;

            artwork_layout_params.Width = frame_layout_params.Width = width;
            artwork_layout_params.Height = frame_layout_params.Height = width;

            background_container.LayoutParameters = frame_layout_params;

            // The inset is applied only after the background params have been assigned, and the
            // height is then set equal to the reduced width to keep the artwork square.
            artwork_layout_params.Width -= (2 * side_padding);
            artwork_layout_params.Height = artwork_layout_params.Width;
            artwork_image.LayoutParameters = artwork_layout_params;
        }
    }

    /// <summary>
    /// A carousel sized like the grid, whose last adapter position is a spacer view. A search cell
    /// is placed behind the list at the right edge, and touches on the spacer are mapped onto that
    /// cell's two buttons.
    /// </summary>
    public class SpotlightKeepListeningStory : SpotlightCarouselStory
    {
        /// <summary>
        /// Width of the most recently populated grid cell. It sizes the spacer and the search cell.
        /// </summary>
        private int cell_width;
        private View search_cell;
        private Button youfm_button;
        private Button search_button;
        private View list_spacer_view;

        /// <summary>
        /// Read only once, when the search cell's buttons are first set up during SetItem. Later
        /// changes do not update the button text.
        /// </summary>
        public string UserStationName;

        public EventHandler<SpotlightContentEventArgs> TasteProfileActivated;
        public EventHandler<SpotlightContentEventArgs> SearchActivated;

        public SpotlightKeepListeningStory(Context context, Action<object, int, int, SpotlightContentItem> itemActivated, Action<object, int, int, SpotlightContentItem, object> itemActionActivated, int position)
            : base(context, itemActivated, itemActionActivated, position, CarouselItemSize.MatchGridView)
        { }

        /// <summary>
        /// Created on first access; the same view is returned every time after that.
        /// </summary>
        View ListSpacerView
        {
            get
            {
                if (list_spacer_view == null)
                    list_spacer_view = CreateListSpacerView();

                return list_spacer_view;
            }
        }

        protected override SpotlightContentItemListAdapter CreateAdapter(SpotlightListItem item, List<SpotlightContentItem> contentItems)
        {
            return new SpotlightKeepListeningContentItemListAdapter(Context, CreateView, PopulateView, contentItems);
        }

        protected override void PopulateView(SpotlightContentItem model, global::Android.Views.View view)
        {
            if (model != null)
            {
                base.PopulateView(model, view);

                if (view is GridListItemView)
                {
                    var grid_list_item = (GridListItemView)view;
                    cell_width = grid_list_item.CellWidth;
                }
            }
            else
            {
                // A null model is the spacer. It is given the width of one cell plus the side
                // padding, which is also the search cell's width.
                view.SetMinimumWidth(cell_width + ItemSidePadding);
            }
        }

        protected override global::Android.Views.View CreateView(int position, global::Android.Views.View.IOnClickListener activated, global::Android.Views.View.IOnClickListener action_activated)
        {
            // The last adapter position always gets the shared spacer instead of a grid cell.
            if (position == ListView.Adapter.Count - 1) 
            {
                return ListSpacerView;
            }

            var view = base.CreateView(position, activated, action_activated);
            view.SetPadding(0, 0, 0, 0);
            return view;
        }

        public override void SetItem(SpotlightListItem item)
        {
            base.SetItem(item);

            if (!String.IsNullOrEmpty(item.PrimaryText))
            {
                SetHeaderIconBackgroundResource(Resource.Color.dark_wide_header_icon_background);
            }
            else
            {
                SetHeaderIconBackgroundResource(Resource.Color.wide_header_icon_background); 
            }

            // Built once, after base.SetItem, so its width uses whatever cell_width holds at that
            // moment. It is not resized on later calls.
            if (search_cell == null)
            {
                InitializeSearchCell();
            }
        }

        void InitializeSearchCell()
        {
            var content_container = FindViewById<ViewGroup>(Resource.Id.content_container);

            search_cell = LayoutInflater.From(Context).Inflate(Resource.Layout.grid_search_cell, null);
            // Right-aligned, full-height frame params with the same width as the spacer.
            search_cell.LayoutParameters = new FrameLayout.LayoutParams(
                cell_width + ItemSidePadding,
                ViewGroup.LayoutParams.MatchParent)
            {
                Gravity = GravityFlags.Right
            };

            InitializeSearchCellButtons();

            content_container.AddView(search_cell);
            // Brings the list to the front so it draws over the search cell. The spacer at its end
            // covers the buttons, which is why the spacer forwards touches.
            content_container.BringChildToFront((global::Android.Views.View)ListView);
        }

        void InitializeSearchCellButtons()
        {
            youfm_button = search_cell.FindViewById<Button>(Resource.Id.button_youfm);
            youfm_button.Text = UserStationName;
            search_button = search_cell.FindViewById<Button>(Resource.Id.button_search);
        }

        /// <summary>
        /// Raised with no content item, the "keep_listening" key and this card's position.
        /// OnSearchActivated raises its own event with the same arguments.
        /// </summary>
        void OnTasteProfileActivated()
        {
            var handler = TasteProfileActivated;

            if (handler != null)
            {
                handler(this, new SpotlightContentEventArgs(null, "keep_listening", card_position));
            }
        }

        void OnSearchActivated()
        {
            var handler = SearchActivated;

            if (handler != null)
            {
                handler(this, new SpotlightContentEventArgs(null, "keep_listening", card_position));
            } 
        }

        View CreateListSpacerView()
        {
            var empty_view = new View(Context);
            empty_view.Touch += (sender, e) =>
            {
                // Only the finger-up action is acted on; every other motion action returns at
                // once.
                if (e.Event.ActionMasked != MotionEventActions.Up)
                    return;

                // The buttons' on-screen positions are compared with the raw touch coordinates
                // using strict bounds. For a button at x 900 with width 200, RawX must fall
                // between 900 and 1100, exclusive of both edges.
                var youfm_button_array = new int[2];
                youfm_button.GetLocationOnScreen(youfm_button_array);
                var search_button_array = new int[2];
                search_button.GetLocationOnScreen(search_button_array);

                if (e.Event.RawX > youfm_button_array[0] && 
                    e.Event.RawX < (youfm_button_array[0] + youfm_button.Width) &&
                    e.Event.RawY > youfm_button_array[1] &&
                    e.Event.RawY < (youfm_button_array[1] + youfm_button.Height))
                {
                    // The first button is checked first; a touch that misses both buttons does
                    // nothing.
                    OnTasteProfileActivated();
                }
                else if (e.Event.RawX > search_button_array[0] && 
                         e.Event.RawX < (search_button_array[0] + search_button.Width) &&
                         e.Event.RawY > search_button_array[1] &&
                         e.Event.RawY < (search_button_array[1] + search_button.Height))
                {
                    OnSearchActivated();
                }
            };
            return empty_view;
        }
    }

    /// <summary>
    /// Embedded list with a restyled header, an extra secondary text line and an appended footer
    /// row.
    /// </summary>
    public class SpotlightFollowingEducationStory : SpotlightEmbeddedListViewStory
    {
        TextView secondary_text_view;

        public SpotlightFollowingEducationStory(Context context, Action<object, int, int, SpotlightContentItem> itemActivated, Action<object, int, int, SpotlightContentItem, object> itemActionActivated, int position, int itemDisplayCount)
            : base(context, itemActivated, itemActionActivated, position, itemDisplayCount)
        {
            InitializeBackground();
            InitializeText();
        }

        /// <summary>
        /// Uses the wide mask when the header title wraps onto more than one line.
        /// </summary>
        int HeaderDrawable
        {
            get
            {
                return header_title.LineCount > 1 
                    ? Resource.Drawable.wide_header_icon_mask_wide
                    : Resource.Drawable.wide_header_icon_mask;
            }
        }

        public override void SetItem(SpotlightListItem item)
        {
            base.SetItem(item);
            // The secondary text and header background are refreshed on every SetItem.
            secondary_text_view.SetText(item.SecondaryText, TextView.BufferType.Normal);
            SetHeaderIconBackgroundResource(Resource.Color.dark_wide_header_icon_background);
        }

        void InitializeBackground()
        {
            var background_container = FindViewById<View>(Resource.Id.background_container);
            background_container.SetBackgroundResource(HeaderDrawable);

            // Add padding so background image sits closer towards header text.
            var header_mask_container = FindViewById<View>(Resource.Id.header_mask_container);
            header_mask_container.SetPadding(
                0, 
                Resources.GetDimensionPixelSize(Resource.Dimension.spotlight_singlet_art_padding), 
                0, 
                0
            );
        }

        void InitializeText()
        {
            int side_padding = Resources.GetDimensionPixelSize(Resource.Dimension.spotlight_embedded_side_padding);

            header_title.SetTextColor(Color.White);
            var header_layout_params = new LinearLayout.LayoutParams(
                LinearLayout.LayoutParams.MatchParent,
                LinearLayout.LayoutParams.WrapContent);
            header_layout_params.SetMargins(0, 0, 0, Resources.GetDimensionPixelSize(Resource.Dimension.standard_inset_quad) - 12);
            // Px is used because GetDimension already returns pixels.
            header_title.SetTextSize(ComplexUnitType.Px, Resources.GetDimension(Resource.Dimension.spotlight_singlet_font_size));
            header_title.LayoutParameters = header_layout_params;

            header_subtitle.SetTextColor(Resources.GetColor(Resource.Color.miniplayer_drawer_indicator_text));
            header_subtitle.SetTextSize(ComplexUnitType.Px, Resources.GetDimension(Resource.Dimension.spotlight_singlet_font_size));
            header_subtitle.Typeface = Typeface.Create("sans-serif-light", TypefaceStyle.Normal);
            // Adds 10 px of extra spacing between lines and keeps the multiplier at 1.
            header_subtitle.SetLineSpacing(10f, 1);
            header_subtitle.SetPadding(
                side_padding,
                0,
                side_padding,
                0
            );

            secondary_text_view = new TextView(Context);
            secondary_text_view.SetTextSize(ComplexUnitType.Px, Resources.GetDimension(Resource.Dimension.spotlight_singlet_comment_text_size));
            secondary_text_view.SetTextColor(Resources.GetColor(Resource.Color.header_icon_text_color));
            secondary_text_view.Typeface = Typeface.Create("sans-serif-light", TypefaceStyle.Normal);
            secondary_text_view.SetLineSpacing(10f, 1);
            secondary_text_view.Gravity = GravityFlags.Center;
            secondary_text_view.SetPadding(
                side_padding,
                0,
                side_padding,
                0
            );


            var header_text_container = FindViewById<LinearLayout>(Resource.Id.header_mask_container);

            // Inserted at index 3, which requires header_mask_container to already hold at least
            // three children.
            header_text_container.AddView(secondary_text_view, 3);
        }

        protected override global::Android.Views.View CreateView(int position, global::Android.Views.View.IOnClickListener activated, global::Android.Views.View.IOnClickListener action_activated)
        {
            return new SpotlightFollowEducationListItemView(Context, activated, action_activated);
        }

        protected override void PopulateView(SpotlightContentItem model, global::Android.Views.View view)
        {
            var list_item_view = (SpotlightFollowEducationListItemView)view;
            list_item_view.SetItem(model);
        }

        protected override SpotlightContentItemListAdapter CreateAdapter(SpotlightListItem item, List<SpotlightContentItem> contentItems)
        {
            return new SpotlightContentItemListAdapter(Context, CreateView, PopulateView, contentItems);
        }

        protected override List<SpotlightContentItem> GetItemListSlice(SpotlightListItem item)
        {
            // For example, 5 items with a cap of 3 give 3 rows plus the footer, so 4 in total.
            item_display_count = Math.Min(item.Content.Count, max_item_display_count);

            var content_items = item.Content.Take(item_display_count).ToList();
            // The footer is a content item keyed "footer" that goes through CreateView and
            // PopulateView like the other rows.
            content_items.Add(new SpotlightContentItem() { Key = "footer" });

            return content_items;
        }
    }
}
