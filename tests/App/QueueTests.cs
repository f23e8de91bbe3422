using System;

using Xunit;

namespace Selbevio.Tests
{
	/// <summary>
	/// Ann's playlists played from their page, and the player's queue (the now-playing list under
	/// the player) with its repeat control. Each test starts its own playlist.
	/// </summary>
	public class QueueTests : IClassFixture<AnnsDevice>
	{
		readonly DeviceSession device;

		public QueueTests (AnnsDevice fixture)
		{
			device = fixture.Device;
		}

		void PlayPlaylist (string kind, string playlist, string firstTrack)
		{
			device.Send ("wait 1");
			device.Send ("drawer");
			device.Send ("tap Playlists");
			device.WaitFor ("\"Collaborations\"");
			// The sliding menu stays open over the action bar's kinds until it is closed.
			if (device.Screen ().Contains ("\ndrawer\n"))
				device.Send ("back");
			device.Send ("tap " + kind);
			device.WaitFor ("\"" + playlist + "\"");
			device.Send ("tap " + playlist);
			device.WaitFor ("ActionBar \"" + playlist + "\"");
			// Play does nothing until the playlist's tracks have come.
			device.WaitFor ("\"1. " + firstTrack + "\"");
			device.Send ("tap play_button");
			device.WaitFor ("#footer_track_name \"" + firstTrack + "\"");
		}

		[Fact]
		public void PlayingAPlaylistFromItsPagePlaysItsFirstTrack ()
		{
			int before = PlaybackTests.SoundSamples (device);
			PlayPlaylist ("Yours", "Ann's Quiet Mix", "Evening");
			PlaybackTests.WaitForSound (device, before + 10000);
		}

		[Fact]
		public void ATapOnATrackInTheQueuePlaysIt ()
		{
			PlayPlaylist ("Collaborations", "Road Static", "Ferry Song");
			device.WaitFor ("#list_item_primary_textview \"Harbour Lights\"");
			device.Send ("tap Harbour Lights");
			device.WaitFor ("#footer_track_name \"Harbour Lights\"");
		}

		/// <summary>
		/// "Play later" on a playlist queues it under the player, on the account's other device too
		/// after a skip has saved the state again (without the queue, which the server keeps), and
		/// "Don't play later" takes it off.
		/// </summary>
		[Fact]
		public void APlayLaterPlaylistIsQueuedUntilTakenOff ()
		{
			PlayPlaylist ("Yours", "Ann's Quiet Mix", "Evening");
			device.Send ("back");
			int saves = SubscriptionTests.Count (device.ServerLog, "savePlayerState -> 200");
			device.Send ("long-tap Drafts");
			device.Send ("menu Play later");
			SubscriptionTests.WaitForServer (device, "savePlayerState -> 200", saves + 1);
			device.Send ("tap footer_button_next");
			device.WaitFor ("#footer_track_name \"Morning\"");
			SubscriptionTests.WaitForServer (device, "savePlayerState -> 200", saves + 2);
			using (var second = new DeviceSession (email: "ann@example.org", password: "ann-secret", otherServer: device.ServerAddress)) {
				second.WaitFor ("#footer_playing_elsewhere \"Selbevio is playing elsewhere\"", 60);
				second.Send ("scroll autoplay_status");
				second.WaitFor ("#list_item_primary_textview \"Drafts\"");
			}
			device.Send ("drawer");
			device.Send ("tap Settings");
			device.Send ("scroll autoplay_status");
			device.Send ("long-tap Drafts");
			device.Send ("menu Don't play later");
			var until = DateTime.UtcNow.AddSeconds (15);
			while (device.Screen ().Contains ("\"Drafts\"")) {
				Assert.True (DateTime.UtcNow < until, "the queued playlist stayed");
				System.Threading.Thread.Sleep (200);
			}
		}

		/// <summary>Repeat all, from the player screen: next on the last track starts the first
		/// again (without it the playlist ends there).</summary>
		[Fact]
		public void RepeatAllGoesFromTheLastTrackToTheFirst ()
		{
			PlayPlaylist ("Collaborations", "Road Static", "Ferry Song");
			device.WaitFor ("#list_item_primary_textview \"Harbour Lights\"");
			device.Send ("tap Harbour Lights");
			device.WaitFor ("#footer_track_name \"Harbour Lights\"");
			device.Send ("tap player_button_repeat");
			device.Send ("tap footer_button_next");
			device.WaitFor ("#footer_track_name \"Ferry Song\"");
			// All, one, none: the next test starts without repeat.
			device.Send ("tap player_button_repeat");
			device.Send ("tap player_button_repeat");
		}
	}
}
