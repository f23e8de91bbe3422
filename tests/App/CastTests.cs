using System;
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
		/// Picking the cast device from the player's cast button makes its receiver the master
		/// player: the player shows the cast state, its commands and the volume keys reach the
		/// receiver, and stopping the cast brings playback back to the phone.
		/// </summary>
		[Fact]
		public void PickedCastDeviceBecomesTheMasterUntilCastingStops ()
		{
			using (var device = new DeviceSession (email: "ann@example.org", password: "ann-secret")) {
				device.WaitFor ("activity GeneralFragmentActivity");
				device.Send ("tap player_chromecast_button");
				device.Send ("tap Living Room TV");
				device.WaitFor ("Casting to Living Room TV");
				Assert.Contains ("Living Room TV: SELBEVIO, master, volume 0.50", device.Send ("cast"));

				device.Send ("key volume-up");
				device.Send ("tap player_button_play");
				Assert.Contains ("volume 0.55, last command {\"type\":\"togglePause\"}", device.Send ("cast"));

				device.Send ("tap player_chromecast_button");
				device.Send ("tap Stop casting");
				Assert.Equal ("Living Room TV: idle\n", device.Send ("cast"));
				for (var until = DateTime.UtcNow.AddSeconds (30); !device.DeviceLog.Contains ("from Remote to Local"); Thread.Sleep (100))
					Assert.True (DateTime.UtcNow < until, "Playback did not come back to the phone:\n" + device.DeviceLog);
			}
		}
	}
}
