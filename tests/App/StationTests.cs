using System;
using System.IO;
using System.Threading;
using Xunit;

namespace Selbevio.Tests
{
	/// <summary>
	/// Stations as a subscriber plays them, from their screens: a station, artist radio, label
	/// radio, votes and tuning; and the tuning upsell a free-radio listener meets.
	/// </summary>
	public class StationTests : IClassFixture<StationTests.Subscriber>
	{
		public class Subscriber : IDisposable
		{
			public readonly DeviceSession Device = new DeviceSession (email: "ann@example.org", password: "ann-secret");

			public Subscriber ()
			{
				Device.WaitFor ("\"People you follow\"", 60);
			}

			public void Dispose ()
			{
				Device.Dispose ();
			}
		}

		readonly DeviceSession device;

		public StationTests (Subscriber subscriber)
		{
			device = subscriber.Device;
		}

		/// <summary>Bytes the speakers have played so far.</summary>
		public static long Played (DeviceSession device)
		{
			long played = 0;
			foreach (var speaker in Directory.GetFiles (device.DataFolder, "speaker*.wav"))
				played += new FileInfo (speaker).Length;
			return played;
		}

		/// <summary>Waits until the speakers play more than <paramref name="bytes"/> beyond <paramref name="from"/>.</summary>
		public static void WaitForSound (DeviceSession device, long from, long bytes = 20000)
		{
			var until = DateTime.UtcNow.AddSeconds (30);
			while (Played (device) < from + bytes) {
				Assert.True (DateTime.UtcNow < until, "no sound; the device's log:\n" + device.DeviceLog);
				Thread.Sleep (100);
			}
		}

		/// <summary>Waits until the device's log holds the text (the station's tracks being played, after whatever played before).</summary>
		public static void WaitForLog (DeviceSession device, string text)
		{
			var until = DateTime.UtcNow.AddSeconds (30);
			while (!device.DeviceLog.Contains (text)) {
				Assert.True (DateTime.UtcNow < until, "\"" + text + "\" not in the device's log:\n" + device.DeviceLog);
				Thread.Sleep (100);
			}
		}

		/// <summary>Opens a station of the Stations screen's "Stations for the end of the day".</summary>
		public static void OpenStation (DeviceSession device, string station)
		{
			device.Send ("drawer");
			device.Send ("tap Stations");
			device.WaitFor ("end of the day");
			device.Send ("tap Stations for the end of the day");
			device.WaitFor ("\"" + station + "\"");
			device.Send ("tap " + station);
			device.WaitFor ("\"Station\"");
		}

		[Fact]
		public void AStationPlaysFromItsPage ()
		{
			OpenStation (device, "Ambient Radio");
			long before = Played (device);
			device.Send ("tap play_button");
			WaitForSound (device, before);
			WaitForLog (device, ":gr1:");
		}

		static void OpenAlbum (DeviceSession device)
		{
			device.Send ("drawer");
			device.Send ("tap Trending");
			device.WaitFor ("\"Low Light\"");
			device.Send ("tap Low Light");
			device.WaitFor ("More by The Quiet Hours");
		}

		[Fact]
		public void ArtistAndLabelRadioPlayFromTheirPages ()
		{
			OpenAlbum (device);
			device.Send ("tap label_container");
			device.WaitFor ("\"Start Label Station\"");
			long before = Played (device);
			device.Send ("tap Start Label Station");
			WaitForSound (device, before);
			WaitForLog (device, ":lr1:");

			OpenAlbum (device);
			device.Send ("tap More by The Quiet Hours");
			device.WaitFor ("\"Start Artist Station\"");
			device.Send ("tap Start Artist Station");
			device.WaitFor ("\"The Quiet Hours Radio\"");
			before = Played (device);
			device.Send ("tap play_button");
			WaitForSound (device, before);
			WaitForLog (device, ":rr1:");
		}

		[Fact]
		public void ThumbsReachTheServerAndThumbsDownSkipsTheSong ()
		{
			device.Send ("home");
			OpenStation (device, "The Quiet Hours Radio");
			device.Send ("tap play_button");
			var playing = device.WaitFor ("#player_track_name \"");
			device.Send ("tap player_button_vote_up");
			var until = DateTime.UtcNow.AddSeconds (30);
			while (!device.ServerLog.Contains ("voteForTrackOnStation -> 200") && DateTime.UtcNow < until) {
				Thread.Sleep (200);
			}
			// The vote, echoed on the user's topic, changes only the player widget's thumbs.
			Thread.Sleep (2000);
			Assert.Matches ("#title_textview \"[^\"]+\"", device.Send ("home"));
			device.Send ("tap player_button_vote_down");
			until = DateTime.UtcNow.AddSeconds (30);
			while (device.WaitFor ("#player_track_name \"") == playing) {
				Assert.True (DateTime.UtcNow < until, "thumbs down did not skip the song");
				Thread.Sleep (200);
			}
			Assert.Equal (2, System.Text.RegularExpressions.Regex.Matches (device.ServerLog, "voteForTrackOnStation -> 200").Count);
		}

		[Fact]
		public void TuningAStationSteersIt ()
		{
			OpenStation (device, "The Quiet Hours Radio");
			device.Send ("type preset_control 2");
			var until = DateTime.UtcNow.AddSeconds (30);
			while (!device.ServerLog.Contains ("steerStation -> 200")) {
				Assert.True (DateTime.UtcNow < until, "no steerStation; the device's log:\n" + device.DeviceLog);
				Thread.Sleep (100);
			}
		}

		[Fact]
		public void AFreeRadioListenerGetsTheUpsellForAnArtistOnlyPreset ()
		{
			using (var bob = new DeviceSession (email: "bob@example.org", password: "bob-secret")) {
				bob.WaitFor ("\"People you follow\"", 60);
				OpenStation (bob, "The Quiet Hours Radio");
				Assert.Contains ("#preset_min \"Artist Only\" disabled", bob.Screen ());
				bob.Send ("type preset_control 0");
				bob.WaitFor ("Upgrade to fully tune this station.");
				Assert.DoesNotContain ("steerStation", bob.ServerLog);
				// The upsell shelf takes the touch: the Unlimited upsell, whose button asks for the subscribe page.
				bob.Send ("tap Upgrade to fully tune this station.");
				bob.WaitFor ("Upgrade to Selbevio Unlimited");
				bob.Send ("tap trial_button");
				SubscriptionTests.WaitForSubscribePage (bob, "unlimited");
			}
		}
	}
}
