using Xunit;

namespace Selbevio.Tests
{
	/// <summary>
	/// Browsing with ann signed in: the drawer's screens, search, a source page, settings; each
	/// shows the server stand-in's data.
	/// </summary>
	public class BrowseTests : IClassFixture<AnnsDevice>
	{
		readonly DeviceSession device;

		public BrowseTests (AnnsDevice fixture)
		{
			device = fixture.Device;
		}

		// The menu closes itself a moment after a page opens, so it is opened once that is done.
		void Open (string row)
		{
			device.Send ("wait 1");
			device.Send ("drawer");
			device.Send ("tap " + row);
		}

		/// <summary>
		/// Each screen of the drawer shows the data file's items; a topic opens its stations.
		/// </summary>
		[Fact]
		public void DrawerScreensShowTheServersItems ()
		{
			Open ("Trending");
			device.WaitFor ("\"Vale Songs\"");
			Open ("Recommendations");
			device.WaitFor ("\"Road Static\"");
			Open ("Favorites");
			device.WaitFor ("\"Harbour FM\"");
			Open ("Playlists");
			device.WaitFor ("\"Drafts\"");
			Open ("Find People");
			device.WaitFor ("\"Dave Okoro\"");
			Open ("Stations");
			device.WaitFor ("\"Stations for the end of the day\"");
			device.Send ("tap Stations for the end of the day");
			device.WaitFor ("\"Ambient Radio\"");
		}

		static int Count (string text, string part)
		{
			return text.Split (part).Length - 1;
		}

		/// <summary>
		/// The drawer's search box suggests as one types (nothing for a query under three letters), a suggestion
		/// opens its page, and the keyboard's search key gives the full results.
		/// </summary>
		[Fact]
		public void SearchSuggestsAsYouTypeAndOpensTheSuggestion ()
		{
			device.Send ("drawer");
			int asked = Count (device.ServerLog, "searchSuggestions -> ");
			device.Send ("type search_src_text qu");
			device.Send ("wait 1");
			Assert.Equal (asked, Count (device.ServerLog, "searchSuggestions -> "));
			device.Send ("type search_src_text quiet");
			device.WaitFor ("\"Ann's Quiet Mix\"");
			Assert.Contains ("\"Artist\"", device.Screen ());
			device.Send ("tap The Quiet Hours");
			device.WaitFor ("\"TOP ALBUMS\"");

			device.Send ("wait 1");
			device.Send ("drawer");
			device.Send ("type search_src_text harbour\\n");
			device.WaitFor ("\"Harbour Lights\"");
			Assert.Contains ("searchSuggestions", device.ServerLog);
			Assert.Contains ("/api/1/search search", device.ServerLog);
		}

		/// <summary>
		/// An album opened from a list shows its tracks, its label line and its comment count.
		/// </summary>
		[Fact]
		public void AlbumPageShowsItsTracksAndComments ()
		{
			Open ("Trending");
			device.WaitFor ("\"Low Light\"");
			device.Send ("tap Low Light");
			device.WaitFor ("\"Night Ferry\"");
			var screen = device.Screen ();
			Assert.Contains ("\"Morning\"", screen);
			Assert.Contains ("Lowlight Records", screen);
			Assert.Contains ("\"1 comment\"", screen);
		}

		/// <summary>
		/// A stream quality chosen in Settings is what Settings shows after the app restarts.
		/// </summary>
		[Fact]
		public void SettingsAreReadBackAfterARestart ()
		{
			Open ("Settings");
			device.WaitFor ("#wifi_quality_status");
			device.Send ("tap wifi_quality_container");
			device.Send ("tap 320 kbps");
			device.WaitFor ("#wifi_quality_status \"320 kbps\"");
			device.Restart ();
			device.WaitFor ("\"People you follow\"", 60);
			Open ("Settings");
			device.WaitFor ("#wifi_quality_status \"320 kbps\"");
		}

