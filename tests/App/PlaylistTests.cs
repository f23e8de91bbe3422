using System;
using System.Threading;

using Xunit;

namespace Selbevio.Tests
{
	/// <summary>
	/// Ann's playlists: the list by kind, a new playlist from a song's context menu, and editing a
	/// playlist's title, description and privacy. Each test has its own device, as creating and
	/// editing change what the others would see.
	/// </summary>
	public class PlaylistTests
	{
		static DeviceSession OpenPlaylists ()
		{
			var device = new DeviceSession (email: "ann@example.org", password: "ann-secret");
			device.WaitFor ("activity GeneralFragmentActivity", 90);
			device.Send ("wait 1");
			device.Send ("drawer");
			device.Send ("tap Playlists");
			device.WaitFor ("\"Ann's Quiet Mix\"");
			// The sliding menu stays open over the action bar's kinds until it is closed.
			if (device.Screen ().Contains ("\ndrawer\n"))
				device.Send ("back");
			return device;
		}

		static void WaitForServer (DeviceSession device, string text)
		{
			for (var until = DateTime.UtcNow.AddSeconds (30); !device.ServerLog.Contains (text); Thread.Sleep (200))
				Assert.True (DateTime.UtcNow < until, text + " not in the server's log:\n" + device.ServerLog);
		}

		/// <summary>Yours, Collaborations and Favorites each list their playlists.</summary>
		[Fact]
		public void MyPlaylistsByKind ()
		{
			using (var device = OpenPlaylists ()) {
				device.WaitFor ("\"Drafts\"");
				device.Send ("tap Collaborations");
				device.WaitFor ("\"Road Static\"");
				device.Send ("tap Favorites");
				device.WaitFor ("\"Carol's Picks\"");
			}
		}

		/// <summary>A song's "Add to playlist" offers a new playlist; an empty title opens the
		/// prompt again, a title creates the playlist with the song.</summary>
		[Fact]
		public void NewPlaylistFromASongsContextMenu ()
		{
			using (var device = OpenPlaylists ()) {
				device.Send ("tap Ann's Quiet Mix");
				device.WaitFor ("\"2. Morning\"");
				device.Send ("long-tap 2. Morning");
				device.Send ("menu Add to playlist");
				device.WaitFor ("\"New Playlist...\"");
				device.Send ("tap New Playlist...");
				device.WaitFor ("\"New Playlist\"");
				device.Send ("tap OK");
				device.WaitFor ("hint=\"Title\"");
				Assert.DoesNotContain ("createPlaylist", device.ServerLog);
				device.Send ("type Title Night Drive");
				device.Send ("tap OK");
				WaitForServer (device, "createPlaylist -> 200");

				device.Send ("drawer");
				device.Send ("tap Playlists");
				device.WaitFor ("\"Night Drive\"");
			}
		}

		/// <summary>Edit, then the header: an empty title opens the prompt again with the old
		/// values; a new title and description are shown and saved; Privacy publishes the hidden
		/// Drafts.</summary>
		[Fact]
		public void RenameDescribeAndPublish ()
		{
			using (var device = OpenPlaylists ()) {
				device.Send ("tap Drafts");
				device.WaitFor ("ActionBar \"Drafts\"");
				device.Send ("menu Edit");
				device.WaitFor ("\"Hidden Playlist\"");
				device.Send ("tap list_item");
				device.WaitFor ("\"Edit Title & Description\"");
				device.Send ("type title \"\"");
				device.Send ("tap OK");
				device.WaitFor ("#title \"Drafts\"");
				Assert.DoesNotContain ("setPlaylistFields", device.ServerLog);
				device.Send ("type title Night Drive");
				device.Send ("type description Windows down.");
				device.Send ("tap OK");
				device.WaitFor ("#list_item_primary_textview \"Night Drive\"");
				device.WaitFor ("\"Windows down.\"");
				WaitForServer (device, "setPlaylistFields -> 200");

				device.Send ("menu Privacy");
				device.WaitFor ("\"Public Playlist\"");
				WaitForServer (device, "setPlaylistPublished -> 200");
			}
		}
	}
}
