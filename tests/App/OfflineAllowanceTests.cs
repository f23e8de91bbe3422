using System;
using System.Threading;

using Xunit;

namespace Selbevio.Tests
{
	/// <summary>
	/// The 30-day offline allowance: offline past it, with no network to check the subscription,
	/// playback stops and only a Retry is offered.
	/// </summary>
	public class OfflineAllowanceTests
	{
		[Fact]
		public void PastThirtyDaysOfflinePlaybackStopsAndRetryIsAsked ()
		{
			using (var device = new DeviceSession (email: "ann@example.org", password: "ann-secret")) {
				device.WaitFor ("activity GeneralFragmentActivity", 90);
				device.Send ("drawer");
				device.Send ("tap Trending");
				device.WaitFor ("\"Harbour Lights\"");
				device.Send ("tap Harbour Lights");
				device.WaitFor ("\"Low Tide\"");
				device.Send ("tap Low Tide");
				device.WaitFor ("#footer_track_name \"Low Tide\"");

				// Offline by choice, the allowance has a day's check ahead.
				device.Send ("drawer");
				device.Send ("tap Go offline");
				WaitForLog (device, "Next offline expiration check in 1.00:00:00");
				Assert.DoesNotContain ("\"No Network\"", device.Screen ());

				// A month on, the network is gone too.
				device.Send ("clock +31");
				device.Send ("network none");
				device.WaitFor ("\"A network connection is required to verify your Selbevio subscription.\"");
				Assert.Contains ("Signing out due to no connection (cannot reload user).", device.DeviceLog);
				Assert.Matches ("StatusChanged: [A-Za-z]+->Stopped", device.DeviceLog.Substring (device.DeviceLog.IndexOf ("Signing out due to no connection")));

				// Retry with no network asks again.
				var before = device.DeviceLog.Length;
				device.Send ("tap Retry");
				WaitForLog (device, "Signing out due to no connection", before);
				device.WaitFor ("\"No Network\"");
			}
		}

		static void WaitForLog (DeviceSession device, string text, int from = 0)
		{
			var until = DateTime.UtcNow.AddSeconds (30);
			while (!device.DeviceLog.Substring (from).Contains (text) && DateTime.UtcNow < until) {
				Thread.Sleep (200);
			}
			Assert.Contains (text, device.DeviceLog.Substring (from));
		}
	}
}
