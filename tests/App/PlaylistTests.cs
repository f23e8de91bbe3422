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
		static DeviceSession OpenPlaylists (DeviceSession device = null)
		{
			device = device ?? new DeviceSession (email: "ann@example.org", password: "ann-secret");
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

		/// <summary>Edit: a track's handle dropped on its own row changes nothing; dropped on the
		/// next row it swaps the two and saves the order; a track's delete button removes it.</summary>
		[Fact]
		public void ReorderAndRemoveTracks ()
		{
			using (var device = OpenPlaylists ()) {
				device.Send ("tap Ann's Quiet Mix");
				device.WaitFor ("\"2. Morning\"");
				device.Send ("menu Edit");
				device.WaitFor ("#track_reorder");
				device.Send ("drag track_reorder \"1. Evening\"");
				device.Send ("wait 1");
				Assert.DoesNotContain ("setPlaylistOrder", device.ServerLog);
				device.Send ("drag track_reorder \"2. Morning\"");
				device.WaitFor ("\"2. Evening\"");
				WaitForServer (device, "setPlaylistOrder -> 200");

				device.Send ("tap delete_button");
				WaitForServer (device, "removeFromPlaylist -> 200");
				device.WaitFor ("\"1. Evening\"");
				Assert.DoesNotContain ("Morning", device.Screen ());
			}
		}

		/// <summary>A song added to a playlist that holds it already brings the duplicate
		/// prompt; Cancel adds nothing, Add adds it again.</summary>
		[Fact]
		public void AddingASongTwicePrompts ()
		{
			using (var device = OpenPlaylists ()) {
				device.Send ("tap Ann's Quiet Mix");
				foreach (var answer in new [] { "Cancel", "Add" }) {
					device.WaitFor ("\"1. Evening\"");
					device.Send ("long-tap 1. Evening");
					device.Send ("menu Add to playlist");
					device.WaitFor ("\"New Playlist...\"");
					device.Send ("tap Ann's Quiet Mix");
					device.WaitFor ("The song you are adding is already in this playlist.");
					device.Send ("tap " + answer);
				}
				// Cancel sent nothing: the one add is Add's.
				WaitForServer (device, "addToPlaylist -> 200");
				device.WaitFor ("\"3. Evening\"");
				Assert.Single (System.Text.RegularExpressions.Regex.Matches (device.ServerLog, "addToPlaylist ->"));
			}
		}

		/// <summary>Edit, then its search: a query that finds nothing shows a No Results row that
		/// takes no tap; a song's suggestion is added to the playlist as its last row.</summary>
		[Fact]
		public void SearchToAddWhileEditing ()
		{
			using (var device = OpenPlaylists ()) {
				device.Send ("tap Ann's Quiet Mix");
				device.WaitFor ("\"2. Morning\"");
				device.Send ("menu Edit");
				device.WaitFor ("#track_reorder");
				device.Send ("type search_src_text zzz");
				device.WaitFor ("\"No Results\"");
				Assert.StartsWith ("error: ", device.Send ("tap No Results", allowError: true));
				device.Send ("type search_src_text tide");
				device.WaitFor ("\"Low Tide\"");
				device.Send ("tap Low Tide");
				WaitForServer (device, "addToPlaylist -> 200");
				device.WaitFor ("\"3. Low Tide\"");
			}
		}

		/// <summary>A playlist ann collaborates on can be edited; one she only follows can't.</summary>
		[Fact]
		public void CollaboratorsEditOthersPlaylists ()
		{
			using (var device = OpenPlaylists ()) {
				device.Send ("tap Favorites");
				device.Send ("tap Carol's Picks");
				device.WaitFor ("\"3. Night Ferry\"");
				Assert.DoesNotContain ("Edit", device.Send ("menu", allowError: true));
				device.Send ("back");
				device.Send ("tap Collaborations");
				device.Send ("tap Road Static");
				device.WaitFor ("\"3. Harbour Lights\"");
				device.Send ("menu Edit");
				device.Send ("tap delete_button");
				WaitForServer (device, "removeFromPlaylist -> 200");
			}
		}

		/// <summary>Delete playlist asks first: Cancel keeps it, Delete removes it.</summary>
		[Fact]
		public void DeleteAPlaylist ()
		{
			using (var device = OpenPlaylists ()) {
				// The list drops a deleted playlist when the server says so over pub/sub.
				WaitForServer (device, "subscribe /user/s1/playlists");
				device.Send ("long-tap Drafts");
				device.Send ("menu Delete playlist");
				device.Send ("tap Cancel");
				device.Send ("long-tap Drafts");
				device.Send ("menu Delete playlist");
				device.Send ("tap Delete");
				WaitForServer (device, "deletePlaylist -> 200");
				for (var until = DateTime.UtcNow.AddSeconds (30); device.Screen ().Contains ("\"Drafts\""); Thread.Sleep (200))
					Assert.True (DateTime.UtcNow < until, "Drafts still shown");
				Assert.Contains ("\"Ann's Quiet Mix\"", device.Screen ());
			}
		}

		/// <summary>A playlist made elsewhere (here, through the server's API as ann) as the app
		/// starts, once it has fetched ann's playlists, changes live on its page; one made or
		/// deleted later comes and goes on the shown list over pub/sub; a create without a name
		/// makes nothing.</summary>
		[Fact]
		public void PlaylistsChangedElsewhereUpdateLive ()
		{
			using (var device = new DeviceSession (email: "ann@example.org", password: "ann-secret"))
			using (var http = new System.Net.Http.HttpClient ()) {
				var address = "http://" + device.ServerAddress;
				// The playlists fetched at sign-in and again as the account reloads.
				SubscriptionTests.WaitForServer (device, "getPlaylists -> 200", 2);
				var token = System.Text.Json.Nodes.JsonNode.Parse (Post (http, address + "/oauth2/token", null, "grant_type", "password", "username", "ann@example.org", "password", "ann-secret")) ["access_token"].ToString ();
				var early = System.Text.Json.Nodes.JsonNode.Parse (Post (http, address + "/api/1/createPlaylist", token, "name", "Early Set", "tracks", "t1")) ["result"] ["key"].ToString ();
				OpenPlaylists (device);
				device.Send ("tap Early Set");
				device.WaitFor ("\"1. Morning\"");
				Post (http, address + "/api/1/addToPlaylist", token, "playlist", early, "tracks", "t2");
				device.WaitFor ("\"2. Evening\"");
				device.Send ("back");

				WaitForServer (device, "subscribe /user/s1/playlists");
				Assert.Contains ("\"status\":\"error\"", Post (http, address + "/api/1/createPlaylist", token));
				var created = Post (http, address + "/api/1/createPlaylist", token, "name", "From the Web");
				device.WaitFor ("\"From the Web\"");
				var key = System.Text.Json.Nodes.JsonNode.Parse (created) ["result"] ["key"].ToString ();
				Post (http, address + "/api/1/deletePlaylist", token, "playlist", key);
				for (var until = DateTime.UtcNow.AddSeconds (30); device.Screen ().Contains ("\"From the Web\""); Thread.Sleep (200))
					Assert.True (DateTime.UtcNow < until, "From the Web still shown");
			}
		}

		internal static string Post (System.Net.Http.HttpClient http, string url, string token, params string [] fields)
		{
			var form = new System.Collections.Generic.Dictionary<string, string> ();
			for (int i = 0; i < fields.Length; i += 2)
				form [fields [i]] = fields [i + 1];
			var request = new System.Net.Http.HttpRequestMessage (System.Net.Http.HttpMethod.Post, url) { Content = new System.Net.Http.FormUrlEncodedContent (form) };
			if (token != null)
				request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue ("Bearer", token);
			return http.SendAsync (request).Result.Content.ReadAsStringAsync ().Result;
		}

		/// <summary>Edit, then the artwork: backing out of the gallery changes nothing, a picture
		/// over 5 MB is refused, a small one is uploaded as the playlist's artwork.</summary>
		[Fact]
		public void ArtworkUpload ()
		{
			using (var device = OpenPlaylists ()) {
				var big = System.IO.Path.Combine (device.DataFolder, "big.png");
				var small = System.IO.Path.Combine (device.DataFolder, "small.png");
				System.IO.File.WriteAllBytes (big, new byte [6 * 1024 * 1024]);
				System.IO.File.WriteAllBytes (small, new byte [2048]);
				device.Send ("tap Ann's Quiet Mix");
				device.WaitFor ("\"2. Morning\"");
				device.Send ("menu Edit");
				device.WaitFor ("#track_reorder");
				device.Send ("tap list_item_image_view");
				Assert.Contains ("opened chooser \"Edit Playlist Artwork\" android.intent.action.GET_CONTENT type=image/*", device.Send ("opened"));
				device.Send ("pick");
				device.Send ("tap list_item_image_view");
				device.Send ("pick " + big);
				for (var until = DateTime.UtcNow.AddSeconds (30); !device.DeviceLog.Contains ("I/Toast: Please select an image smaller than 5 MB"); Thread.Sleep (200))
					Assert.True (DateTime.UtcNow < until, "No refusal:\n" + device.DeviceLog);
				Assert.DoesNotContain ("setPlaylistArtwork", device.ServerLog);

				device.Send ("tap list_item_image_view");
				device.Send ("pick " + small);
				WaitForServer (device, "setPlaylistArtwork -> 200");
				device.Send ("wait 1");
				Assert.Contains ("ActionMode", device.Screen ());
			}
		}
	}
}
