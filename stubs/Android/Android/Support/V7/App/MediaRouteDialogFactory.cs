// Stand-in of the Android support library v7 (mediarouter): android.support.v7.app.MediaRouteDialogFactory,
// which makes the cast button's dialog fragments.
using Android.Runtime;

namespace Android.Support.V7.App {

	[Register ("android/support/v7/app/MediaRouteDialogFactory", DoNotGenerateAcw=true)]
	public class MediaRouteDialogFactory : Java.Lang.Object {

		public MediaRouteDialogFactory ()
		{
		}

		public virtual MediaRouteChooserDialogFragment OnCreateChooserDialogFragment ()
		{
			return new MediaRouteChooserDialogFragment ();
		}

		public virtual MediaRouteControllerDialogFragment OnCreateControllerDialogFragment ()
		{
			return new MediaRouteControllerDialogFragment ();
		}
	}
}
