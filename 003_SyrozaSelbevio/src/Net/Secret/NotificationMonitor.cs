using System;

using Hyena;

namespace Syroza.Selbevio.Net.Secret
{
    /// <summary>
    /// Tells the UI whether the signed-in user has unread notifications.
    /// </summary>
    public class NotificationMonitor
    {
        public event EventHandler<global::Util.EventArgs<bool>> NotificationsUpdated;

        /// <summary>
        /// Call after the user's unread count changes; listeners hear it on the main thread.
        /// </summary>
        public void UpdateNotificationCountUI ()
        {
            var user = Session.CurrentUser;
            var has_unread = user != null && user.UnreadNotificationsCount > 0;
            ThreadAssist.ProxyToMainIfNotNull (NotificationsUpdated, handler => {
                handler (this, new global::Util.EventArgs<bool> (has_unread));
            });
        }
    }
}
