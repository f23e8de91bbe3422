using System;
using System.Threading;

using Xunit;

namespace Selbevio.Tests
{
	/// <summary>
	/// Ann's favourites: the drawer's Favorites screen by type, one artist's favourite songs,
	/// removing a favourite from its context menu, and playing an album's favourite songs. Each
	/// test has its own device, as removing and playing change what the others would see.
	/// </summary>
	public class FavoritesTests
	{
		static DeviceSession SignIn ()
		{
			var device = new DeviceSession (email: "ann@example.org", password: "ann-secret");
			device.WaitFor ("activity GeneralFragmentActivity", 90);
			return device;
		}

		// The sliding menu stays open over the action bar's types until it is closed.
		static void CloseDrawer (DeviceSession device)
		{
			if (device.Screen ().Contains ("\ndrawer\n"))
				device.Send ("back");
		}

		static void OpenFavorites (DeviceSession device)
		{
			device.Send ("wait 1");
			device.Send ("drawer");
			device.Send ("tap Favorites");
			device.WaitFor ("\"Overview\"");
			device.WaitFor ("\"Ferry Song\"");
			CloseDrawer (device);
		}

		/// <summary>Each type shows its favourites; an artist under Albums &amp; Songs opens its
		/// favourite songs only.</summary>
		[Fact]
		public void FavoritesByTypeAndOneArtistsFavoriteSongs ()
		{
			using (var device = SignIn ()) {
				OpenFavorites (device);
				device.Send ("tap Playlists");
				device.WaitFor ("\"Carol's Picks\"");
				device.Send ("tap Stations");
				device.WaitFor ("\"The Quiet Hours Radio\"");
				device.Send ("tap Albums & Songs");
				device.WaitFor ("\"Northern Static\"");
				device.Send ("tap Northern Static");
				device.WaitFor ("ActionBar \"Northern Static\"");
				device.WaitFor ("\"Ferry Song\"");
				Assert.DoesNotContain ("\"Broken Keys\"", device.Screen ());
			}
		}

		/// <summary>A favourite's context menu offers only its removal; removed, it leaves the
		/// screen and the server's favourites.</summary>
		[Fact]
		public void RemoveFromContextMenu ()
		{
			using (var device = SignIn ()) {
				OpenFavorites (device);
				device.Send ("tap Stations");
				device.WaitFor ("\"The Quiet Hours Radio\"");
				device.Send ("long-tap The Quiet Hours Radio");
				Assert.DoesNotContain ("Add to Favorites", device.Send ("menu"));
				device.Send ("menu Remove from Favorites");
				for (var until = DateTime.UtcNow.AddSeconds (30); device.Screen ().Contains ("\"The Quiet Hours Radio\""); Thread.Sleep (200))
					Assert.True (DateTime.UtcNow < until, "The removed station stays on the favourites screen");
				Assert.Contains ("removeFromFavorites -> 200", device.ServerLog);
			}
		}

		/// <summary>A song's context menu adds it to the favourites, which then list it.</summary>
		[Fact]
		public void AddFromContextMenu ()
		{
			using (var device = SignIn ()) {
				device.Send ("wait 1");
				device.Send ("drawer");
				device.Send ("tap Playlists");
				device.WaitFor ("\"Ann's Quiet Mix\"");
				CloseDrawer (device);
				device.Send ("tap Ann's Quiet Mix");
				device.WaitFor ("\"2. Morning\"");
				device.Send ("long-tap 2. Morning");
				device.Send ("menu Add to Favorites");
				for (var until = DateTime.UtcNow.AddSeconds (30); !device.ServerLog.Contains ("addToFavorites -> 200"); Thread.Sleep (200))
					Assert.True (DateTime.UtcNow < until, "addToFavorites was not sent");
				OpenFavorites (device);
				device.WaitFor ("\"Morning\"");
			}
		}

		/// <summary>Play favorite songs is offered for an album with favourite songs, not for one
		/// without, and plays those songs only (the queue under the player).</summary>
		[Fact]
		public void PlayFavoriteSongsOfAnAlbum ()
		{
			using (var device = SignIn ()) {
				device.Send ("wait 1");
				device.Send ("drawer");
				device.Send ("tap Trending");
				device.WaitFor ("\"People you follow\"");
				CloseDrawer (device);
				device.WaitFor ("\"Static Bloom\"");
				device.Send ("long-tap Vale Songs");
				Assert.DoesNotContain ("Play favorite songs", device.Send ("menu"));
				device.Send ("back");
				device.Send ("long-tap Static Bloom");
				device.Send ("menu Play favorite songs");
				device.WaitFor ("#footer_track_name \"Ferry Song\"");
				device.WaitFor ("#list_item_primary_textview \"Ferry Song\"");
				Assert.DoesNotContain ("\"Broken Keys\"", device.Screen ());
			}
		}
	}
}
