using Android.App;
using Android.Content;

namespace Selbevio.Android.Activities
{
	/// <summary>
	/// The launcher: it opens on the initial view (the intro when signed out).
	/// </summary>
	[Activity (Label = "Selbevio", MainLauncher = true, Theme = "@style/Theme.SelbevioSplash", Icon = "@drawable/theme_selbevio_launcher_icon", ConfigurationChanges = BaseFragmentActivity.ScreenConfigChanges)]
	[IntentFilter (new [] { Intent.ActionMain }, Categories = new [] { Intent.CategoryLauncher })]
	public class MainActivity : GeneralFragmentActivity
	{
	}
}
