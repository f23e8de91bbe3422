using System;

using Xunit;

namespace Selbevio.Tests
{
	/// <summary>
	/// Source pages reached from the home feed: the album, its label, playlists and listeners, the
	/// artist and the links of its bio.
	/// </summary>
	public class SourcePagesTests : IClassFixture<AnnsDevice>
	{
		readonly AnnsDevice app;
		readonly DeviceSession device;

		public SourcePagesTests (AnnsDevice app)
		{
			this.app = app;
			device = app.Device;
		}

		[Fact]
		public void AlbumPageLeadsToItsLabelPlaylistsAndListeners ()
		{
			app.OpenAlbum ();
			var album = device.Screen ();
			Assert.Contains ("\"Released March 1, 2014 on Lowlight Records\"", album);
			Assert.Contains ("#plays_number \"4,200\"", album);
			Assert.Contains ("#playlists_number \"2\"", album);

			device.Send ("tap label_container");
			device.WaitFor ("ActionBar \"Lowlight Records\"");
			device.WaitFor ("Top Albums");
			Assert.Contains ("\"Vale Songs\"", device.Screen ());
			device.Send ("back");
			device.WaitFor ("#playlists_number");

			device.Send ("tap playlists_container");
			device.WaitFor ("Carol's Picks");
			Assert.Contains ("Ann's Quiet Mix", device.Screen ());
			device.Send ("back");
			device.WaitFor ("#plays_number");

			device.Send ("tap plays_container");
			device.WaitFor ("ActionBar \"Listeners\"");
			Assert.Contains ("\"Bob Ray\"", device.WaitFor ("Bob Ray"));
		}

		/// <summary>Greyed out on its album; a tap on it on its artist's page tells it can't stream.</summary>
		[Fact]
		public void ATrackThatCantStreamIsGreyedOutAndUnavailable ()
		{
			app.OpenAlbum ("Vale Songs", "Letter (Demo)");
			var album = device.Screen ();
			Assert.Contains ("#list_item_primary_textview \"Letter (Demo)\" disabled", album);
			Assert.Contains ("#list_item_primary_textview \"South Coast\"\n", album);
			device.Send ("tap More by Mira Vale");
			device.WaitFor ("\"TOP SONGS\"");
			device.Send ("tap Letter (Demo)");
			device.WaitFor ("toast \"Unavailable for streaming\"");
		}

		[Fact]
		public void ALiveEventsPurchaseLinkOpensInTheWebView ()
		{
			app.OpenAlbum ();
			device.Send ("tap More by The Quiet Hours");
			device.WaitFor ("TOUR DATES");
			device.Send ("tap Harbour Hall, Lisbon");
			Assert.Contains ("/tickets/le1", device.WaitFor ("/tickets/le1"));
			Assert.Contains ("\"The Quiet Hours: Harbour Lights tour\"", device.Screen ());
			// The page loads in place of its spinner.
			Assert.Contains ("Harbour Hall, Lisbon Sunday 14 March 2027, 20:00\"", device.WaitFor ("#web_view url="));
			device.Send ("back");
		}

		/// <summary>The album's context menu offers shuffle; its artist's page shows the artist's
		/// radio, top songs and tour dates, and the bio, whose link opens another artist.</summary>
		[Fact]
		public void ArtistPageShowsTopSongsAndItsBioLinksToAnotherArtist ()
		{
			app.OpenAlbum ();
			device.Send ("tap more_button");
			Assert.Contains ("Item \"Shuffle\"", device.Send ("menu"));
			device.Send ("back");
			device.Send ("tap More by The Quiet Hours");
			device.WaitFor ("TOP SONGS");
			var artist = device.Screen ();
			Assert.Contains ("#action_text \"Start Artist Station\"", artist);
			Assert.Contains ("\"Harbour Hall, Lisbon\"", artist);

			device.Send ("tap Artist Bio");
			Assert.Contains ("they toured with Northern Static", device.WaitFor ("#artist_bio"));
			Assert.Contains ("/artist/Northern_Static", device.Send ("tap Northern Static"));
			device.WaitFor ("Ferry Song");
			Assert.Contains ("\"Northern Static\"", device.Screen ());
			Assert.Contains ("getObjectFromUrl", device.DeviceLog);
		}

		/// <summary>A station's page shows its presets and sections; its favourite button adds it and takes it off again.</summary>
		[Fact]
		public void StationPageFavouritesTheStationAndTakesItOff ()
		{
			device.Send ("wait 1");
			StationTests.OpenStation (device, "Ambient Radio");
			device.WaitFor ("RELATED STATIONS");
			var station = device.Screen ();
			Assert.Contains ("ActionBar \"Ambient Radio\" \"Station\"", station);
			Assert.Contains ("#preset_max \"Discovery\"", station);
			device.Send ("tap favorite_button");
			WaitForServer ("addToFavorites -> 200");
			device.Send ("tap favorite_button");
			WaitForServer ("removeFromFavorites -> 200");
		}

		/// <summary>A listener's station says what it is and leads to its owner; its other rows lead nowhere.</summary>
		[Fact]
		public void AUsersStationShowsItsDescriptionAndLeadsToItsOwner ()
		{
			app.OpenAlbum ();
			device.Send ("tap plays_container");
			device.WaitFor ("Bob Ray");
			device.Send ("tap Bob Ray");
			device.WaitFor ("user_header_station_text");
			device.Send ("tap user_header_station_text");
			device.WaitFor ("RELATED STATIONS");
			var station = device.Screen ();
			Assert.Contains ("ActionBar \"Bob's Radio\" \"Station by Bob Ray\"", station);
			Assert.Contains ("\"Bob's favourites, and songs like them.\"", station);

			device.Send ("tap TUNE STATION");
			device.Send ("wait 1");
			Assert.Contains ("ActionBar \"Bob's Radio\"", device.Screen ());
			device.Send ("tap View Profile Bob Ray");
			device.WaitFor ("#user_header_station_text \"Bob's Radio\"");
		}

		void WaitForServer (string text)
		{
			var until = DateTime.UtcNow.AddSeconds (30);
			while (!device.ServerLog.Contains (text)) {
				Assert.True (DateTime.UtcNow < until, "\"" + text + "\" not in the server's log:\n" + device.ServerLog);
				System.Threading.Thread.Sleep (100);
			}
		}
	}
}
