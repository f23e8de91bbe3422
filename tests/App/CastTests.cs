using System;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Selbevio.Tests
{
	/// <summary>
	/// Casting from the player to the cast receiver stand-in the device offers on its network.
	/// </summary>
	public class CastTests
	{
		/// <summary>
		/// Picking the cast device from the player's cast button while a track plays makes its
		/// receiver the master player: the player shows the cast state and the track, its commands
		/// and the volume keys reach the receiver, and stopping the cast brings playback back to the
		/// phone. Cast again, the notification is updated once for each status change, as the first time.
		/// </summary>
		[Fact]
		public void PickedCastDeviceBecomesTheMasterUntilCastingStops ()
		{
			using (var device = new DeviceSession (email: "ann@example.org", password: "ann-secret")) {
				device.WaitFor ("\"Low Light\"");
				device.Send ("tap Low Light");
				device.WaitFor ("\"Morning\"");
				device.Send ("tap Morning");
				device.WaitFor ("#footer_track_name \"Morning\"");
				device.Send ("tap player_chromecast_button");
				device.Send ("tap Living Room TV");
				device.WaitFor ("#footer_playing_elsewhere \"Casting to Living Room TV\"");
				Assert.Contains ("#footer_remote_track_name \"Morning\"", device.Screen ());
				Assert.Contains ("Living Room TV: SELBEVIO, master, volume 0.50", device.Send ("cast"));

				// The phone's commands go over its own pub/sub link, which the app, started signed out,
				// opens again 10 s after its first try.
				for (var until = DateTime.UtcNow.AddSeconds (30); !Regex.IsMatch (device.DeviceLog, @"^\S+ \[PubSubConnection\] .*-> Connected$", RegexOptions.Multiline); Thread.Sleep (100))
					Assert.True (DateTime.UtcNow < until, "The phone's pub/sub link did not open:\n" + device.DeviceLog);
				device.Send ("key volume-up");
				device.Send ("tap player_button_play");
				WaitForReceiver (device, "volume 0.55, last command {\"type\":\"togglePause\"}");

				device.Send ("tap player_chromecast_button");
				device.Send ("tap Stop casting");
				Assert.Equal ("Living Room TV: idle\n", device.Send ("cast"));
				for (var until = DateTime.UtcNow.AddSeconds (30); !device.DeviceLog.Contains ("from Remote to Local"); Thread.Sleep (100))
					Assert.True (DateTime.UtcNow < until, "Playback did not come back to the phone:\n" + device.DeviceLog);

				device.Send ("tap player_chromecast_button");
				device.Send ("tap Living Room TV");
				device.WaitFor ("#footer_playing_elsewhere \"Casting to Living Room TV\"");
				int mark = device.DeviceLog.Length, end;
				device.Send ("tap player_button_play");
				for (var until = DateTime.UtcNow.AddSeconds (30); (end = device.DeviceLog.IndexOf ("Received pubsub event: remote", mark)) < 0; Thread.Sleep (100))
					Assert.True (DateTime.UtcNow < until, "The command did not come back over pub/sub:\n" + device.DeviceLog);
				var log = device.DeviceLog.Substring (mark, end - mark);
				Assert.Equal (Regex.Matches (log, @"\[SelbevioPlayerFrontendRemote\] MainThread: StatusChanged").Count, Regex.Matches (log, @"\[PlayerNotificationHelper\] MainThread: Updating notification").Count);
			}
		}

		// The remote commands reach the receiver over the server's pub/sub, a moment later.
		static void WaitForReceiver (DeviceSession device, string state)
		{
			string shown;
			for (var until = DateTime.UtcNow.AddSeconds (30); !(shown = device.Send ("cast")).Contains (state); Thread.Sleep (100))
				Assert.True (DateTime.UtcNow < until, "The receiver shows " + shown);
		}
	}
}
