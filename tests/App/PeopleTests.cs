using Xunit;

namespace Selbevio.Tests
{
	/// <summary>
	/// People: a listener's profile reached from an album's recent listeners, whom they follow,
	/// unfollowing (asked first) and their activity.
	/// </summary>
	public class PeopleTests : IClassFixture<AnnsDevice>
	{
		readonly AnnsDevice app;
		readonly DeviceSession device;

		public PeopleTests (AnnsDevice app)
		{
			this.app = app;
			device = app.Device;
		}

		/// <summary>
		/// Opens Low Light by its default track, goes through the album's plays container to Bob
		/// Ray, and returns once his profile header shows, so a test may read it at once.
		/// </summary>
		void OpenBob ()
		{
			app.OpenAlbum ();
			device.Send ("tap plays_container");
			device.WaitFor ("Bob Ray");
			device.Send ("tap Bob Ray");
			device.WaitFor ("user_header_follows_text");
		}

		[Fact]
		public void ProfileShowsTheUserAndWhomTheyFollow ()
		{
			OpenBob ();
			var profile = device.Screen ();
			Assert.Contains ("\"Bob follows you\"", profile);
			Assert.Contains ("#user_header_station_text \"Bob's Radio\"", profile);
			Assert.Contains ("#user_header_playlists_text \"1\"", profile);
			Assert.Contains ("#user_header_songs_text \"2\"", profile);

			device.Send ("tap user_header_following_text");
			device.WaitFor ("ActionBar \"Bob Ray Follows\"");
			Assert.Contains ("\"Ann Lee\"", device.WaitFor ("Ann Lee"));
		}

		[Fact]
		public void UnfollowIsAskedFirstAndThenDone ()
		{
			OpenBob ();
			device.Send ("tap user_header_follow_button");
			Assert.Contains ("Are you sure you want to unfollow Bob Ray?", device.Screen ());
			device.Send ("tap Cancel");
			Assert.Contains ("#user_header_follow_button \"Unfollow\"", device.Screen ());

			device.Send ("tap user_header_follow_button");
			device.Send ("tap Unfollow");
			device.WaitFor ("#user_header_follow_button \"Follow\"");
			// After the unfollow Bob's follower count drops to 0.
			Assert.Contains ("#user_header_followers_text \"0\"", device.Screen ());

			// Following Bob again returns him to how the test found him, because the device is
			// shared with the other tests.
			device.Send ("tap user_header_follow_button");
			device.WaitFor ("#user_header_follow_button \"Unfollow\"");
		}

		[Fact]
		public void ActivityShowsTheUsersUpdates ()
		{
			OpenBob ();
			device.Send ("tap Recent Activity");
			device.WaitFor ("ActionBar \"Bob's Recent Activity\"");
			var activity = device.WaitFor ("commented on an album");
			Assert.Contains ("Bob Ray commented on an album.", activity);
			Assert.Contains ("\"Static Bloom\"", device.Screen ());
		}

		[Fact]
		public void FollowersListShowsWhoFollowsTheUser ()
		{
			OpenBob ();
			device.Send ("tap user_header_followers_text");
			device.WaitFor ("ActionBar \"Following Bob Ray\"");
			device.WaitFor ("Ann Lee");
			Assert.Contains ("\"Lisbon\"", device.Screen ());
			Assert.Contains ("userFollowers -> 200", device.ServerLog);
		}

		[Fact]
		public void HeavyRotationShowsTheUsersTopAlbums ()
		{
			OpenBob ();
			device.Send ("tap Top Albums");
			device.WaitFor ("ActionBar \"Bob Ray's Top Albums\"");
			device.WaitFor ("Static Bloom");
			Assert.Contains ("\"Low Light\"", device.Screen ());
			Assert.Contains ("getHeavyRotation -> 200", device.ServerLog);
		}

		/// <summary>
		/// Shows that Top Albums is cached and that the low-memory signal drops the cache: with
		/// fetched at 1, reopening keeps the count at 1, and after low-memory it must reach 2.
		/// </summary>
		[Fact]
		public void LowMemoryDropsTheCachedListsSoTheyAreFetchedAgain ()
		{
			OpenBob ();
			device.Send ("tap Top Albums");
			device.WaitFor ("Static Bloom");
			device.Send ("back");
			// Counted after the first open, so only later fetches change it.
			int fetched = SubscriptionTests.Count (device.ServerLog, "getHeavyRotation -> 200");
			device.Send ("tap Top Albums");
			device.WaitFor ("Static Bloom");
			Assert.Equal (fetched, SubscriptionTests.Count (device.ServerLog, "getHeavyRotation -> 200"));

			device.Send ("back");
			device.Send ("low-memory");
			device.Send ("tap Top Albums");
			device.WaitFor ("Static Bloom");
			Assert.Equal (fetched + 1, SubscriptionTests.Count (device.ServerLog, "getHeavyRotation -> 200"));
		}

		[Fact]
		public void HistoryShowsWhatTheUserPlayed ()
		{
			OpenBob ();
			device.Send ("tap History");
			device.WaitFor ("ActionBar \"Bob Ray's History\"");
			device.WaitFor ("Broken Keys");
			var history = device.Screen ();
			Assert.Contains ("\"Morning\"", history);
			Assert.Contains ("\"Ambient Radio\"", history);
		}

		/// <summary>Once ann connects Twitter (its sign-in page on the server stand-in), Ivy, who is
		/// on Twitter, is suggested first; she is followed from the list.</summary>
		[Fact]
		public void ASuggestedPersonIsFollowedFromFindPeople ()
		{
			device.Send ("wait 1");
			device.Send ("drawer");
			device.Send ("tap Find People");
			device.WaitFor ("\"Ivy Cole\"");
			device.Send ("tap twitter_connect");
			device.WaitFor ("Authorize app to use your account?");
			device.Send ("tap Authorize app");
			// Polls the screen for up to 30 seconds, because the suggestions are reordered only
			// after the Twitter connection returns; the loop ends once Ivy's entry stands above
			// Dave's.
			var until = System.DateTime.UtcNow.AddSeconds (30);
			for (;; System.Threading.Thread.Sleep (200)) {
				var people = device.Screen ();
				if (people.IndexOf ("\"Ivy Cole\"") < people.IndexOf ("\"Dave Okoro\""))
					break;
				Assert.True (System.DateTime.UtcNow < until, "Ivy is not suggested first:\n" + people);
			}
			Assert.Contains ("connectTwitter -> 200", device.ServerLog);
			device.Send ("tap list_item_action_button");
			// The follow is checked on the server, where addFriend must succeed within 30 seconds;
			// on failure the device's log goes into the message.
			until = System.DateTime.UtcNow.AddSeconds (30);
			while (!device.ServerLog.Contains ("addFriend -> 200")) {
				Assert.True (System.DateTime.UtcNow < until, "no addFriend; the device's log:\n" + device.DeviceLog);
				System.Threading.Thread.Sleep (100);
			}
		}
	}
}
