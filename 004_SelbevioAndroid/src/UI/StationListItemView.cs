/*
 * Station list item that inflates the station layout through the base view and can switch its
 * image between circular and square corners by setting a corner radius.
 */
using Android.Content;
using Android.Views;
using Android.Util;

namespace Selbevio.Android.UI
{
    //the StationListItemView is a special case, because it may be circular
    public class StationListItemView : ListItemView
    {
        //-- constructors
        public StationListItemView(Context context, View.IOnClickListener activated_listener = null, View.IOnClickListener action_activated_listener = null) :
            base(context, Resource.Layout.station_list_item, activated_listener, action_activated_listener, true)
        {
        }

        /// <summary>
        /// These two constructors pass XML attributes, and optionally a style, straight to the base
        /// view.
        /// </summary>
        public StationListItemView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public StationListItemView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        //-- API
        //configures the appearance of the circular/rectangular ImageView
        public void SetCircular(bool circular)
        {
            // Only a rounded-corner image has a radius, so other image views are left unchanged.
            if (image_view is RoundedCornersAsyncImageView)
            {
                // Half the measured height gives a circle, e.g. 80 px tall gives 40; before layout
                // the height is 0, so the radius stays 0.
                int corner_radius = circular ? image_view.MeasuredHeight / 2 : 0;
                (image_view as RoundedCornersAsyncImageView).CornerRadius = corner_radius;
            }
        }
    }
}
