/*
 * Wraps NotificationManager.Notify so that any exception raised while posting or updating a
 * notification is logged instead of reaching the caller.
 */
using Android.App;
using Android.Net;

using Hyena;

namespace Selbevio.Android.Extensions
{
    public static class NotificationManagerExtensions
    {
        private static readonly string TAG = "NotificationManagerExtensions";
        public static void SafeNotify (this NotificationManager manager, int id, Notification notification)
        {
            try {
                manager.Notify (id, notification);
            } catch (System.Exception ex) {
                // The notification is simply not shown or updated, and the caller gets no signal
                // of the failure.
                Log.Error (TAG, ex, "Exception when updating notification!");
            }
        }
    }
}
