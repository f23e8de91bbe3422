using Xunit;

namespace Selbevio.Tests
{
	/// <summary>
	/// What the album screen's download button does for the accounts that may not download as
	/// an Unlimited one does.
	/// </summary>
	public class DownloadRulesTests
	{
		static DeviceSession OnAlbumScreen (string email, string password)
		{
			var device = new DeviceSession (email: email, password: password);
			device.WaitFor ("activity GeneralFragmentActivity", 60);
			device.WaitFor ("\"Low Light\"");
			device.Send ("tap Low Light");
			device.WaitFor ("\"Night Ferry\"");
			return device;
		}

		/// <summary>
		/// A Plus subscriber's downloads screen is the Select downloads list: her downloaded songs
		/// numbered, then empty places up to her 25. Past the day's limit (her first day's, here
		/// set to 2) a download is refused with the daily limit's notice.
		/// </summary>
		[Fact]
		public void PlusSubscriberHasSelectDownloadsAndADailyLimit ()
		{
			using (var device = OnAlbumScreen ("carol@example.org", "carol-secret")) {
				var settings = System.Text.Json.Nodes.JsonNode.Parse (SubscriptionTests.ClientDefaultSettings (true));
				settings ["dailyDownloadLimits"] ["Plus"] ["firstDay"] = 2;
				SubscriptionTests.SetServerData (device, "clientDefaultSettings", settings.ToJsonString ());
				device.Send ("tap download_button");
				device.WaitFor ("\"This song can't be downloaded\"");
				Assert.Contains ("You've reached your 25 song download limit for the day.", device.Screen ());
				device.Send ("tap OK");

				device.Send ("drawer");
				device.Send ("tap Downloads");
				device.WaitFor ("\"1. Letter (Demo)\"");
				var screen = device.Screen ();
				Assert.Contains ("#list_item_primary_textview \"2. South Coast\"", screen);
				Assert.Contains ("#list_item_placeholder_text \"25\"", screen);
				Assert.DoesNotContain ("Night Ferry", screen);
			}
		}

		/// <summary>
		/// A Plus subscriber may download only promoted playlists: her own new playlist is refused,
		/// with nothing added to her downloads.
		/// </summary>
		[Fact]
		public void PlusSubscriberCannotDownloadAPlaylistThatIsNotPromoted ()
		{
			using (var device = OnAlbumScreen ("carol@example.org", "carol-secret")) {
				device.Send ("long-tap Night Ferry");
				device.Send ("menu Add to playlist");
				device.WaitFor ("\"New Playlist...\"");
				device.Send ("tap New Playlist...");
				device.WaitFor ("\"New Playlist\"");
				device.Send ("type Title Night Drive");
				device.Send ("tap OK");
				device.Send ("drawer");
				device.Send ("tap Playlists");
				device.WaitFor ("\"Night Drive\"");
				device.Send ("tap Night Drive");
				device.WaitFor ("\"1. Night Ferry\"");
				device.Send ("tap download_button");
				device.WaitFor ("\"Only promoted playlists can be downloaded.\"");
				Assert.DoesNotContain ("addToLimitedDownloads", device.ServerLog);
			}
		}

		/// <summary>A free listener is offered an upgrade; nothing is added to any download set.</summary>
		[Fact]
		public void FreeListenerGetsTheUpsell ()
		{
			using (var device = OnAlbumScreen ("bob@example.org", "bob-secret")) {
				device.Send ("tap download_button");
				device.WaitFor ("\"Upgrade to download music.\"");
				Assert.DoesNotContain ("addToSynced", device.ServerLog);
				Assert.DoesNotContain ("addToLimitedDownloads", device.ServerLog);
			}
		}

		/// <summary>
		/// A Plus subscriber's download goes to the limited downloads; the auto-sync setting is
		/// told first (Wi-Fi only, and the device is not on Wi-Fi); removing it again is refused
		/// with an upgrade offer.
		/// </summary>
		[Fact]
		public void PlusSubscriberDownloadsToLimitedDownloadsAndCannotRemove ()
		{
			using (var device = OnAlbumScreen ("carol@example.org", "carol-secret")) {
				device.Send ("tap download_button");
				device.WaitFor ("\"This album will be downloaded when you're connected to Wi-Fi, but you can listen to it now.\"");
				Assert.Contains ("addToLimitedDownloads -> 200", device.ServerLog);
				Assert.DoesNotContain ("addToSynced", device.ServerLog);
				device.Send ("tap OK");

				device.Send ("tap download_button");
				device.WaitFor ("\"Downloads cannot be removed. New downloads automatically replace older ones. Upgrade to Selbevio Unlimited for more options.\"");
				Assert.DoesNotContain ("removeFromSynced", device.ServerLog);
				Assert.DoesNotContain ("removeFromLimitedDownloads", device.ServerLog);
			}
		}
	}
}
