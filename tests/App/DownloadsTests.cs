using System;
using System.IO;
using System.Linq;
using System.Threading;

using Xunit;

namespace Selbevio.Tests
{
	/// <summary>
	/// One device with ann (Unlimited) signed in, and the server stand-in, for the class's tests.
	/// </summary>
	public sealed class AnnsDevice : IDisposable
	{
		public readonly DeviceSession Device = new DeviceSession (email: "ann@example.org", password: "ann-secret");

		public AnnsDevice ()
		{
			Device.WaitFor ("activity GeneralFragmentActivity", 60);
		}

		/// <summary>The folder of the files the app keeps for ann on the storage the settings chose.</summary>
		public string AudioFolder {
			get { return Path.Combine (Device.DataFolder, "media", "Android", "data", "com.selbevio.android.ui", "files", "s1", "audio"); }
		}

		public void Dispose ()
		{
			Device.Dispose ();
		}
	}

	/// <summary>
	/// Downloads to the phone and the home screen's widgets, as ann uses them.
	/// </summary>
	public class DownloadsTests : IClassFixture<AnnsDevice>
	{
		readonly AnnsDevice fixture;

		public DownloadsTests (AnnsDevice fixture)
		{
			this.fixture = fixture;
		}

		/// <summary>
		/// With downloads allowed on any network, the album screen's download button adds the album
		/// to ann's downloads (addToSynced) and the sync engine stores each of its tracks, fetched
		/// through the encrypted playback info, in the device's data folder.
		/// </summary>
		[Fact]
		public void DownloadedAlbumsTracksAreInTheDataFolder ()
		{
			var device = fixture.Device;
			device.Send ("drawer");
			device.Send ("tap Settings");
			device.WaitFor ("#auto_sync_status");
			device.Send ("tap auto_sync_option_container");
			device.Send ("tap Always");
			device.WaitFor ("\"Wi-Fi and Cellular\"");

			device.Send ("drawer");
			device.Send ("tap Trending");
			device.WaitFor ("\"Harbour Lights\"");
			device.Send ("tap Harbour Lights");
			device.WaitFor ("#download_button");
			device.Send ("tap download_button");

			var tracks = new [] { "v2.t4", "v2.t5" }.Select (name => Path.Combine (fixture.AudioFolder, name)).ToArray ();
			var until = DateTime.UtcNow.AddSeconds (120);
			while (!tracks.All (File.Exists) && DateTime.UtcNow < until) {
				Thread.Sleep (500);
			}
			Assert.True (tracks.All (File.Exists), "not downloaded: " + string.Join (", ", tracks.Where (t => !File.Exists (t))) + "\n" + device.DeviceLog);
			Assert.All (tracks, t => Assert.True (new FileInfo (t).Length > 0));
			Assert.Contains ("addToSynced", device.ServerLog);
			Assert.Contains ("Finished downloading audio for t5 from source a2", device.DeviceLog);
		}

		/// <summary>
		/// The launcher places the three player widgets and the synced-playlists widget; the play
		/// button reaches PlayerService in the player process, and the artwork opens the app.
		/// </summary>
		[Fact]
		public void HomeScreenWidgetsReachThePlayerAndOpenTheApp ()
		{
			var device = fixture.Device;
			var home = device.Send ("home");
			foreach (var widget in new [] { "PlayerWidgetSmall", "PlayerWidgetIntermediate", "PlayerWidgetLarge", "SyncedPlaylistsWidget" }) {
				Assert.Contains (widget, home);
			}
			Assert.Contains ("#widget_playpause", home);
			Assert.Contains ("#synced_playlist_list", home);

			device.Send ("tap-widget widget_playpause");
			var until = DateTime.UtcNow.AddSeconds (30);
			while (!device.DeviceLog.Contains ("startService Intent { act=com.selbevio.android.ui.playerservice.command") && DateTime.UtcNow < until) {
				Thread.Sleep (200);
			}
			Assert.Contains ("startService Intent { act=com.selbevio.android.ui.playerservice.command cmp=com.selbevio.android.ui/Selbevio.Android.Services.PlayerService", device.DeviceLog);

			device.Send ("tap-widget widget_placeholder_overlay");
			device.WaitFor ("activity MainActivity");
		}
	}
}
