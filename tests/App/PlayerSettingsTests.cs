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

		static void WaitForLog (DeviceSession device, string line)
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
