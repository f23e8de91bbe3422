// Stand-in of the MobileAppTracking SDK (binding namespace MobileAppTracking): the attribution tracker.
// Init makes the one instance. What it is told goes to the tracking service with its measurements;
// this host has no such service, so nothing is sent.
using Android.Content;
using Android.Runtime;

namespace MobileAppTracking {

	[Register ("com/mobileapptracker/MobileAppTracker", DoNotGenerateAcw=true)]
	public class MobileAppTracker : Java.Lang.Object {

		static MobileAppTracker instance;

		MobileAppTracker ()
		{
		}

		// Null until Init.
		public static MobileAppTracker Instance {
			get { return instance; }
		}

		public static MobileAppTracker Init (Context context, string advertiserId, string conversionKey)
		{
			return instance ?? (instance = new MobileAppTracker ());
		}

		public bool ExistingUser { get; set; }

		public string UserId { get; set; }

		public void SetGoogleAdvertisingId (string adId, bool isLATEnabled)
		{
		}

		public void MeasureSession ()
		{
		}

		public void MeasureAction (string eventName)
		{
		}
	}
}
