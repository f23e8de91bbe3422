using System;

using Hyena.Json;

using Syroza.Data;

namespace Syroza.Selbevio.Data
{
	/// <summary>
	/// A concert of an artist (an entry of "concertsNearby"): when and where, and the page that sells tickets.
	/// </summary>
	public class LiveEvent : ObjectModel
	{
		public LiveEvent (ObjectKey key) : base (key)
		{
		}

		public LiveEvent (JsonObject data) : base (data)
		{
		}

		public string EventName { get; private set; }
		public string PurchaseUrl { get; private set; }
		public DateTime LocalStartDate { get; private set; }
		public string Venue { get; private set; }
		public string Location { get; private set; }

		/// <summary>
		/// Keys absent from the data keep their current values.
		/// </summary>
		protected override void CopyData (JsonObject data)
		{
			base.CopyData (data);
			EventName = data.GetValueOrFallback<string> (EventName, "eventName");
			PurchaseUrl = data.GetValueOrFallback<string> (PurchaseUrl, "purchaseUrl");
			if (data.ContainsKey ("startDate")) {
				LocalStartDate = data.GetDateTime ("startDate").ToLocalTime ();
			}
			Venue = data.GetValueOrFallback<string> (Venue, "venue");
			Location = data.GetValueOrFallback<string> (Location, "location");
		}
	}
}
