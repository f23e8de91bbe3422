/*
 * Lays out a list item as a grid cell: a square image sized from the cell width, up to three text
 * lines, a song-count row with an explicit tag, and an optional badge. Both constructor chains
 * call InitGridViewTweaks, which finds the padded root container (falling back to the view
 * itself), the song-count container and the metadata container. Setting CellWidth then sizes the
 * image and the text widths from that container's padding. Callers tune lines, padding, margins
 * and badge through setters, and AggregateHeight reports the height a cell needs. After each
 * measure pass, the tertiary text is narrowed if it would push the explicit tag out of its row.
 */
using Android.Content;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;

using Syroza.Selbevio.Data;
using System;
using Android.Graphics.Drawables;
using Selbevio.Android.Util;

namespace Selbevio.Android.UI
{
    public class GridListItemView : ListItemView
    {
        /// <summary>
        /// Grid cell width in pixels; UpdateComputedImageSize derives every inner width from it.
        /// </summary>
        int cell_width;
        /// <summary>
        /// Optional; null when the layout lacks metadata_container, and SetMetadataContainerHeight
        /// then does nothing.
        /// </summary>
        protected ViewGroup metadata_container;
        /// <summary>
        /// Row that holds the tertiary text and the explicit tag; EnsureExplicitText reads its
        /// width as the space both must share.
        /// </summary>
        protected LinearLayout song_count_container;
        /// <summary>
        /// Side of the square image, recomputed on each CellWidth change.
        /// </summary>
        int computed_image_size;

        /// <summary>
        /// View whose padding and margins the container setters change; it is this view itself when
        /// the layout has no side_padding view.
        /// </summary>
        ViewGroup root_container;

        public GridListItemView (Context context, int resource, View.IOnClickListener activatedListener, View.IOnClickListener actionActivatedListener) : base (context, resource, activatedListener, actionActivatedListener, true)
        {
            // Must run before any CellWidth or padding call, because those use root_container.
            InitGridViewTweaks ();
        }

        public GridListItemView (Context context, View.IOnClickListener activatedListener = null, View.IOnClickListener actionActivatedListener = null) : this (context, Resource.Layout.grid_list_item, activatedListener, actionActivatedListener)
        {
            // Empty
        }

        public GridListItemView (Context context, IAttributeSet attrs) : this (context, attrs, 0)
        {
            // Empty
        }

        public GridListItemView (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle)
        {
            InitGridViewTweaks ();
        }

        protected override int HeaderLayoutId {
            get { return Resource.Layout.grid_list_item; }
        }

        public int OverlayResource {
            get { return ImageView.OverlayResource; }
            set { ImageView.OverlayResource = value ; }
        }

        public int CellWidth {
            get { return cell_width; }
            // Recomputes sizes only on a real change, so setting the same width again does no
            // layout work.
            set {
                if (cell_width != value) {
                    cell_width = value;
                    UpdateComputedImageSize ();
                }
            }
        }

        protected int ComputedImageSize {
            get { return computed_image_size; }
        }

        protected override int BackgroundResourceId {
            get { return Resource.Drawable.gridview_background; }
        }

        protected override int UnavailableBackgroundResource {
            get { return BackgroundResourceId; }
        }

        protected override int ImagePlaceholderResource {
            get { return Resource.Drawable.album_placeholder_background; } // non-transparent placeholder image
        }

        /// <summary>
        /// Height a cell needs for its current content, built from parts rather than measured.
        /// Example: CellWidth 200, two visible text views each 20 px tall with 2 px top and bottom
        /// margins, and root padding 4 top and 4 bottom give 200 + 24 + 24 + 8 = 256.
        /// </summary>
        public int AggregateHeight {
            get {
                // The cell width serves as the height of the square image.
                int height = CellWidth;
                var views = new TextView[] { primary_textview, secondary_textview, tertiary_textview };
                foreach (var view in views) {
                    // Missing views and views set to Gone add nothing; Invisible views still take
                    // their space.
                    if (view != null && view.Visibility != ViewStates.Gone) {
                        height += view.GetTextViewMeasuredHeightOrTextSize () + view.GetTopMargin () + view.GetBottomMargin ();
                    }
                }

                // Small padding
                height += root_container.PaddingTop + root_container.PaddingBottom;

                return height;
            }
        }

        public override void SetAvailable (bool isEnabled)
        {
            base.SetAvailable (isEnabled);
            // Dims the three text views to 40% opacity when the item is unavailable and restores
            // full opacity otherwise.
            ChangeAlpha (isEnabled ? 1f : 0.4f, primary_textview, secondary_textview, tertiary_textview);
        }

