using System;
using System.IO;
using System.Threading;
using Xunit;

namespace Selbevio.Tests
{
	/// <summary>
	/// Free radio as its listener (bob) hears it: audio ads between the station's tracks.
	/// </summary>
	public class FreeRadioTests
	{
		/// <summary>
		/// Skipping along a station brings an ad break: the app asks getAdInfo, plays the ad's audio
		/// through MediaPlayer and pings its impression.
		/// </summary>
		[Fact]
		public void AnAudioAdPlaysBetweenTracksWithItsImpression ()
		{
			using (var device = new DeviceSession (email: "bob@example.org", password: "bob-secret")) {
				device.WaitFor ("\"People you follow\"", 60);
				StationTests.OpenStation (device, "Ambient Radio");
				device.Send ("tap play_button");
				device.WaitFor ("#footer_track_name \"");
				for (int i = 0; i < 10 && !device.ServerLog.Contains ("GET /ads/ad1/impression"); i++) {
					device.Send ("tap player_button_next");
					Thread.Sleep (1500);
				}
				Assert.Contains ("getAdInfo -> 200", device.ServerLog);
				Assert.Contains ("GET /ads/ad1/impression", device.ServerLog);
				var ad = Path.Combine (device.DataFolder, "speaker-mediaplayer.wav");
				var until = DateTime.UtcNow.AddSeconds (30);
				while (!File.Exists (ad) || new FileInfo (ad).Length < 20000) {
					Assert.True (DateTime.UtcNow < until, "the ad was not heard; the device's log:\n" + device.DeviceLog);
					Thread.Sleep (100);
				}
			}
		}

		/// <summary>
		/// An account over its ad debt (bob owing 5 ads, 3 allowed) hears ads before its station:
		/// each ad's impression pays one off, and then the station streams.
		/// </summary>
		[Fact]
		public void AdsHeardPayOffAnAdDebtAndTheStationPlays ()
		{
			using (var device = new DeviceSession ()) {
				var data = System.Text.Json.Nodes.JsonNode.Parse (File.ReadAllText (Path.Combine (DeviceSession.Root, "stubs", "Server", "data.json")));
				foreach (var user in data ["users"].AsArray ()) {
					if ((string) user ["key"] == "s2")
						user ["adDebt"] = 5;
				}
				SubscriptionTests.SetServerData (device, "users", data ["users"].ToJsonString ());
				device.WaitFor ("#signin_button");
				device.Send ("type signin_email_input bob@example.org");
				device.Send ("type password_input bob-secret");
				device.Send ("tap signin_button");
				device.WaitFor ("\"People you follow\"", 60);
				StationTests.OpenStation (device, "Ambient Radio");
				device.Send ("tap play_button");
				SubscriptionTests.WaitForServer (device, "getPlaybackInfo -> 200", 1, 60);
				Assert.Equal (2, SubscriptionTests.Count (device.ServerLog, "getPlaybackInfo -> 484"));
			}
		}

		/// <summary>
		/// A free-radio listener's skips run out (six an hour, as the server counts the skips the app
		/// reports): the player then offers the upgrade instead of skipping. Ads come every few
		/// tracks, not after each skip.
		/// </summary>
		[Fact]
		public void SkipsRunOutWithTheUpgradeOffer ()
		{
			using (var device = new DeviceSession (email: "bob@example.org", password: "bob-secret")) {
				device.WaitFor ("\"People you follow\"", 60);
				StationTests.OpenStation (device, "Ambient Radio");
				device.Send ("tap play_button");
				device.WaitFor ("#footer_track_name \"");
				for (int i = 0; i < 12 && !device.Screen ().Contains ("\"You have no skips left.\""); i++) {
					device.Send ("tap player_button_next");
					Thread.Sleep (1500);
				}
				device.WaitFor ("#SecondaryText \"Upgrade to skip all you want.\"");
				Assert.InRange (System.Text.RegularExpressions.Regex.Matches (device.ServerLog, "GET /ads/ad1/impression").Count, 1, 5);
			}
		}
	}
}
