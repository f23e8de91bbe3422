// Stand-in of Google Play services (binding namespace Android.Gms.Ads.Identifier): the advertising id
// client. The id is a random UUID made once per process, as a device makes one; limit ad tracking is
// off until the user turns it on, which this host offers no way to do.
using System;
using Android.Content;
using Android.Runtime;

namespace Android.Gms.Ads.Identifier {

	[Register ("com/google/android/gms/ads/identifier/AdvertisingIdClient", DoNotGenerateAcw=true)]
	public class AdvertisingIdClient : Java.Lang.Object {

		static readonly Lazy<Info> info = new Lazy<Info> (() => new Info (Guid.NewGuid ().ToString (), false));

		public static Info GetAdvertisingIdInfo (Context context)
		{
			return info.Value;
		}

		[Register ("com/google/android/gms/ads/identifier/AdvertisingIdClient$Info", DoNotGenerateAcw=true)]
		public sealed class Info : Java.Lang.Object {

			public Info (string advertisingId, bool limitAdTrackingEnabled)
			{
				Id = advertisingId;
				IsLimitAdTrackingEnabled = limitAdTrackingEnabled;
			}

			public string Id { get; private set; }

			public bool IsLimitAdTrackingEnabled { get; private set; }
		}
	}
}
