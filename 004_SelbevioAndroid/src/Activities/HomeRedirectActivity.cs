/*
 * Redirects launches of the legacy home activity name to the app's current launch activity, which
 * the package manager resolves at run time, then finishes so the redirect leaves nothing behind.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Hyena;

namespace Selbevio.Android.Activities
{
    [Activity(Name = "com.selbevio.android.ui.HomeActivity", Label="Selbevio", Theme="@style/Theme.SelbevioSplash", Icon="@drawable/theme_selbevio_launcher_icon")]
    [IntentFilter(new []{Intent.ActionMain}, Categories=new string[]{})]
    public class HomeRedirectActivity : global::Android.App.Activity
    {
        private const string TAG = "HomeRedirectActivity";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Log.Warning(TAG, "Old home activity started. Redirecting to new main");

            var intent = PackageManager.GetLaunchIntentForPackage(ApplicationInfo.PackageName);
            // Together with SingleTop, an already running launch activity is brought forward and
            // any activities above it are cleared.
            intent.AddFlags(ActivityFlags.ClearTop);
            intent.AddFlags(ActivityFlags.SingleTop);
            StartActivity(intent);
            Finish();
        }
    }
}
