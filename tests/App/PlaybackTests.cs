using System;
using System.IO;
using System.Threading;
using Xunit;

namespace Selbevio.Tests
{
	/// <summary>
	/// Playback as a subscriber plays it: from a tap on a screen, through the player process, to
	/// sound in the device's speaker (the WAV file the native audio stand-in plays into).
	/// </summary>
	public class PlaybackTests
	{
		/// <summary>
		/// Non-silent samples the speaker has played so far (16-bit PCM after the WAV header).
		/// </summary>
		public static int SoundSamples (DeviceSession device, string speaker = "speaker.wav")
		{
			byte [] wav;
			try {
				using (var file = new FileStream (Path.Combine (device.DataFolder, speaker), FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
					wav = new byte [file.Length];
					file.Read (wav, 0, wav.Length);
				}
			} catch (FileNotFoundException) {
				return 0;
			}
			int count = 0;
			for (int i = 44; i + 1 < wav.Length; i += 2) {
				if (Math.Abs ((int) (short) (wav [i] | wav [i + 1] << 8)) > 100) {
					count++;
				}
			}
			return count;
		}

		public static void WaitForSound (DeviceSession device, int atLeast, string speaker = "speaker.wav")
		{
			var until = DateTime.UtcNow.AddSeconds (30);
			while (SoundSamples (device, speaker) < atLeast) {
				Assert.True (DateTime.UtcNow < until, "no sound in " + speaker + "; the server's log:\n" + device.ServerLog + "\nthe device's log:\n" + device.DeviceLog);
				Thread.Sleep (100);
			}
		}

		/// <summary>Opens the album from the home screen and taps one of its tracks.</summary>
		public static void PlayFromAlbum (DeviceSession device, string album, string track)
		{
			device.WaitFor (album, 60);
			device.Send ("tap " + album);
			device.WaitFor ("\"" + track + "\"");
			device.Send ("tap " + track);
		}

		[Fact]
		public void TappingATrackPlaysIt ()
		{
			using (var device = new DeviceSession (email: "ann@example.org", password: "ann-secret")) {
				PlayFromAlbum (device, "Low Light", "Morning");
				device.WaitFor ("#footer_track_name \"Morning\"");
				WaitForSound (device, 10000);
				Assert.Contains ("getPlaybackInfo", device.ServerLog);
			}
		}

		[Fact]
		public void PauseStopsTheSoundNextAndPreviousChangeTheTrack ()
		{
			using (var device = new DeviceSession (email: "ann@example.org", password: "ann-secret")) {
				PlayFromAlbum (device, "Low Light", "Morning");
				WaitForSound (device, 10000);

				device.Send ("tap footer_button_play");
				AssertSilent (device);
				int paused = SoundSamples (device);

				device.Send ("tap footer_button_next");
				device.WaitFor ("#footer_track_name \"Evening\"");
				WaitForSound (device, paused + 10000);
				device.Send ("tap footer_button_prev");
				device.WaitFor ("#footer_track_name \"Morning\"");
			}
		}

		[Fact]
		public void AFreeRadioListenersRequestBecomesAStation ()
		{
			using (var device = new DeviceSession (email: "bob@example.org", password: "bob-secret")) {
				PlayFromAlbum (device, "Low Light", "Morning");
				device.WaitFor ("#upgrade_title \"We've started a station.\"");
				WaitForSound (device, 10000);
				Assert.Contains ("Transforming a1 to rr1 because Free Radio", device.DeviceLog);
			}
		}

		[Fact]
		public void ALiveStationPlaysWithWhatIsOnAirAndItsAds ()
		{
			using (var device = new DeviceSession (email: "ann@example.org", password: "ann-secret")) {
				device.WaitFor ("Low Light", 60);
				device.Send ("drawer");
				device.Send ("tap Stations");
				device.WaitFor ("New this spring");
				device.Send ("tap Indie Radio, Northern Static Radio, Static 101");
				device.WaitFor ("Static 101");
				device.Send ("tap Static 101");
				device.WaitFor ("\"Live Station\"");
				device.Send ("tap play_button");
				WaitForSound (device, 10000, "speaker-mediaplayer.wav");
				// The footer turns from the station to the track on air, as its cue point tells.
				var until = DateTime.UtcNow.AddSeconds (30);
				while (!System.Text.RegularExpressions.Regex.IsMatch (device.Screen (), "#footer_artist_name \"(The Quiet Hours|Northern Static|Mira Vale)\"")) {
					Assert.True (DateTime.UtcNow < until, "no track on air in the footer");
					Thread.Sleep (200);
				}
				Assert.Contains ("GET /live/STATIC101/cue", device.ServerLog);
				// The station's ad break comes as an ad cue point: the player reports the ad heard.
				until = DateTime.UtcNow.AddSeconds (40);
				using (var http = new System.Net.Http.HttpClient ()) {
					while (!http.GetStringAsync ("http://" + device.ServerAddress + "/debug/events?user=s1").Result.Contains ("\"LiveStationListenAd\"")) {
						Assert.True (DateTime.UtcNow < until, "no live ad reported");
						Thread.Sleep (500);
					}
				}
			}
		}

		[Fact]
		public void TheNowPlayingNotificationSkipsAndPauses ()
		{
			using (var device = new DeviceSession (email: "ann@example.org", password: "ann-secret")) {
				device.WaitFor ("Low Light", 60);
				device.Send ("tap Low Light");
				device.WaitFor ("\"Morning\"");
				device.Send ("tap play_button");
				WaitForSound (device, 10000);
				Assert.Contains ("\"Morning - The Quiet Hours\"", device.Send ("notifications"));

				device.Send ("tap-notification notification_small_skip");
				device.WaitFor ("#footer_track_name \"Evening\"");
				WaitForSound (device, SoundSamples (device) + 10000);
				device.Send ("tap-notification notification_small_play");
				AssertSilent (device);
			}
		}

		/// <summary>A headset's media buttons reach the player through RemoteControlReceiver.</summary>
		[Fact]
		public void MediaButtonsPauseAndSkip ()
		{
			using (var device = new DeviceSession (email: "ann@example.org", password: "ann-secret")) {
				device.WaitFor ("Low Light", 60);
				device.Send ("tap Low Light");
				device.WaitFor ("\"Morning\"");
				device.Send ("tap play_button");
				WaitForSound (device, 10000);
				device.Send ("am broadcast -a android.intent.action.MEDIA_BUTTON --key KEYCODE_MEDIA_PLAY_PAUSE");
				AssertSilent (device);
				device.Send ("am broadcast -a android.intent.action.MEDIA_BUTTON --key KEYCODE_MEDIA_NEXT");
				device.WaitFor ("#footer_track_name \"Evening\"");
			}
		}

		static void AssertSilent (DeviceSession device)
		{
			Thread.Sleep (500);
			int paused = SoundSamples (device);
			Thread.Sleep (1000);
			Assert.Equal (paused, SoundSamples (device));
		}

		[Fact]
		public void AHeadsetUnplugAndACallPausePlayback ()
		{
			using (var device = new DeviceSession (email: "ann@example.org", password: "ann-secret")) {
				device.WaitFor ("Low Light", 60);
				device.Send ("tap Low Light");
				device.WaitFor ("\"Morning\"");
				device.Send ("tap play_button");
				WaitForSound (device, 10000);

				device.Send ("unplug");
				AssertSilent (device);
				device.Send ("tap footer_button_play");
				WaitForSound (device, SoundSamples (device) + 10000);

				// A call takes the audio focus while it rings; playback goes on after it.
				device.Send ("call ringing");
				AssertSilent (device);
				device.Send ("call idle");
				WaitForSound (device, SoundSamples (device) + 10000);
			}
		}

		/// <summary>Gives tracks of the data a new duration on the session's server; their audio follows it.</summary>
		internal static void SetDuration (DeviceSession device, int seconds, params string [] keys)
		{
			var data = System.Text.Json.Nodes.JsonNode.Parse (File.ReadAllText (Path.Combine (DeviceSession.Root, "stubs", "Server", "data.json")));
			foreach (var o in data ["objects"].AsArray ()) {
				if (Array.IndexOf (keys, (string) o ["key"]) >= 0)
					o ["duration"] = seconds;
			}
			SubscriptionTests.SetServerData (device, "objects", data ["objects"].ToJsonString ());
		}

		/// <summary>
		/// Morning and Evening, made 4 s long, end by themselves: Night Ferry follows with no silence
		/// between (the player has the end of each stream at once, not after its 5 s wait).
		/// </summary>
		[Fact]
		public void TracksEndByThemselvesIntoTheNextAtOnce ()
		{
			using (var device = new DeviceSession (email: "ann@example.org", password: "ann-secret")) {
				SetDuration (device, 4, "t1", "t2");
				PlayFromAlbum (device, "Low Light", "Morning");
				WaitForSound (device, 10000);
				var started = DateTime.UtcNow;
				device.WaitFor ("#footer_track_name \"Night Ferry\"", 30);
				WaitForSound (device, SoundSamples (device) + 10000);
				Assert.InRange ((DateTime.UtcNow - started).TotalSeconds, 7, 12);
				Assert.DoesNotContain ("Timed out while waiting for audio processing", device.DeviceLog);
				Assert.DoesNotContain ("Bad application process", device.DeviceLog);
			}
		}

		/// <summary>A track ends by itself after a seek too: Morning, made 5 s long, dragged to 0:04.5.</summary>
		[Fact]
		public void ASeekedTrackEndsIntoTheNext ()
		{
			using (var device = new DeviceSession (email: "ann@example.org", password: "ann-secret")) {
				SetDuration (device, 5, "t1");
				PlayFromAlbum (device, "Low Light", "Morning");
				WaitForSound (device, 10000);
				device.Send ("type footer_player_seekbar 90");
				device.WaitFor ("#footer_track_name \"Evening\"", 15);
				WaitForSound (device, SoundSamples (device) + 10000);
			}
		}

		/// <summary>A seek made before the sound starts is kept: Morning, made 5 s long, paused while
		/// its audio comes slowly, dragged to 0:04.5 and played, soon ends into the next.</summary>
		[Fact]
		public void ASeekBeforeTheStartIsKept ()
		{
			using (var device = new DeviceSession (email: "ann@example.org", password: "ann-secret")) {
				SetDuration (device, 5, "t1");
				SubscriptionTests.SetServerData (device, "audioDelay", "5000");
				PlayFromAlbum (device, "Low Light", "Morning");
				device.Send ("tap footer_button_play");
				PlayerSettingsTests.WaitForLog (device, "OnPrepared ignored, since now paused");
				device.Send ("type footer_player_seekbar 90");
				PlayerSettingsTests.WaitForLog (device, "Seeking to position 4500");
				var started = DateTime.UtcNow;
				device.Send ("tap footer_button_play");
				device.WaitFor ("#footer_track_name \"Evening\"", 15);
				Assert.InRange ((DateTime.UtcNow - started).TotalSeconds, 0, 3);
			}
		}

		[Fact]
		public void DraggingTheSeekBarSeeksInThePlayer ()
		{
			using (var device = new DeviceSession (email: "ann@example.org", password: "ann-secret")) {
				device.WaitFor ("Low Light", 60);
				device.Send ("tap Low Light");
				device.WaitFor ("\"Morning\"");
				device.Send ("tap play_button");
				WaitForSound (device, 10000);
				// One hundredth of the track's 3:21.
				device.Send ("type footer_player_seekbar 1");
				var until = DateTime.UtcNow.AddSeconds (30);
				while (!device.DeviceLog.Contains ("[:remote] I/SELBEVIO: [AndroidPlayerBackend.BG] MainThread: Seeking to position 2010")) {
					Assert.True (DateTime.UtcNow < until, "the player did not seek");
					Thread.Sleep (200);
				}
				WaitForSound (device, SoundSamples (device) + 10000);
			}
		}
	}
}
