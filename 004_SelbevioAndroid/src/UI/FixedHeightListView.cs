/*
 * A ListView sized to show every row at once: whenever a different adapter is set, its height is
 * fixed to one row's height times the item count.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Boolean = System.Boolean;

namespace Selbevio.Android.UI
{
	public class FixedHeightListView : ListView, IAdapterView {
		public FixedHeightListView(Context context) : base(context)
        {                    
            // hide the default divider, clients should do their own divider handling
            Divider = null;
        }

		public override IListAdapter Adapter {
			get {
                return base.Adapter;
            }
			set { 
				if(base.Adapter != value) {
                    base.Adapter = value;
                    ComputeHeight();
                }
            }
        }

		void ComputeHeight()
		{
			// With no adapter or no items, the existing height is kept.
			if(Adapter == null || Adapter.Count == 0) {
                return;
            }

			// The height is derived from the first item's view and the number of items.
            var view = Adapter.GetView (0, null, this);
            
			int height = view.MeasuredHeight;

			// When the first view reports no measured height, the dimension resources are used:
			// e.g. item height 48 and spacing 8 give 64 per row, and 5 items give 320.
			if (height == 0) {
				height = Resources.GetDimensionPixelSize (Resource.Dimension.i_listitem_height);
				var spacing = Resources.GetDimensionPixelSize (Resource.Dimension.i_listitem_spacing);
				height += (spacing * 2);
			}

			height *= Adapter.Count;

			if (LayoutParameters == null) {
				this.LayoutParameters = new AbsListView.LayoutParams(ViewGroup.LayoutParams.MatchParent, height);
			} else {
				var new_layout = LayoutParameters;
				new_layout.Height = height;
				LayoutParameters = new_layout;
			}

			// The sample view is only used for sizing, so its image requests are released.
			view.KeepImageUri(false);
			view.DetachAllAsyncImageViews();
		}
	}
}
