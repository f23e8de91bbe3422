// Stand-in of the Android support library v7 (appcompat): android.support.v7.app.ActionBarActivity, a
// fragment activity with the support action bar.
using Android.Runtime;
using Android.Support.V4.App;

namespace Android.Support.V7.App {

	[Register ("android/support/v7/app/ActionBarActivity", DoNotGenerateAcw=true)]
	public class ActionBarActivity : FragmentActivity {

		ActionBar action_bar;

		public ActionBar SupportActionBar {
			get { return action_bar ?? (action_bar = new ActionBar (this)); }
		}
	}
}
