using System;
using System.IO;

using Xunit;

namespace Selbevio.Tests
{
	/// <summary>
	/// The sync manager (the downloads' Check Progress) with ann's synced album waiting: its queue,
	/// pause and resume, and why the sync is held back, as the device moves between Wi-Fi and
	/// cellular and the auto-sync setting changes.
	/// </summary>
	public class SyncManagerTests
	{
		static void OpenSyncManager (DeviceSession device)
		{
			device.Send ("drawer");
			device.Send ("tap Downloads");
			device.WaitFor ("\"Albums & Songs\"");
			device.Send ("tap Albums & Songs");
			device.WaitFor ("\"Check Progress\"");
			device.Send ("tap Check Progress");
			device.WaitFor ("#sync_button");
		}

		static void SetAutoSync (DeviceSession device, string option)
		{
			device.Send ("drawer");
			device.Send ("tap Settings");
			device.WaitFor ("#auto_sync_status");
			device.Send ("tap auto_sync_option_container");
			device.Send ("menu " + option);
		}

		[Fact]
		public void SyncManagerPausesResumesAndTellsWhySyncIsHeldBack ()
		{
			using (var device = new DeviceSession (email: "ann@example.org", password: "ann-secret")) {
				device.WaitFor ("activity GeneralFragmentActivity", 90);
				device.Send ("network cellular");
				// Each track's download takes seconds, so the sync can be caught while it runs.
				SubscriptionTests.SetServerData (device, "audioDelay", "3000");
				OpenSyncManager (device);

				// Wi-Fi only, on cellular: nothing starts, and Begin says why.
				device.WaitFor ("#sync_button \"Begin downloads\"");
				device.Send ("tap sync_button");
				device.WaitFor ("\"Downloading is currently only enabled for Wi-Fi connections.\"");
				device.Send ("tap OK");

				// On Wi-Fi the album's tracks are queued and downloading; pause and resume.
				device.Send ("network wifi");
				device.WaitFor ("#header_primary \"Downloading 3 songs\"");
				Assert.Contains ("#list_item_primary_textview \"Low Light\"", device.Screen ());
				device.Send ("tap Pause downloads");
				device.WaitFor ("#header_primary \"Downloading 3 songs (Paused)\"");
				device.Send ("tap Resume downloads");
				device.WaitFor ("#sync_button \"Pause downloads\"");

				// Back on cellular the sync waits for Wi-Fi; with downloads set to Never, it is disabled.
				device.Send ("network cellular");
				device.WaitFor ("#header_secondary \"Wi-Fi Connection Needed\"");
				SetAutoSync (device, "Never");
				OpenSyncManager (device);
				device.WaitFor ("#header_secondary \"Auto Downloading Disabled\"");
				device.Send ("tap sync_button");
				device.WaitFor ("\"Downloading is currently disabled.\"");
				device.Send ("tap OK");

				// Allowed always, the rest of the album arrives.
				SubscriptionTests.SetServerData (device, "audioDelay", "0");
				SetAutoSync (device, "Always");
				OpenSyncManager (device);
				device.WaitFor ("#header_primary \"Download complete\"", 60);
				var audio = Path.Combine (device.DataFolder, "media", "Android", "data", "com.selbevio.android.ui", "files", "s1", "audio");
				Assert.All (new [] { "v2.t1", "v2.t2", "v2.t3" }, name => Assert.True (File.Exists (Path.Combine (audio, name)), name));
			}
		}
	}
}
