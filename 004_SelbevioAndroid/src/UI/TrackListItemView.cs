/*
 * Builds a track row for a list by handing a fixed track layout, optional click listeners and a
 * true flag to the base ListItemView, and can turn its image circular. SetCircular only acts when
 * the row's image view supports rounded corners.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Selbevio.Android.UI
{
    public class TrackListItemView : ListItemView
    {
        private const int ListItemTrackLayoutId = Resource.Layout.track_list_item;

        public TrackListItemView(Context context, View.IOnClickListener activated_listener = null, View.IOnClickListener action_activated_listener = null)
            : base(context, ListItemTrackLayoutId, activated_listener, action_activated_listener, true)
        {
        }

        public TrackListItemView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public TrackListItemView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        public void SetCircular(bool circular)
        {
            // Any other image view type is left unchanged.
            if (image_view is RoundedCornersAsyncImageView)
            {
                // Half the measured height rounds a square image into a circle, for example height
                // 80 gives radius 40, while 0 gives square corners; before the view is measured,
                // MeasuredHeight is 0.
                var corner_radius = circular ? image_view.MeasuredHeight / 2 : 0;
                (image_view as RoundedCornersAsyncImageView).CornerRadius = corner_radius;
            }
        }
    }
}
