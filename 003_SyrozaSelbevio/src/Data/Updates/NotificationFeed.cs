using System.Collections.Generic;
using System.Linq;

using Hyena.Json;

using Syroza.Data;
using Syroza.Selbevio.Data.Models;


namespace Syroza.Selbevio.Data.Updates
{
    /// <summary>
    /// Server model notification feed, a list of notifications for a particular user
    /// </summary>
    public class NotificationFeed : ServerModel
    {
		private const string TAG = "NotificationFeed";
        /// <summary>
        /// Loads the notification feed object from the Json object. In the standard case,
        /// this is handled in the constructor. NOTE: DO NOT call this method to reload
        /// the feed, create a new NotificationFeed instead as the underlying singleton
        /// for a given album may exist in multiple places in the UI and won't have been
        /// refreshed.
        /// </summary>
        /// <param name="data">Data.</param>
        public NotificationFeed(JsonObject data)
        {
            IntegrateData(data);
        }

        /// <summary>
        /// Gets the LastSeenId for the feed. When NewNotificationFetchJob runs in selbevio-android
        /// this will be part of the parameters send to the server
        /// </summary>
        public string LastSeenId { get; private set; }

        /// <summary>
        /// This is the list of notifications for this user.
        ///
        /// I'm not using a paging ListModel because I want
        /// the ability to insert items to the top of the issue without paging behavior
        /// </summary>
        public List<Notification> Notifications { get; private set; }

        /// <summary>
        /// Method that should be used to reload an existing notification feed.
        /// </summary>
        /// <param name="data">Data.</param>
        protected virtual void IntegrateData(JsonObject data)
        {
            // Any error while parsing marks the feed as loaded with errors rather than throwing;
            // notifications parsed before the error are kept.
            StartLoading ();

            var success = true;
            try {
                CopyData (data);
            } catch (System.Exception) {
                success = false;
            }
            DoneLoading (success);
        }

        /// <summary>
        /// Copies the values from the json object to this ServerModel object
        /// </summary>
        /// <param name="data">Data.</param>
        protected virtual void CopyData (JsonObject data)
        {
            // The list is replaced, not appended to, so a reload drops the old notifications, and
            // null data leaves an empty list.
            Notifications = new List<Notification> ();
            if (data == null) {
                return;
            }

            // A missing "lastSeenId" keeps the previous value.
            LastSeenId = data.GetValueOrFallback<string> (LastSeenId, "lastSeenId");
			
			JsonArray notificationArray;
			if (data.TryGetValue ("items", out notificationArray) && notificationArray != null) {
	            foreach (JsonObject notification in notificationArray) {
	                Notifications.Add (new Notification (notification));
	            }
	        }
        }
    }
}
