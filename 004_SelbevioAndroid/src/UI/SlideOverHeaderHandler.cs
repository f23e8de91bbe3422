/*
 * Shows a header view inside a container behind a list, with a transparent spacer as the list's
 * first header row so content starts below the header. As the list scrolls, OnScroll reads the
 * spacer row's top to move the header with a parallax margin, fade it or the spacer's color, and
 * swap which view is in front. OnScrollStateChanged snaps a partly scrolled header open or closed
 * once scrolling stops and performs deferred removal. The owner must forward both scroll callbacks
 * from the list and call ShowHeader to attach the spacer and header; hiding scrolls the content up
 * and then removes them.
 */
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Selbevio.Android.Util;
using System;
using System.Reflection;

namespace Selbevio.Android.UI
{
    public class SlideOverHeaderHandler
    {
        private int header_layout_res;
        private View list_header_spacer;
        /// <summary>
        /// Spacer height: header height plus any grid spacing; also the scroll distance used to
        /// hide or remove the header.
        /// </summary>
        private int list_header_spacer_min_height;
        private AbsListView list_view;
        private ViewGroup container;
        /// <summary>
        /// Top of the list's first child, recorded in OnScroll only while position 0 is visible; 0
        /// when the header is fully shown and negative as it scrolls away.
        /// </summary>
        private int last_header_top;

        /// <summary>
        /// Set when hiding on newer platforms; OnScrollStateChanged removes the header at the next
        /// idle state.
        /// </summary>
        private bool should_remove_header;
        private bool is_header_removed;
        private int scroll_duration;
        /// <summary>
        /// Keeps OnScroll from calling BringToFront on every scroll event.
        /// </summary>
        private bool is_list_view_at_front;
        /// <summary>
        /// The caller's snap choice; snap_to_enabled is the working flag that OnScroll switches off
        /// while the whole list fits on screen.
        /// </summary>
        private bool in_snap_to_mode;
        
        private bool fade_alpha = true;
        private bool snap_to_enabled;

        private Color fade_to_color = Color.Transparent;

        /// <summary>
        /// Pixels of header left visible when snapped closed; subtracted from the fade range and
        /// from the snap target.
        /// </summary>
        public int SnapToOffsetFromTop;
        /// <summary>
        /// The header moves by this fraction of the spacer's scroll distance.
        /// </summary>
        public float ParallaxRatio = 0.25f;

        public SlideOverHeaderHandler(AbsListView listView, ViewGroup container, int headerLayoutRes)
        {
            header_layout_res = headerLayoutRes;
            list_view = listView;
            this.container = container;

            // Inflated with the container as parent for layout params but not attached; ShowHeader
            // adds it.
            HeaderView = LayoutInflater.FromContext(container.Context).Inflate(header_layout_res, container, false);
            list_header_spacer = new View(container.Context);
            // Starts fully transparent; with FadeToColor set, OnScroll raises its alpha as the
            // header scrolls away.
            list_header_spacer.Alpha = 0;
            SnapToEnabled = true;

            // All scroll animations here use the platform's medium animation time.
            scroll_duration = list_view.Resources.GetInteger(global::Android.Resource.Integer.ConfigMediumAnimTime);
        }

        public View HeaderView
        {
            get;
            private set;
        }

        public bool InSnapToMode
        {
            get
            {
                return in_snap_to_mode;
            }
        }

        public bool SnapToEnabled
        {
            get { return snap_to_enabled; }
            set
            {
                // Sets both the chosen mode and the working flag.
                snap_to_enabled = in_snap_to_mode = value;
            }
        }

        public View ListHeaderSpacer
        {
            get { return list_header_spacer; }
        }

        public bool FadeAlpha
        {
            get { return fade_alpha; }
            set
            {
                fade_alpha = value;
                // Alpha fading and color fading exclude each other; turning alpha on clears the
                // color.
                if (value)
                    fade_to_color = Color.Transparent;
            }
        }

        public Color FadeToColor
        {
            get { return fade_to_color; }
            set
            {
                fade_to_color = value;
                list_header_spacer.SetBackgroundColor(value);
                // Switches to color fading, so OnScroll fades the spacer's background in instead
                // of fading the header out.
                FadeAlpha = false;
            }
        }

        private bool ListViewIsHeaderGridViewAndContainsHeaders
        {
            get
            {
                var gridView = list_view as HeaderGridView;
                return gridView != null && gridView.HeaderViewsCount > 0;
            }
        }

        public void ShowHeader(bool show, bool recalcaulate = false)
        {
            // When our list view is a GridView with headers, we've learned that calling measure
            // on the header too soon after will not give us an accurate measurement, so we
            // post it to allow the grid view set numColumns before we refresh the measurement.
            if (list_header_spacer.Parent == null && show && ListViewIsHeaderGridViewAndContainsHeaders)
            {
                Hyena.ThreadAssist.ProxyToMainAlways(() =>
                {
                    MeasureAndShowHeader(show, recalcaulate);
                });
            }
            else
                MeasureAndShowHeader(show, recalcaulate);
        }

