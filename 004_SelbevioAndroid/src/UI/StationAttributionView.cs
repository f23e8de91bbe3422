/*
 * Shows a centered attribution image for stations whose attribution type is WebServices and hides
 * itself for every other type. The image is chosen again each time AttributionType is set, and the
 * constructor applies it for the field's default value.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Syroza.Selbevio.Data;

namespace Selbevio.Android.UI
{
	public class StationAttributionView : LinearLayout
	{
        private ImageView attribution_image_view;

		private StationAttributionSourceType attribution_type;

		public StationAttributionView(Context context)
			: base(context)
		{
			Orientation = global::Android.Widget.Orientation.Vertical;
			SetGravity (GravityFlags.Center);

			attribution_image_view = new ImageView(context);
			AddView (attribution_image_view);

			SetImage ();
		}

		public override bool Enabled
		{
			// The getter always returns false, whatever state was set on the view.
			get { return false; }
		}

		public StationAttributionSourceType AttributionType
		{
			get
			{
				return attribution_type;
			}
			set
			{
				attribution_type = value;
				SetImage ();
			}
		}

		private void SetImage()
		{
			// Every other attribution type falls to the else branch and hides the view.
			if (AttributionType == StationAttributionSourceType.WebServices) // WebServices == Echo Nest
			{
				attribution_image_view.SetImageDrawable (Resources.GetDrawable (Resource.Drawable.station_attribution_echonest));
				Visibility = ViewStates.Visible;
			}
			else
			{
				// Gone removes the view's space from its parent, so no empty gap remains.
				Visibility = ViewStates.Gone;
			}
		}
	}
}