        public override void SetImageUri (Uri uri)
        {
            // A null URI hides the image view and loads nothing.
            SetVisibility (uri != null, image_view);
            // Reloads only when the URI changes, so rebinding the same item keeps the loaded
            // image.
            if (uri != null && image_view.Uri != uri) {
                image_view.SetImageResource (Resource.Color.album_placeholder_grid);
                // Requests at least the device's maximum grid image size; a layout width of 0, or
                // a negative MatchParent or WrapContent value, falls back to that maximum.
                var size = Math.Max (DeviceHelper.MaxGridImageSize, image_view.LayoutParameters != null ? image_view.LayoutParameters.Width : 0);
                image_view.LoadUriFromImageStore (uri, size, size);
            }
        }

        public void SetPrimaryTextIcon (int start, int top, int end, int bottom)
        {
            // The four arguments are drawable resource ids for the start, top, end and bottom
            // sides.
            primary_textview.SetCompoundDrawablesWithIntrinsicBounds (start, top, end, bottom);
            primary_textview.CompoundDrawablePadding = 5;
        }

        public void SetPrimaryTextLines (int lines)
        {
            if (primary_textview != null) {
                // Setting both minimum and maximum to the same count fixes the text view at that
                // many lines, so cells with short titles keep the same height.
                primary_textview.SetSingleLine (lines == 1);
                primary_textview.SetMinLines (lines);
                primary_textview.SetMaxLines (lines);
            }
        }

        public void SetSecondaryTextLines (int lines)
        {
            if (secondary_textview != null) {
                secondary_textview.SetSingleLine (lines == 1);
                secondary_textview.SetMinLines (lines);
                secondary_textview.SetMaxLines (lines);
            }
        }

        public void SetSecondaryTextSpacing (float spacing)
        {
            if (secondary_textview != null) {
                // The spacing is extra pixels added between lines, with the multiplier kept at 1.
                secondary_textview.SetLineSpacing (spacing, 1);
            }
        }


        public void SetSecondaryTextTruncation (TextUtils.TruncateAt truncation)
        {
            if (secondary_textview != null) {
                secondary_textview.Ellipsize = truncation;
            }
        }

        public void SetContainerPadding (int left, int top, int right, int bottom)
        {
            root_container.SetPadding (left, top, right, bottom);
        }

        /// <summary>
        /// This and the following side-specific setters keep the other three padding values as they
        /// are.
        /// </summary>
        public void SetContainerPaddingRight (int right)
        {
            root_container.SetPadding (root_container.PaddingLeft, root_container.PaddingTop, right, root_container.PaddingBottom);
        }

        public void SetContainerPaddingLeft (int left)
        {
            root_container.SetPadding (left, root_container.PaddingTop, root_container.PaddingRight, root_container.PaddingBottom);
        }

        public void SetContainerPaddingTop (int top)
        {
            root_container.SetPadding (root_container.PaddingLeft, top, root_container.PaddingRight, root_container.PaddingBottom);
        }

        public void SetContainerPaddingBottom (int bottom)
        {
            root_container.SetPadding (root_container.PaddingLeft, root_container.PaddingTop, root_container.PaddingRight, bottom);
        }

        public void SetContainerBackground (Drawable drawable)
        {
            root_container.SetBackgroundDrawable (drawable);
        }

        public void SetContainerMarginRight (int right)
        {
            // Margins change only when the container's layout params support margins; after
            // SetWidth replaces this view's params with AbsListView params, these setters do
            // nothing when the root container is the view itself.
            var margin = root_container.LayoutParameters as ViewGroup.MarginLayoutParams;

            if (margin != null) {
                margin.RightMargin = right;
                // Reassigning the params makes the new margin take effect on the next layout.
                root_container.LayoutParameters = margin;
            }
        }

        public void SetContainerMarginLeft (int left)
        {
            var margin = root_container.LayoutParameters as ViewGroup.MarginLayoutParams;

            if (margin != null) {
                margin.LeftMargin = left;
                root_container.LayoutParameters = margin;
            }
        }

        public void SetTertiaryExplicitContainerVisibility (bool visible)
        {
            if (song_count_container != null) {
                song_count_container.SetBoolAsViewState (visible);
            }
        }

        public void SetMetadataContainerHeight (int pixels)
        {
            if (metadata_container != null) {
                var layout = metadata_container.LayoutParameters;
                // Throws if the container has no layout params yet, since the object is read and
                // changed in place.
                layout.Height = pixels;
                metadata_container.LayoutParameters = layout;
            }
        }

