using Android.App;
using Android.Content;
using Android.OS;
using Syroza.Selbevio;

namespace Selbevio.Android.Activities
{
	/// <summary>
	/// The launcher: it opens on the initial view. Signed out, that is the intro, which the
	/// unauthorized host shows, so the launcher goes instead of staying empty beneath the app.
	/// </summary>
	[Activity (Label = "Selbevio", MainLauncher = true, Theme = "@style/Theme.SelbevioSplash", Icon = "@drawable/theme_selbevio_launcher_icon", ConfigurationChanges = BaseFragmentActivity.ScreenConfigChanges)]
	[IntentFilter (new [] { Intent.ActionMain }, Categories = new [] { Intent.CategoryLauncher })]
	public class MainActivity : GeneralFragmentActivity
	{
		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			if (!Session.IsAuthenticated)
				Finish ();
		}
	}
}