        /// <summary>
        /// Hiding a header that is not attached does nothing. Sizes are measured only if still 0 or
        /// when recalculation is asked for.
        /// </summary>
        private void MeasureAndShowHeader(bool show, bool recalcuate = false)
        {
            if (!show && HeaderView.Parent == null)
                return;

            if (list_view.MeasuredHeight == 0 || recalcuate)
                MeasureListView();
            if (HeaderView.MeasuredHeight == 0 || recalcuate)
                MeasureHeader();

            list_header_spacer_min_height = HeaderView.MeasuredHeight;
            // Grid spacing is added so the first item row clears the header; e.g. a 300 px header
            // with 8 px spacing gives a 308 px spacer.
            if (list_view is GridView)
            {
                var paddingLeft = Math.Abs(HeaderView.Resources.GetDimensionPixelSize(Resource.Dimension.vertical_spacing));
                list_header_spacer_min_height += paddingLeft;
            }

            if (show)
            {
                ResizeSpacerHeader(HeaderView.MeasuredWidth, list_header_spacer_min_height);

                // Currently assuming space header will always remain
                if (list_header_spacer.Parent == null)
                {
                    // Prepending keeps the spacer above any headers the grid already has; it is
                    // added unselectable.
                    if (list_view is HeaderGridView)
                        ((HeaderGridView)list_view).PrependHeaderView(list_header_spacer, null, false);
                    else
                        list_view.AddHeaderView(list_header_spacer, null, false);
                }

                // Index 0 puts the header beneath the container's other children, so the list
                // drawn after it covers it while scrolling.
                if (HeaderView.Parent == null)
                    container.AddView(HeaderView, 0);

                HeaderView.Visibility = ViewStates.Visible;
                is_header_removed = false;
            }
            else
            {
                // Hiding scrolls the content over the header first and removes it afterwards: on
                // Gingerbread or lower after one scroll duration, otherwise when
                // OnScrollStateChanged next sees the idle state.
                ScrollToContent();
                if (DeviceHelper.IsGingerbreadOrLower)
                    list_view.PostDelayed(() => RemoveHeader(list_header_spacer_min_height), scroll_duration);
                else
                    should_remove_header = true;
            }
        }

        /// <summary>
        /// The width is not used; only the spacer's minimum height and the cached height change.
        /// </summary>
        private void ResizeSpacerHeader(int width, int height)
        {
            list_header_spacer.SetMinimumHeight(height);
            list_header_spacer_min_height = height;
        }

        /// <summary>
        /// Scrolls by spacer height plus the current offset so the spacer ends just above the top,
        /// less SnapToOffsetFromTop. Example: height 308 with the spacer at 0 and no snap offset
        /// scrolls 308 px; with the spacer already at -100 it scrolls 208 px.
        /// </summary>
        public void ScrollToContent()
        {
            int offset = GetCurrentTopOffset();

            if (Math.Abs(last_header_top) != offset + list_header_spacer_min_height)
                list_view.SmoothScrollBy(list_header_spacer_min_height + offset, scroll_duration);
        }

        public void ScrollToTop()
        {
            list_view.SmoothScrollToPositionFromTop(0, 0, scroll_duration);
        }

        /// <summary>
        /// Acts only while the spacer row is the first visible item and the list has children.
        /// </summary>
        public void OnScroll(int firstVisibleItem, int visibleItemCount, int totalItemCount)
        {
            if (firstVisibleItem != 0)
                return;
            if (list_view.ChildCount == 0)
                return;

            last_header_top = list_view.GetChildAt(0).Top;

            if (!DeviceHelper.IsGingerbreadOrLower)
            {
                // Parallax
                var layoutParams = (ViewGroup.MarginLayoutParams)HeaderView.LayoutParameters;
                // E.g. a spacer top of -200 with ratio 0.25 gives a -50 margin, so the header
                // moves a quarter as fast as the list. The cast needs the header to have
                // MarginLayoutParams.
                layoutParams.TopMargin = (int)(last_header_top * ParallaxRatio);
                HeaderView.LayoutParameters = layoutParams;
            }

            if (FadeAlpha)
            {
                // Fade HeaderView as it scrolls up
                if (list_header_spacer_min_height > 0)
                {
                    // Opacity falls linearly across the fade range: top -154 with height 308 and
                    // no snap offset gives 0.5.
                    var percent = 1 - (float)Math.Abs(last_header_top) / (float)(list_header_spacer_min_height - SnapToOffsetFromTop);
                    HeaderView.ChangeAlpha(percent);
                }
            }
            else if (FadeToColor != Color.Transparent)
            {
                var percent = (float)Math.Abs(last_header_top) / (float)(list_header_spacer_min_height - SnapToOffsetFromTop);
                list_header_spacer.ChangeAlpha(percent);
            }

            if (HeaderView.Parent != null && !is_header_removed)
            {
                // Hide Header as list scrolls up
                if (last_header_top != 0)
                {
                    // Once scrolled, the list's parent is raised so content passes over the
                    // header; back at the top the header is raised again.
                    if (!is_list_view_at_front)
                    {
                        ((View)list_view.Parent).BringToFront();
                        is_list_view_at_front = true;
                    }
                }
                else
                {
                    HeaderView.BringToFront();
                    is_list_view_at_front = false;
                }
            }

            if (visibleItemCount == totalItemCount)
            {
                // Don't snap back if the entire list is visible
                snap_to_enabled = false;
            }
            else
                snap_to_enabled = in_snap_to_mode;
        }

