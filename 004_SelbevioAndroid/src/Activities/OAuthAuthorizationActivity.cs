/*
 * Declares the screen third-party apps open, through either spelling of the authorize action, to
 * request authorization; the base class hosts OAuthAuthorizationFragment, with the sliding menu
 * turned off.
 */
using Selbevio.Android.Fragments;
using Android.App;
using Android.Content.PM;
using Android.Views;

namespace Selbevio.Android.Activities
{
    /// <summary>
    /// NoHistory drops this screen from the back stack once the user leaves it.
    /// </summary>
    [Activity(Label = "@string/authorize_app", NoHistory=true, ConfigurationChanges = ConfigChanges.Keyboard | ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.ScreenSize | ConfigChanges.SmallestScreenSize, WindowSoftInputMode = SoftInput.AdjustPan)]
    [IntentFilter(new []{"com.selbevio.android.ui.AUTHORISE_THIRD_PARTY_APP"}, Categories=new []{"android.intent.category.DEFAULT"})]
    [IntentFilter(new []{"com.selbevio.android.ui.AUTHORIZE_THIRD_PARTY_APP"}, Categories=new []{"android.intent.category.DEFAULT"})]
    public class OAuthAuthorizationActivity : BaseFragmentActivity<OAuthAuthorizationFragment>
    {
        public override bool ShouldHaveSlidingMenu { get { return false; } }
    }
}
