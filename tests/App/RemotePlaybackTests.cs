using System;
using System.Net.Http;
using System.Threading;
using Xunit;

namespace Selbevio.Tests
{
	/// <summary>
	/// Playback beyond one run of the app: its reports reach the server, and another start of the
	/// app on a new device resumes where the account left off (a free-radio listener's station).
	/// </summary>
	public class RemotePlaybackTests
	{
		[Fact]
		public void PlaybackIsReportedAndResumedOnTheNextStart ()
		{
			string server;
			using (var device = new DeviceSession (email: "bob@example.org", password: "bob-secret")) {
				device.WaitFor ("\"People you follow\"", 60);
				StationTests.OpenStation (device, "Ambient Radio");
				device.Send ("tap play_button");
				device.WaitFor ("#footer_track_name \"Morning\"");
				device.Send ("tap player_button_next");
				var playing = device.WaitFor ("#footer_track_name \"Evening\"");
				server = device.ServerAddress;
				var events = "";
				var until = DateTime.UtcNow.AddSeconds (60);
				using (var http = new HttpClient ()) {
					while (!events.Contains ("\"uploadEvents\"")) {
						Assert.True (DateTime.UtcNow < until, "no play report reached uploadEvents: " + events);
						Thread.Sleep (500);
						events = http.GetStringAsync ("http://" + server + "/debug/events?user=s2").Result;
					}
				}
				Assert.Contains ("\"type\":\"play\"", events);

				// The app ends (a device still playing would be the account's player, elsewhere); the same
				// account on a second device picks up the saved state from the server.
				device.Send ("quit");
				for (until = DateTime.UtcNow.AddSeconds (30); !device.HasExited; Thread.Sleep (100))
					Assert.True (DateTime.UtcNow < until, "the device did not end");
				using (var second = new DeviceSession (email: "bob@example.org", password: "bob-secret", otherServer: server)) {
					second.WaitFor (playing.Trim (), 60);
				}
			}
		}

		/// <summary>
		/// Two devices of one account: the second shows the first's playback as playing elsewhere and
		/// pauses it over pub/sub; "play here instead" moves the player to the second.
		/// </summary>
		[Fact]
		public void AnotherDeviceControlsThePlayerAndPlaysHereInstead ()
		{
			using (var device = new DeviceSession (email: "ann@example.org", password: "ann-secret")) {
				device.WaitFor ("Low Light", 60);
				device.Send ("tap Low Light");
				device.WaitFor ("\"Morning\"");
				device.Send ("tap play_button");
				PlaybackTests.WaitForSound (device, 10000);
				using (var second = new DeviceSession (email: "ann@example.org", password: "ann-secret", otherServer: device.ServerAddress)) {
					second.WaitFor ("#footer_playing_elsewhere \"Selbevio is playing elsewhere\"", 60);
					second.Send ("tap footer_button_play");
					var until = DateTime.UtcNow.AddSeconds (30);
					for (int heard = -1; heard != PlaybackTests.SoundSamples (device); Thread.Sleep (1000)) {
						Assert.True (DateTime.UtcNow < until, "the first device did not pause");
						heard = PlaybackTests.SoundSamples (device);
					}
					// Here, the player takes the state as it was left (paused); play goes on here.
					int paused = PlaybackTests.SoundSamples (device);
					second.Send ("tap player_remote_become_master_button");
					second.WaitFor ("#footer_track_name \"Morning\"");
					second.Send ("tap footer_button_play");
					PlaybackTests.WaitForSound (second, 10000);
					Assert.True (PlaybackTests.SoundSamples (device) < paused + 1000, "the first device played on");
				}
			}
		}

		/// <summary>
		/// A live station is paused from the account's other device: its stream stops (the player
		/// process's live player hears the backend's stop on the bus).
		/// </summary>
		[Fact]
		public void AnotherDevicePausesALiveStation ()
		{
			using (var device = new DeviceSession (email: "ann@example.org", password: "ann-secret")) {
				device.WaitFor ("Low Light", 60);
				device.Send ("drawer");
				device.Send ("tap Favorites");
				device.Send ("back");
				device.Send ("tap Harbour FM");
				device.WaitFor ("\"Live Station\"");
				device.Send ("tap play_button");
				PlaybackTests.WaitForSound (device, 10000, "speaker-mediaplayer.wav");
				using (var second = new DeviceSession (email: "ann@example.org", password: "ann-secret", otherServer: device.ServerAddress)) {
					second.WaitFor ("#footer_playing_elsewhere \"Selbevio is playing elsewhere\"", 60);
					second.Send ("tap footer_button_play");
					var until = DateTime.UtcNow.AddSeconds (30);
					for (int heard = -1; heard != PlaybackTests.SoundSamples (device, "speaker-mediaplayer.wav"); Thread.Sleep (1000)) {
						Assert.True (DateTime.UtcNow < until, "the live station played on");
						heard = PlaybackTests.SoundSamples (device, "speaker-mediaplayer.wav");
					}
				}
			}
		}

		/// <summary>
		/// Another app's player-control broadcast skips and pauses; the player tells other apps of
		/// each new track and state (metachanged, playstatechanged).
		/// </summary>
		[Fact]
		public void TheExternalControlBroadcastSkipsAndPausesAndThePlayerBroadcastsItsState ()
		{
			const string control = "am broadcast -a selbevio.android.action.playercontrol -e com.selbevio.android.playercontrolkey selbevio.android.action.playercontrol.";
			using (var device = new DeviceSession (email: "ann@example.org", password: "ann-secret")) {
				device.WaitFor ("\"People you follow\"", 60);
				StationTests.OpenStation (device, "Ambient Radio");
				device.Send ("tap play_button");
				device.WaitFor ("#footer_track_name \"Morning\"");
				device.Send (control + "skipforward");
				device.WaitFor ("#footer_track_name \"Evening\"");
				StationTests.WaitForSound (device, StationTests.Played (device));

				device.Send (control + "pause");
				var until = DateTime.UtcNow.AddSeconds (30);
				while (!device.DeviceLog.Contains ("StatusChanged: Playing->Paused")) {
					Assert.True (DateTime.UtcNow < until, "the broadcast did not pause; the device's log:\n" + device.DeviceLog);
					Thread.Sleep (100);
				}
				Thread.Sleep (500);
				long paused = StationTests.Played (device);
				Thread.Sleep (1000);
				Assert.Equal (paused, StationTests.Played (device));
				Assert.Contains ("Broadcast Intent { act=com.selbevio.android.metachanged } from com.selbevio.android.ui:remote", device.DeviceLog);
				Assert.Contains ("Broadcast Intent { act=com.selbevio.android.playstatechanged } from com.selbevio.android.ui:remote", device.DeviceLog);
			}
		}
	}
}