        /// <summary>
        /// On Gingerbread or lower the header is detached here when a scroll starts after removal,
        /// because RemoveHeader detaches it only on newer platforms.
        /// </summary>
        public void OnScrollStateChanged(ScrollState state)
        {
            int headerTop = Math.Abs(last_header_top);
            if (state != ScrollState.Idle && DeviceHelper.IsGingerbreadOrLower && is_header_removed)
            {
                var parent = (ViewGroup)HeaderView.Parent;
                if (parent != null)
                    parent.RemoveView(HeaderView);
            }

            if (state == ScrollState.Idle && should_remove_header)
            {
                should_remove_header = false;
                RemoveHeader(list_header_spacer_min_height);
            }

            // Snapping runs only when idle, with position 0 first and the spacer still partly
            // visible, and never on Gingerbread or lower.
            if (state != ScrollState.Idle || headerTop >= list_header_spacer_min_height || list_view.FirstVisiblePosition != 0 || !SnapToEnabled 
                || DeviceHelper.IsGingerbreadOrLower)
                return;

            // Past half the header height it finishes closing, leaving SnapToOffsetFromTop
            // visible; otherwise a partly scrolled header opens fully. Example: a 300 px header
            // scrolled 180 px closes, scrolled 120 px reopens.
            if (headerTop > HeaderView.MeasuredHeight / 2)
                list_view.Post(() => list_view.SmoothScrollToPositionFromTop(0, -list_header_spacer_min_height + SnapToOffsetFromTop));
            else if (headerTop > 0)
                list_view.Post(() => list_view.SmoothScrollToPositionFromTop(0, 0));
        }

        /// <summary>
        /// On HeaderGridView the spacer sits inside a spanning container, so that container's top
        /// gives the row position; the spacer must be attached for the cast to work.
        /// </summary>
        private int GetCurrentTopOffset()
        {
            int offset = 0;
            if (list_view is HeaderGridView)
                offset = ((View)list_header_spacer.Parent).Top;
            else
                offset = list_header_spacer.Top;
            
            return offset - SnapToOffsetFromTop;
        }

        /// <summary>
        /// The spacer shrinks to 0, so content jumps up by its old height; the posted scroll by
        /// -adjustScrollOffset moves it back, e.g. -308 for a 308 px spacer. Reflection calls a
        /// public NotifyDataSetChanged on the adapter's runtime type when it has one.
        /// </summary>
        private void RemoveHeader(int adjustScrollOffset)
        {
            is_header_removed = true;

            ResizeSpacerHeader(HeaderView.MeasuredWidth, 0);

            if (DeviceHelper.IsGingerbreadOrLower)
                list_view.RemoveHeaderView(list_header_spacer);

            if (HeaderView.Parent != null && !DeviceHelper.IsGingerbreadOrLower)
            {
                var parent = (ViewGroup)HeaderView.Parent;
                parent.RemoveView(HeaderView);
            }

            list_view.Post(() =>
                {
                    // Force Adapter to notify data set changed to attempt to prevent scroll position from snapping
                    var method = list_view.Adapter.GetType().GetMethod("NotifyDataSetChanged");
                    if (method != null)
                        method.Invoke(list_view.Adapter, null);

                    list_view.SmoothScrollBy(-adjustScrollOffset, 0);
                });
        }

        /// <summary>
        /// Width is exact at the list's inner width; height comes from the header's layout height,
        /// measured unspecified on Jelly Bean MR2 or higher and exactly before.
        /// </summary>
        private void MeasureHeader()
        {
            int widthMeasureSpecMode = list_view.MeasuredWidth - list_view.PaddingLeft - list_view.PaddingRight;
            int widthMeasureSpec = View.MeasureSpec.MakeMeasureSpec(widthMeasureSpecMode, MeasureSpecMode.Exactly);

            var specMode = DeviceHelper.IsJellyBeanMr2OrHigher ? MeasureSpecMode.Unspecified : MeasureSpecMode.Exactly;
            int heightMeasureSpec = View.MeasureSpec.MakeMeasureSpec(HeaderView.LayoutParameters.Height, specMode);
            HeaderView.Measure(widthMeasureSpec, heightMeasureSpec);
        }

        /// <summary>
        /// Used when the list has no measured height yet, or on request; both specs come from its
        /// layout params with no constraint.
        /// </summary>
        private void MeasureListView()
        {
            int widthMeasureSpec = View.MeasureSpec.MakeMeasureSpec(list_view.LayoutParameters.Width, MeasureSpecMode.Unspecified);
            int heightMeasureSpec = View.MeasureSpec.MakeMeasureSpec(list_view.LayoutParameters.Height, MeasureSpecMode.Unspecified);
            list_view.Measure(widthMeasureSpec, heightMeasureSpec);

        }
    }
}
