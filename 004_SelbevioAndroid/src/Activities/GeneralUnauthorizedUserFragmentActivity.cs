using Android.App;

namespace Selbevio.Android.Activities
{
	/// <summary>
	/// The host of the signed-out screens (intro, sign up, sign in, invalid region): no sliding
	/// menu, and only a full deauthentication closes it.
	/// </summary>
	[Activity (Label = "@string/app_name", ConfigurationChanges = BaseFragmentActivity.ScreenConfigChanges)]
	public class GeneralUnauthorizedUserFragmentActivity : GeneralFragmentActivity
	{
		public override bool AuthenticationRequired { get { return false; } }
	}
}
