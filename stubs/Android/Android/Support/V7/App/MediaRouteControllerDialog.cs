// Stand-in of the Android support library v7 (mediarouter): android.support.v7.app.MediaRouteControllerDialog,
// the dialog that controls the connected route; it keeps whether it offers volume control.
using Android.App;
using Android.Content;
using Android.Runtime;

namespace Android.Support.V7.App {

	[Register ("android/support/v7/app/MediaRouteControllerDialog", DoNotGenerateAcw=true)]
	public class MediaRouteControllerDialog : Dialog {

		public MediaRouteControllerDialog (Context context)
			: base (context)
		{
			VolumeControlEnabled = true;
		}

		public bool VolumeControlEnabled { get; set; }
	}
}
