/*
 * Drives a signed-in app session on a device to check the home-screen widget for downloaded
 * playlists. It sets auto-download to Always, starts the download of a favorite playlist, and
 * polls the device's data folder until both track files are on disk. It then refreshes the widget
 * and checks that it lists the playlist. With the network cut, tapping the playlist on the widget
 * must stream from local storage, which the device log shows, and the shuffle button must switch
 * the playback mode. WaitForLog is the log poll that both of these checks share.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;

using Xunit;

namespace Selbevio.Tests
{
	/// <summary>
	/// The synced-playlists widget on the home screen lists a downloaded playlist once refreshed, and
	/// plays or shuffles it with the network cut.
	/// </summary>
	public class SyncedPlaylistsWidgetTests
	{
		[Fact]
		public void WidgetPlaysAndShufflesADownloadedPlaylistOffline ()
		{
			using (var device = new DeviceSession (email: "ann@example.org", password: "ann-secret")) {
				device.WaitFor ("activity GeneralFragmentActivity", 90);
				device.Send ("drawer");
				device.Send ("tap Settings");
				device.WaitFor ("#auto_sync_status");
				device.Send ("tap auto_sync_option_container");
				device.Send ("tap Always");
				device.Send ("drawer");
				device.Send ("tap Favorites");
				device.WaitFor ("\"Carol's Picks\"");
				device.Send ("tap Carol's Picks");
				device.WaitFor ("South Coast");
				device.Send ("tap download_button");

				var audio = Path.Combine (device.DataFolder, "media", "Android", "data", "com.selbevio.android.ui", "files", "s1", "audio");
				var tracks = new [] { "v2.t6", "v2.t8" }.Select (name => Path.Combine (audio, name)).ToArray ();
				// Checks the files every half second for up to two minutes. The assert after the
				// loop is what fails when time runs out.
				var until = DateTime.UtcNow.AddSeconds (120);
				while (!tracks.All (File.Exists) && DateTime.UtcNow < until) {
					Thread.Sleep (500);
				}
				Assert.True (tracks.All (File.Exists), "the playlist was not downloaded");

				device.Send ("home");
				device.Send ("tap-widget synced_playlist_refresh");
				Assert.Contains ("#synced_playlist_text \"Carol's Picks\"", device.Send ("home"));

				// With no network, playback can only come from the downloaded files. The log
				// pattern needs a byte count and the track and playlist keys.
				device.Send ("network none");
				device.Send ("tap-widget Carol's Picks");
				WaitForLog (device, "StreamOffline: streaming");
				Assert.Matches ("StreamOffline: streaming [0-9]+ bytes for Stream:t8:p3:", device.DeviceLog);
				device.WaitFor ("#footer_track_name \"South Coast\"");

				device.Send ("tap-widget synced_playlist_shuffle_btn");
				WaitForLog (device, "PlaybackModeChanged: shuffle=True");
			}
		}

		static void WaitForLog (DeviceSession device, string text)
		{
			// Polls the log every 200 ms for up to 30 seconds. The final Contains reports a
			// timeout as a failure that shows the log.
			var until = DateTime.UtcNow.AddSeconds (30);
			while (!device.DeviceLog.Contains (text) && DateTime.UtcNow < until) {
				Thread.Sleep (200);
			}
			Assert.Contains (text, device.DeviceLog);
		}
	}
}
