using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Selbevio.Android.Extensions;
using Selbevio.Android.Util;
using Math = System.Math;

namespace Selbevio.Android.UI
{
	/// <summary>
	/// Grid that sets its own height to fit every row, for embedding inside another scrolling
	/// container where a GridView would otherwise only show one row.
	/// </summary>
	public class FixedHeightGridView : GridView, IAdapterView {
		int num_columns;

        public FixedHeightGridView(Context context, int numColumns = 2)
			: base(context)
        {
			// Goes through the override so num_columns is stored; the base GridView getter is not
			// used for the height calculation.
			NumColumns = numColumns;
            Initialize();
        }

        void Initialize()
        {
            // The height is recomputed on the first global layout, when resources and measurements
            // are available; ComputeHeight then removes this listener.
            ViewTreeObserver.AddOnGlobalLayoutListener(this);
            SetVerticalSpacing(Context.Resources.GetDimensionPixelSize(Resource.Dimension.headline_top_margin));
            SetHorizontalSpacing(Context.Resources.GetDimensionPixelSize(Resource.Dimension.grid_element_spacing));
        }

        public override int NumColumns {
            get {
                return num_columns;
            }
            set {
                base.NumColumns = value; 
                this.num_columns = value;
            }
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

		public override void OnGlobalLayout ()
		{
			base.OnGlobalLayout ();
			ComputeHeight ();
		}

		/// <summary>
		/// Height is one item's height times the row count. Example: 5 items in 2 columns give
		/// ceil(5 / 2) = 3 rows, so 150-pixel items make 450 pixels.
		/// </summary>
		protected void ComputeHeight()
		{
			// Nothing to measure without an adapter or items; the listener stays registered in that case.
			if(Adapter == null || Adapter.Count == 0) {
                return;
            }

			// The height is derived from the first item's view and the number of rows.
			this.ViewTreeObserver.SafeRemoveOnGlobalLayoutListener(this);

            int height = 0; 
            
            // get the first view to see what size it is
            View viewCopy = Adapter.GetView(0, null, this);

            //check for headline offset (top category uses this) - we need to do this BEFORE we set the view layout props
            //to make sure the measure is correct
			var grid_item_view = viewCopy as GridListItemView;

			if (grid_item_view != null) {
                // Grid item views report their own aggregate height, so they are not measured
                // here.
                height = grid_item_view.AggregateHeight * (int)Math.Ceiling(((float)Adapter.Count) / num_columns);

				if (grid_item_view is TopicGridListItemView) {
					height += (int)Resources.GetDimension (Resource.Dimension.topic_headline_offset);
				}
            }
			else {
                viewCopy.LayoutParameters = new AbsListView.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

                MeasureSpecMode modeWidth = MeasureSpecMode.Exactly;

                // 4.3 and above need the width MeasureSpecMode to be Unspecified rather than honouring
				// the AbsListView.LayoutParams set above, see
				// https://code.google.com/p/android/issues/detail?id=45095

                if (DeviceHelper.IsJellyBeanMr2OrHigher) {
                    modeWidth = MeasureSpecMode.Unspecified;
                }

                viewCopy.MeasureSelf(MeasureSpecMode.Exactly, modeWidth, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                height = viewCopy.MeasuredHeight * (int)Math.Ceiling(((float)Adapter.Count) / num_columns);
            }


            if (LayoutParameters == null) {
                this.LayoutParameters = new AbsListView.LayoutParams(ViewGroup.LayoutParams.MatchParent, height);
            }
            else {
                var newLayout = LayoutParameters;
                newLayout.Height = height;
                this.LayoutParameters = newLayout;
            }

			// The measuring view is never displayed, so its pending image loads are released.
			viewCopy.KeepImageUri(false);
			viewCopy.DetachAllAsyncImageViews();
		}
	}
}
