/*
 * Android side of the app's metrics: Configure stores the Context and then runs base
 * initialization, and the two overrides forward an event name or the user id to the
 * MobileAppTracker singleton.
 */
using Android.Content;
using Android.Content.PM;
using MobileAppTracking;
using Syroza.Selbevio.Net.Secret;

namespace Selbevio.Android
{
	public class AndroidMetrics : Metrics
	{
		const string TAG = "AndroidMetrics";

		Context context;

		public AndroidMetrics ()
		{
		}

		public void Configure (Context context)
		{
			this.context = context;
			base.Initialize ();
		}

		public override void SendMobileAppTrackingEvent (string eventName)
		{
			MobileAppTracker.Instance.MeasureAction (eventName);
		}

		public override void SetMobileAppTrackingUserId (string userId)
		{
			MobileAppTracker.Instance.UserId = userId;
		}

	}
}