        public void SetBadgeType (BadgeType badgeType)
        {
            if (badge_type_text_view != null) {
                // Only the Live badge is shown; every other badge type hides the badge view.
                switch (badgeType) {
                case BadgeType.Live:
                    badge_type_text_view.SetBackgroundDrawable (Resources.GetDrawable (Resource.Drawable.live_dark));
                    badge_type_text_view.Text = Vernacular.Catalog.GetString ("LIVE");
                    badge_type_text_view.SetTextColor (Resources.GetColor (Resource.Color.badge_type_text_live_color));
                    badge_type_text_view.Visibility = ViewStates.Visible;
                    break;

                default:
                    badge_type_text_view.Visibility = ViewStates.Gone;
                    break;
                }
            }
        }

        /// <summary>
        /// Keeps the explicit tag visible next to the tertiary text. The tag needs its measured
        /// size plus the tertiary text's right margin; if the tertiary text is wider than what is
        /// left, it is narrowed. Example: container 200, tertiary 180, tag 30 with a margin of 4
        /// needs 34, and 180 + 34 &gt; 200, so the tertiary width becomes 166.
        /// </summary>
        private void EnsureExplicitText ()
        {
            // These widths come from the views' last layout, so they are 0 before the first layout
            // pass.
            int containerMeasuredWidth = song_count_container.Width;
            int textViewMeasuredWidth = tertiary_textview.Width;
            int explicitMeasuredWidth = explicit_textview.Width;
            var tertiaryLayout = (LinearLayout.LayoutParams)tertiary_textview.LayoutParameters;

            int adjustExplicitWidth = (int)explicit_textview.MeasuredSize;
            adjustExplicitWidth += (int)tertiaryLayout.RightMargin;

            if (explicitMeasuredWidth < adjustExplicitWidth)
                explicitMeasuredWidth = adjustExplicitWidth;

            if (textViewMeasuredWidth + adjustExplicitWidth > containerMeasuredWidth) {
                tertiaryLayout.Width = containerMeasuredWidth - adjustExplicitWidth;

                tertiary_textview.LayoutParameters = tertiaryLayout;
            }
        }

        protected override void OnMeasure (int widthMeasureSpec, int heightMeasureSpec)
        {
            // The explicit-tag check runs after the base measure, and only while the tag is
            // visible.
            base.OnMeasure (widthMeasureSpec, heightMeasureSpec);
            if (explicit_textview != null && explicit_textview.Visibility == ViewStates.Visible) {
                EnsureExplicitText ();
            }
        }

        void InitGridViewTweaks ()
        {
            root_container = FindViewById<ViewGroup> (Resource.Id.side_padding);
            // Without a side_padding view, padding and margin setters act on the whole item.
            if (root_container == null)
                root_container = this;

            song_count_container = FindViewById<LinearLayout> (Resource.Id.song_count_container);
            SetHorizontalGravity (GravityFlags.CenterHorizontal);

            if (explicit_textview != null) {
                // HasOneColor is set once here, so the explicit tag keeps a single color.
                explicit_textview.HasOneColor = true;
            }
            
            metadata_container = FindViewById<ViewGroup> (Resource.Id.metadata_container);
        }

        /// <summary>
        /// Example: CellWidth 200 with left and right padding of 10 gives 200 - (10 + 10 / 2) =
        /// 185, because only the right padding is halved. The image gets this size as its minimum
        /// and its layout size, and the text views and the song-count row get the same width.
        /// </summary>
        void UpdateComputedImageSize ()
        {
            computed_image_size = CellWidth - (root_container.PaddingLeft + root_container.PaddingRight / 2);
            image_view.SetMinimumWidth (computed_image_size);
            image_view.SetMinimumHeight (computed_image_size);
            var layout_params = image_view.LayoutParameters;
            layout_params.Height = computed_image_size;
            layout_params.Width = computed_image_size;
            image_view.LayoutParameters = layout_params;

            SetWidthOnView (primary_textview, computed_image_size);
            SetWidthOnView (secondary_textview, computed_image_size);
            SetWidthOnView (tertiary_textview, computed_image_size);
            SetWidthOnView (song_count_container, computed_image_size);
        }

        void SetWidthOnView (View view, int width)
        {
            if (view == null) {
                return;
            }
            // Throws if a non-null view has no layout params, because the width is set on the
            // existing object.
            var layout_params = view.LayoutParameters;
            layout_params.Width = width;
            view.LayoutParameters = layout_params;
        }

        public override void SetWidth (int width)
        {
            // Replaces any earlier layout params, including margin params, with AbsListView
            // params: the given width, with the height wrapping the content.
            LayoutParameters = new AbsListView.LayoutParams (width, ViewGroup.LayoutParams.WrapContent);
        }
    }
}
