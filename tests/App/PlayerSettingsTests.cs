using System;
using System.Threading;
using Xunit;

namespace Selbevio.Tests
{
	/// <summary>
	/// The player's settings as Settings sets them, reaching the player process: the sleep timer and
	/// gapless playback, which a free-radio listener is refused.
	/// </summary>
	public class PlayerSettingsTests
	{
		static DeviceSession OpenSettings (string email, string password)
		{
			var device = new DeviceSession (email: email, password: password);
			device.WaitFor ("\"People you follow\"", 60);
			device.Send ("drawer");
			device.Send ("tap Settings");
			device.WaitFor ("#gapless_switch");
			return device;
		}

		internal static void WaitForLog (DeviceSession device, string line)
		{
			var until = DateTime.UtcNow.AddSeconds (30);
			while (!device.DeviceLog.Contains (line)) {
				Assert.True (DateTime.UtcNow < until, "no \"" + line + "\" in the device's log:\n" + device.DeviceLog);
				Thread.Sleep (100);
			}
		}

		[Fact]
		public void TheSleepTimerAndGaplessPlaybackReachThePlayerProcess ()
		{
			using (var device = OpenSettings ("ann@example.org", "ann-secret")) {
				device.Send ("tap sleep_timer_view");
				device.Send ("tap 15 minutes");
				device.WaitFor ("#sleep_timer_status \"15 Minutes\"");
				WaitForLog (device, "[:remote] I/SELBEVIO: [SleepTimer.BG] MainThread: SleepTimer set to 00:15:00");

				device.Send ("check gapless_switch");
				WaitForLog (device, "Recreating audio players in Gapless playback mode");
				Assert.Contains ("#gapless_switch checked", device.Screen ());
			}
		}

		/// <summary>
		/// On Wi-Fi, the Wi-Fi quality chosen in Settings is the next track's stream quality in the
		/// player process; a bass boost set in Audio Effects is applied there, which Settings then
		/// shows as enabled.
		/// </summary>
		[Fact]
		public void StreamingQualityAndAudioEffectsReachThePlayerProcess ()
		{
			using (var device = new DeviceSession (email: "ann@example.org", password: "ann-secret")) {
				device.Send ("network wifi");
				device.WaitFor ("Low Light", 60);
				device.Send ("tap Low Light");
				device.WaitFor ("\"Morning\"");
				device.Send ("tap play_button");
				device.Send ("drawer");
				device.Send ("tap Settings");
				device.WaitFor ("#gapless_switch");
				device.Send ("tap wifi_quality_container");
				device.Send ("menu 320 kbps");
				device.Send ("tap footer_button_next");
				WaitForLog (device, "[:remote] I/SELBEVIO: [AudioStream.BG]");
				WaitForLog (device, ", Quality=VeryHigh, ");

				Assert.Contains ("#audio_effects_status \"Disabled\"", device.Screen ());
				device.Send ("tap audio_effects");
				device.WaitFor ("#bass_boost_seekbar");
				device.Send ("type bass_boost_seekbar 600");
				device.Send ("wait 1");
				if (device.Screen ().Contains ("\ndrawer\n"))
					device.Send ("back");
				device.Send ("back");
				device.WaitFor ("#audio_effects_status \"Bass Boost Enabled\"");
			}
		}

		[Fact]
		public void GaplessPlaybackIsRefusedToAFreeRadioListener ()
		{
			using (var device = OpenSettings ("bob@example.org", "bob-secret")) {
				device.Send ("check gapless_switch");
				device.WaitFor ("Upgrade to turn on gapless playback.");
				Assert.Contains ("#gapless_switch unchecked", device.Screen ());
				Assert.DoesNotContain ("Gapless playback mode", device.DeviceLog);
			}
		}
	}
}
