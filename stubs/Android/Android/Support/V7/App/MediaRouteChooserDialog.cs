// Stand-in of the Android support library v7 (mediarouter): android.support.v7.app.MediaRouteChooserDialog,
// the device picker: a row for each route that matches its selector; tapping one selects it.
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Media;
using Android.Widget;

namespace Android.Support.V7.App {

	[Register ("android/support/v7/app/MediaRouteChooserDialog", DoNotGenerateAcw=true)]
	public class MediaRouteChooserDialog : Dialog {

		public MediaRouteChooserDialog (Context context)
			: base (context)
		{
		}

		public MediaRouteSelector RouteSelector { get; set; }

		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			var rows = new LinearLayout (Context) { Orientation = Orientation.Vertical };
			foreach (var route in MediaRouter.GetInstance (Context).Routes) {
				if (route.IsDefault || !route.MatchesSelector (RouteSelector))
					continue;
				var row = new TextView (Context) { Text = route.Name };
				var picked = route;
				row.Click += (sender, e) => {
					picked.Select ();
					Dismiss ();
				};
				rows.AddView (row);
			}
			SetContentView (rows);
		}
	}
}
