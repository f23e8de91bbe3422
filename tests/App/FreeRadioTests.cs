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
