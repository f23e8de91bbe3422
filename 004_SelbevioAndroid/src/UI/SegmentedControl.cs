/*
 * RadioGroup that shows its children as segments and reports taps by index. AddSegment inflates
 * each segment as a TextView, tags it with its child index and hooks its click. A click on an
 * enabled segment highlights it by swapping backgrounds and raises SegmentActivated with that
 * index. This highlight is set by backgrounds only, apart from the RadioGroup check state, and
 * ClearCheck resets both.
 */
using System;

using Android.Content;
using Android.Util;
using Android.Widget;
using Android.Views;
using Android.Graphics;

namespace Selbevio.Android.UI
{
    public class SegmentActivatedEventArgs : EventArgs
    {
        public SegmentActivatedEventArgs (int segmentIndex)
        {
            SegmentIndex = segmentIndex;
        }

        public int SegmentIndex { get; private set; }
    }
    
    public class SegmentedControl : RadioGroup
    {
        public event EventHandler<SegmentActivatedEventArgs> SegmentActivated;

        public SegmentedControl (Context context) : base (context)
        {
        }

        public SegmentedControl (Context context, IAttributeSet attrs) : base (context, attrs)
        {
        }

        protected virtual int segment_layout { get { return Selbevio.Android.Resource.Layout.segmented_control_segment; } }
        
        /// <summary>
        /// Inflating with this group as the parent attaches the view as the last child, so its
        /// index is ChildCount - 1 and becomes its Tag. The segment layout must have a TextView as
        /// its root.
        /// </summary>
        public void AddSegment (string title)
        {
            View.Inflate (Context, segment_layout, this);
            TextView segment = GetChildAt (ChildCount - 1) as TextView;
            segment.Click += OnSegmentClicked;
            segment.Tag = ChildCount - 1;
            segment.Text = title;
        }

        /// <summary>
        /// Click handlers are removed from every segment before the views are dropped.
        /// </summary>
        public void RemoveAllSegments ()
        {
            for (int i = 0; i < ChildCount; i++) {
                View segment = GetChildAt (i);
                segment.Click -= OnSegmentClicked;
            }
            RemoveAllViews ();
        }

        public override void ClearCheck ()
        {
            base.ClearCheck ();

            UpdateSegmentsHighlightedStates (-1);
        }

        public void SetSelectedSegment (int segmentIndex)
        {
            UpdateSegmentsHighlightedStates (segmentIndex);
        }

        /// <summary>
        /// Gives the selected segment the highlighted background and all others the plain one; an
        /// index of -1 or any out-of-range value leaves none highlighted.
        /// </summary>
        protected virtual void UpdateSegmentsHighlightedStates (int selectedSegmentIndex)
        {
            for (int i = 0; i < ChildCount; i++) {
                View segment = GetChildAt (i);
                if (i != selectedSegmentIndex) {
                    segment.SetBackgroundResource (Selbevio.Android.Resource.Drawable.segmented_control_tab);
                } else {
                    segment.SetBackgroundResource (Selbevio.Android.Resource.Drawable.segmented_control_tab_highlighted);
                }
            }
        }

        /// <summary>
        /// Clicks on disabled segments are ignored: there is no highlight and no event.
        /// </summary>
        private void OnSegmentClicked (object sender, EventArgs args)
        {
            View segment = (View)sender;
            if (segment.Enabled) {
                UpdateSegmentsHighlightedStates ((int)segment.Tag);

                var e = SegmentActivated;
                if (e != null) {
                    e (this, new SegmentActivatedEventArgs ((int)segment.Tag));
                }
            }
        }

        /// <summary>
        /// Out-of-range indexes are ignored. Disabled segments get the medium gray text color and
        /// enabled ones the darkest gray.
        /// </summary>
        public void SetSegmentEnabledState (int index, bool enabled)
        {
            if (index < 0 || index >= ChildCount) {
                return;
            }
            TextView segment = (TextView)GetChildAt (index);
            Color segment_text_color = enabled ? Resources.GetColor (Resource.Color.gray_darkest) : Resources.GetColor (Resource.Color.gray_medium);
            segment.SetTextColor (segment_text_color);
            segment.Enabled = enabled;
        }

        /// <summary>
        /// Applies the same color and enabled state to every segment.
        /// </summary>
        public void SetSegmentsEnabledState (bool enabled)
        {
            Color segment_text_color = enabled ? Resources.GetColor (Resource.Color.gray_darkest) : Resources.GetColor (Resource.Color.gray_medium);
            for (int i = 0; i < ChildCount; ++i) {
                TextView segment = (TextView)GetChildAt (i);
                segment.SetTextColor (segment_text_color);
                segment.Enabled = enabled;
            }
        }
    }
}
