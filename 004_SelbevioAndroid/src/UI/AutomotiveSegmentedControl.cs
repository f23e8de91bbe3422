/*
 * Subclasses SegmentedControl to supply an automotive segment layout and to highlight the selected
 * segment by giving only that child a selected background drawable.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Graphics.Drawables;

namespace Selbevio.Android.UI
{
	public class AutomotiveSegmentedControl : SegmentedControl
	{
		public AutomotiveSegmentedControl (Context context) : base (context)
		{
		}

		public AutomotiveSegmentedControl (Context context, IAttributeSet attrs) : base (context, attrs)
		{
		}

		protected override int segment_layout
		{
			get { return Resource.Layout.segmented_control_segment_automotive; }
		}

		protected override void UpdateSegmentsHighlightedStates (int selectedSegmentIndex)
		{
			for (int i = 0; i < ChildCount; i++) {
				View view = GetChildAt (i);
				// Clearing every other child removes the previous highlight; an index outside 0 to
				// ChildCount-1, such as -1, leaves all segments unhighlighted.
				if (i != selectedSegmentIndex) {
					view.SetBackgroundDrawable (null);
				} else {
					view.SetBackgroundResource (Resource.Drawable.segmentedcontrols_background_selected_automotive);
				}
			}
		}
	}
}