		/// <summary>The home feed shows the server's cards under their titles, and a card (a
		/// recommendation's artwork too) opens its page.</summary>
		[Fact]
		public void HomeFeedShowsCardsThatOpenTheirPages ()
		{
			int pages = Count (device.ServerLog, "getMusicFeed -> ");
			Open ("Home");
			device.WaitFor ("\"Carol's Picks\"");
			Assert.Contains ("\"The Quiet Hours Radio\"", device.Screen ());
			Assert.Contains ("#header_title \"Stations for you\"", device.Screen ());
			// The first card (getInitialMusicFeed) is what ann played last, by her own station.
			Assert.Contains ("#button_youfm \"Ann FM\"", device.Screen ());
			if (device.Screen ().Contains ("\ndrawer\n"))
				device.Send ("back");
			device.Send ("tap artwork_image");
			device.WaitFor ("\"Mira Vale\"");
			device.WaitFor ("\"Vale Songs\"");
			device.Send ("back");
			device.WaitFor ("\"Carol's Picks\"");
			// Scrolled to its end, the feed asks for the next page and shows no card twice.
			device.Send ("scroll Carol's Picks");
			var until = System.DateTime.UtcNow.AddSeconds (30);
			while (Count (device.ServerLog, "getMusicFeed -> ") < pages + 2) {
				Assert.True (System.DateTime.UtcNow < until, "no next page of the feed:\n" + device.ServerLog);
				System.Threading.Thread.Sleep (100);
			}
			device.Send ("wait 1");
			Assert.Equal (1, Count (device.Screen (), "#header_title \"Carol's Picks\""));
			device.Send ("tap by Carol Diaz");
			device.WaitFor ("ActionBar \"Carol's Picks\" \"by Carol Diaz\"");
			device.WaitFor ("\"2. Ferry Song\"");
		}

		/// <summary>A listener the server asks to pick a first artist (dave) gets the choice on Home; the
		/// picked artist's station starts, the choice is saved and the feed follows.</summary>
		[Fact]
		public void ANewListenerPicksAFirstArtistOnHome ()
		{
			using (var dave = new DeviceSession (email: "dave@example.org", password: "dave-secret")) {
				dave.WaitFor ("activity GeneralFragmentActivity", 90);
				dave.Send ("wait 1");
				dave.Send ("drawer");
				dave.Send ("tap Home");
				dave.WaitFor ("\"Stumped? Pick a popular artist.\"", 30);
				dave.Send ("tap The Quiet Hours Radio");
				dave.WaitFor ("\"Carol's Picks\"", 30);
				Assert.Contains ("savePref -> 200", dave.ServerLog);
				Assert.Contains ("getPlaybackInfo -> 200", dave.ServerLog);
			}
		}

		/// <summary>A listener with no plays and no picked artist (erin) gets the two generic first
		/// cards on Home: the chart's most played songs and the most played artist.</summary>
		[Fact]
		public void ANewListenerGetsTheChartAndAnArtistOnHome ()
		{
			using (var erin = new DeviceSession (email: "erin@example.org", password: "erin-secret")) {
				erin.WaitFor ("\"People you follow\"", 90);
				erin.Send ("wait 1");
				erin.Send ("drawer");
				erin.Send ("tap Home");
				erin.WaitFor ("#header_title \"Top Charts\"");
				var chart = erin.Screen ();
				Assert.InRange (chart.IndexOf ("\"Ferry Song\""), 0, chart.IndexOf ("\"Broken Keys\""));
				erin.WaitFor ("#header_subtitle \"Northern Static\"");
			}
		}

		/// <summary>Offline, search looks in the downloaded library: a query it lacks finds nothing, ann's
		/// downloaded album is found, and the server is not asked.</summary>
		[Fact]
		public void OfflineSearchLooksInTheDownloadedLibrary ()
		{
			device.Send ("network wifi");
			var until = System.DateTime.UtcNow.AddSeconds (60);
			while (!device.DeviceLog.Contains ("Finished syncing a1")) {
				Assert.True (System.DateTime.UtcNow < until, "ann's album was not downloaded");
				System.Threading.Thread.Sleep (200);
			}
			int asked = Count (device.ServerLog, "/api/1/search ");
			device.Send ("network none");
			try {
				device.Send ("wait 1");
				device.Send ("drawer");
				device.Send ("type search_src_text zzz\\n");
				device.WaitFor ("\"Your search had no results.\"");
				device.Send ("wait 1");
				device.Send ("drawer");
				device.Send ("type search_src_text low\\n");
				device.WaitFor ("\"Mar 1, 2014 - 3 songs\"");
				Assert.DoesNotContain ("Lowlight Records", device.Screen ());
				Assert.Equal (asked, Count (device.ServerLog, "/api/1/search "));
			} finally {
				device.Send ("network wifi");
			}
		}

		/// <summary>New releases show the weeks' albums; an earlier week shows only its own.</summary>
		[Fact]
		public void NewReleasesShowEachWeeksAlbums ()
		{
			Open ("New Releases");
			device.WaitFor ("\"Low Light\"");
			device.Send ("tap Two Weeks Ago");
			var until = System.DateTime.UtcNow.AddSeconds (30);
			while (device.Screen ().Contains ("\"Low Light\"")) {
				Assert.True (System.DateTime.UtcNow < until, "the earlier week still shows this week's album");
				System.Threading.Thread.Sleep (200);
			}
			Assert.Contains ("\"Harbour Lights\"", device.Screen ());
		}
	}
}
