// Stand-in of the Android support library v7 (mediarouter): android.support.v7.app.MediaRouteChooserDialogFragment,
// the dialog fragment that shows the device picker.
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V7.Media;

namespace Android.Support.V7.App {

	[Register ("android/support/v7/app/MediaRouteChooserDialogFragment", DoNotGenerateAcw=true)]
	public class MediaRouteChooserDialogFragment : DialogFragment {

		public MediaRouteChooserDialogFragment ()
		{
		}

		/// <summary>
		/// Accepts null and is lost on re-creation; the library rejects null, storing it in
		/// arguments.
		/// </summary>
		public MediaRouteSelector RouteSelector { get; set; }

		public virtual MediaRouteChooserDialog OnCreateChooserDialog (Context context, Bundle savedInstanceState)
		{
			return new MediaRouteChooserDialog (context);
		}

		public override Dialog OnCreateDialog (Bundle savedInstanceState)
		{
			var dialog = OnCreateChooserDialog (Activity, savedInstanceState);
			dialog.RouteSelector = RouteSelector;
			return dialog;
		}
	}
}
