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
			Device.WaitFor ("activity GeneralFragmentActivity", 90);
		}

		/// <summary>The folder of the files the app keeps for ann on the storage the settings chose.</summary>
		public string AudioFolder {
			get { return Path.Combine (Device.DataFolder, "media", "Android", "data", "com.selbevio.android.ui", "files", "s1", "audio"); }
		}

		/// <summary>Trending from the drawer, then an album from it (Low Light, by its last track).</summary>
		public void OpenAlbum (string album = "Low Light", string track = "Night Ferry")
		{
			Device.Send ("drawer");
			Device.Send ("tap Trending");
			Device.WaitFor ("\"People you follow\"");
			if (Device.Screen ().Contains ("\ndrawer\n"))
				Device.Send ("back");
			Device.WaitFor (album);
			Device.Send ("tap " + album);
			Device.WaitFor (track);
		}

		public void Dispose ()
		{
			Device.Dispose ();
		}
	}

	/// <summary>
	/// Downloads to the phone, the home screen's widgets, and other apps calling the app, with ann
	/// signed in.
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
			WaitForLog (device, "Finished downloading audio for t5 from source a2");

			// The downloads screen lists the album, and by artist its artist; the sync manager
			// tells the sync is done.
			device.Send ("drawer");
			device.Send ("tap Downloads");
			device.Send ("tap Overview");
			device.WaitFor ("\"Harbour Lights\"");
			device.Send ("tap Albums & Songs");
			device.WaitFor ("#list_item_primary_textview \"The Quiet Hours\"");
			device.Send ("tap Check Progress");
			device.WaitFor ("#header_primary \"Download complete\"");

			// With the network cut, a track of the album plays from the downloads screen, from
			// its file, with no call to the server.
			var calls = device.ServerLog.Length;
			device.Send ("network none");
			try {
				device.Send ("drawer");
				device.Send ("tap Downloads");
				device.WaitFor ("#list_item_primary_textview \"The Quiet Hours\"");
				if (device.Screen ().Contains ("\ndrawer\n"))
					device.Send ("back");
				device.Send ("tap The Quiet Hours");
				device.WaitFor ("\"Harbour Lights\"");
				device.Send ("tap Harbour Lights");
				device.WaitFor ("\"Low Tide\"");
				device.Send ("tap Low Tide");
				WaitForLog (device, "StreamOffline: streaming");
				Assert.Matches ("StreamOffline: streaming [0-9]+ bytes for Stream:t5:", device.DeviceLog);
				device.WaitFor ("#footer_track_name \"Low Tide\"");
				Assert.DoesNotContain ("/api/", device.ServerLog.Substring (calls));
			} finally {
				device.Send ("network wifi");
			}
		}

		/// <summary>
		/// A catalogue track the data lets tether offers Download to mobile, which adds it to ann's
		/// downloads; a track without canTether does not offer it.
		/// </summary>
		[Fact]
		public void CatalogueTrackOffersDownloadToMobileOnlyWhenItCanTether ()
		{
			var device = fixture.Device;
			device.Send ("network wifi");
			fixture.OpenAlbum ("Vale Songs", "Letter (Demo)");
			device.Send ("long-tap Letter (Demo)");
			Assert.DoesNotContain ("Download to mobile", device.Send ("menu"));
			device.Send ("back");
			device.Send ("long-tap South Coast");
			var calls = device.ServerLog.Length;
			device.Send ("menu Download to mobile");
			var until = DateTime.UtcNow.AddSeconds (30);
			while (!device.ServerLog.Substring (calls).Contains ("addToSynced -> 200") && DateTime.UtcNow < until) {
				Thread.Sleep (200);
			}
			Assert.Contains ("addToSynced -> 200", device.ServerLog.Substring (calls));
		}

		/// <summary>
		/// An album of an artist ann has nothing else of, downloaded on Wi-Fi, stays in the
		/// downloads after the sync check that follows its download, and Albums &amp; Songs lists
		/// its artist; choosing Overview again lists the album.
		/// </summary>
		[Fact]
		public void NewlyDownloadedAlbumStaysAfterTheSyncCheckWithItsArtist ()
		{
			var device = fixture.Device;
			device.Send ("network wifi");
			fixture.OpenAlbum ("Static Bloom", "Broken Keys");
			device.Send ("tap download_button");
			WaitForLog (device, "Finished syncing a3", 60);
			var until = DateTime.UtcNow.AddSeconds (60);
			var log = device.DeviceLog;
			while (!log.Substring (log.IndexOf ("Finished syncing a3")).Contains ("Should sync:") && DateTime.UtcNow < until) {
				Thread.Sleep (200);
				log = device.DeviceLog;
			}
			device.Send ("drawer");
			device.Send ("tap Downloads");
			device.WaitFor ("#list_item_primary_textview \"Static Bloom\"");
			device.Send ("tap Albums & Songs");
			device.WaitFor ("#list_item_primary_textview \"Northern Static\"");
			device.Send ("tap Overview");
			device.WaitFor ("#list_item_primary_textview \"Static Bloom\"");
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

		/// <summary>
		/// Settings' reset of all downloads asks first, then empties ann's download set on the
		/// server (resetSetType).
		/// </summary>
		[Fact]
		public void ResetDownloadsAsksThenEmptiesTheDownloads ()
		{
			var device = fixture.Device;
			device.Send ("drawer");
			device.Send ("tap Settings");
			device.WaitFor ("#reset_downloads_container");
			device.Send ("tap reset_downloads_container");
			device.WaitFor ("\"Are you sure you want to reset your downloads?\"");
			Assert.DoesNotContain ("resetSetType", device.ServerLog);
			device.Send ("tap Yes, reset");
			var until = DateTime.UtcNow.AddSeconds (30);
			while (!device.ServerLog.Contains ("resetSetType -> 200") && DateTime.UtcNow < until) {
				Thread.Sleep (200);
			}
			Assert.Contains ("resetSetType -> 200", device.ServerLog);
		}

		internal static void WaitForLog (DeviceSession device, string text, int seconds = 30)
		{
			var until = DateTime.UtcNow.AddSeconds (seconds);
			while (!device.DeviceLog.Contains (text) && DateTime.UtcNow < until) {
				Thread.Sleep (200);
			}
			Assert.Contains (text, device.DeviceLog);
		}

		/// <summary>
		/// The search suggestions provider, queried as the system search does: the server's
		/// suggestions for a signed-in user, nothing for a signed-out one.
		/// </summary>
		[Fact]
		public void SearchProviderSuggestsOnlyWhenSignedIn ()
		{
			var rows = fixture.Device.Send ("query content://com.selbevio.android.ui.SearchSuggestions/search_suggest_query/Harbour");
			Assert.Contains ("suggest_text_1=\"Harbour Lights\" suggest_text_2=\"Album\"", rows);
			Assert.Contains ("suggest_intent_data_id=\"a2\"", rows);

			using (var signed_out = new DeviceSession ()) {
				signed_out.WaitFor ("#signin_button");
				rows = signed_out.Send ("query content://com.selbevio.android.ui.SearchSuggestions/search_suggest_query/Harbour");
				Assert.StartsWith ("columns _id suggest_text_1", rows);
				Assert.DoesNotContain ("row ", rows);
			}
		}

		/// <summary>
		/// A partner app binds the exported master service and asks who is signed in; the app
		/// told other apps of the sign-in by its UserSignedIn broadcast.
		/// </summary>
		[Fact]
		public void PartnerAppGetsTheSignedInUser ()
		{
			var device = fixture.Device;
			Assert.Equal ("\"ann\"\n", device.Send ("bind com.selbevio.android.api.services.ISelbevioService GetUsername"));
			int.Parse (device.Send ("bind com.selbevio.android.api.services.ISelbevioService GetUserSubscriptionType").Trim ());
			Assert.Contains ("Broadcast Intent { act=com.selbevio.android.intent.broadcast.UserSignedIn }", device.DeviceLog);
		}

		/// <summary>
		/// Another app asks ann to authorize it: the screen names the app (applicationMetadata);
		/// Allow returns the app's OAuth 1.0a token and secret, Deny returns nothing.
		/// </summary>
		[Fact]
		public void ThirdPartyAppIsAuthorizedOnlyOnAllow ()
		{
			var device = fixture.Device;
			const string authorize = "am start -a com.selbevio.android.ui.AUTHORIZE_THIRD_PARTY_APP -e extra.appkey party-mix-key -e extra.appsecret party-mix-secret";
			device.Send (authorize);
			Assert.Contains ("The application \\\"Party Mix\\\" would like to access your Selbevio account.", device.WaitFor ("would like to access your Selbevio account"));
			device.Send ("tap Allow");
			WaitForLog (device, "Result of OAuthAuthorizationActivity to the calling app: 100 extra.appkey=");
			Assert.Matches ("calling app: 100 extra.appkey=[0-9a-f]+ extra.appsecret=[0-9a-f]+", device.DeviceLog);
			Assert.Contains ("s1 granted party-mix-key an access token", device.ServerLog);

			device.Send (authorize);
			device.WaitFor ("would like to access your Selbevio account");
			device.Send ("tap Deny");
			WaitForLog (device, "Result of OAuthAuthorizationActivity to the calling app: 101\n");
		}

		/// <summary>
		/// Artwork by object key, opened as a widget or notification opens it: the images provider of
		/// the app's process and that of the player process.
		/// </summary>
		[Fact]
		public void ImagesProvidersOpenArtworkByKey ()
		{
			var device = fixture.Device;
			foreach (var authority in new [] { "com.selbevio.android.ui.Images", "com.selbevio.android.ui.Images.BG" }) {
				var size = device.Send ("open content://" + authority + "/?key=a1&width=64&height=64");
				Assert.Matches ("^[1-9][0-9]* bytes", size);
			}
			Assert.Contains ("[:remote] I/SELBEVIO: [SelbevioImagesProvider.BG]", device.DeviceLog);
		}

		/// <summary>
		/// The legacy home activity's name still starts the app: it relaunches the launcher.
		/// </summary>
		[Fact]
		public void LegacyHomeActivityRelaunchesTheLauncher ()
		{
			var device = fixture.Device;
			var before = device.DeviceLog.Length;
			device.Send ("am start -n com.selbevio.android.ui/com.selbevio.android.ui.HomeActivity");
			var until = DateTime.UtcNow.AddSeconds (30);
			while (!device.DeviceLog.Substring (before).Contains ("OnResume: MainActivity") && DateTime.UtcNow < until) {
				Thread.Sleep (200);
			}
			Assert.Contains ("Old home activity started. Redirecting to new main", device.DeviceLog.Substring (before));
			Assert.Contains ("OnResume: MainActivity", device.DeviceLog.Substring (before));
		}
	}
}
