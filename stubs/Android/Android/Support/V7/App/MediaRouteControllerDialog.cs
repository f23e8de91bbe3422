// Stand-in of the Android support library v7 (mediarouter): android.support.v7.app.MediaRouteControllerDialog,
// the dialog that controls the connected route: its name and a button that stops casting to it; it keeps
// whether it offers volume control.
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Media;
using Android.Widget;

namespace Android.Support.V7.App {

	[Register ("android/support/v7/app/MediaRouteControllerDialog", DoNotGenerateAcw=true)]
	public class MediaRouteControllerDialog : Dialog {

		public MediaRouteControllerDialog (Context context)
			: base (context)
		{
			VolumeControlEnabled = true;
		}

		public bool VolumeControlEnabled { get; set; }

		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			var router = MediaRouter.GetInstance (Context);
			var rows = new LinearLayout (Context) { Orientation = Orientation.Vertical };
			rows.AddView (new TextView (Context) { Text = router.SelectedRoute.Name });
			var stop = new Button (Context) { Text = "Stop casting" };
			stop.Click += (sender, e) => {
				router.SelectRoute (router.DefaultRoute);
				Dismiss ();
			};
			rows.AddView (stop);
			SetContentView (rows);
		}
	}
}
