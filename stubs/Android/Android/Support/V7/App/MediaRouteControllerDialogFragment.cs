// Stand-in of the Android support library v7 (mediarouter): android.support.v7.app.MediaRouteControllerDialogFragment,
// the dialog fragment that shows the controller dialog of the connected route.
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;

namespace Android.Support.V7.App {

	[Register ("android/support/v7/app/MediaRouteControllerDialogFragment", DoNotGenerateAcw=true)]
	public class MediaRouteControllerDialogFragment : DialogFragment {

		public MediaRouteControllerDialogFragment ()
		{
		}

		public virtual MediaRouteControllerDialog OnCreateControllerDialog (Context context, Bundle savedInstanceState)
		{
			return new MediaRouteControllerDialog (context);
		}

		public override Dialog OnCreateDialog (Bundle savedInstanceState)
		{
			return OnCreateControllerDialog (Activity, savedInstanceState);
		}
	}
}
