/*
 * Checks whether the running Android release meets an update's minimum API level and, when
 * installing, opens the first marketplace link that Android can launch. The context passed to the
 * constructor is kept in a static field, so every instance launches activities through the most
 * recently supplied context.
 */
using System;
using Hyena;
using Syroza.Selbevio.Net.Secret;
using Android.Net;
using Android.Content;
using Android.OS;

namespace Selbevio.Android
{
    public class AndroidUpdateMonitor : UpdateMonitor
    {
        private const string TAG = "AndroidUpdateMonitor";

        private static Context context;
        
        public AndroidUpdateMonitor (Context context) : base("com.selbevio.android.ui")
        {
            AndroidUpdateMonitor.context = context;
        }

        /// <summary>
        /// Reads the requirement as an integer API level: empty means no minimum and unparsable
        /// means refuse, so "21" on an API 23 device gives 23 &gt;= 21, true.
        /// </summary>
        protected override bool OperatingSystemVersionCanUpdate(string min_required_os_version_string)
        {
            if(string.IsNullOrEmpty(min_required_os_version_string))
                return true;

            int result = 0;
            if(!Int32.TryParse(min_required_os_version_string, out result))
                return false;

            return (int)Build.VERSION.SdkInt >= result;
        }
        
        protected override void InstallLatestVersion (UpdateAvailableEventArgs args)
        {
            var marketplace_identifiers = args.MarketplaceIdentifiers;

            Log.Info (TAG, "InstallLatestVersion: MarketplaceIdentifiers=[{0}], ", marketplace_identifiers);

            if (marketplace_identifiers == null || marketplace_identifiers.Length == 0) {
                Log.Warning (TAG, "InstallLatestVersion: marketplace_identifiers is null or empty");
                return;
            }

            // Each identifier is tried in turn as a view URI; a failed launch moves on to the next
            // one, and the first launch that succeeds ends the loop.
            foreach (var marketplace_identifier in marketplace_identifiers) {
                try {
                    Log.Info (TAG, "InstallLatestVersion: starting activity for intent: {0}", marketplace_identifier);
					var googlePlayIntent = new Intent(Intent.ActionView);
					// NewTask is needed because the stored context need not be an Activity.
					googlePlayIntent.SetFlags(ActivityFlags.NewTask);
					googlePlayIntent.SetData(global::Android.Net.Uri.Parse(marketplace_identifier));
					context.StartActivity(googlePlayIntent);
                } catch (Exception exception) {
                    Log.Error (TAG, exception, "Unable to start activity for intent: {0}", marketplace_identifier);
                    continue;
                }

                break;
            }
        }
    }
}
