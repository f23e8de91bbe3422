using Xunit;

namespace Selbevio.Tests
{
	/// <summary>
	/// An album's comments: the list, a thread with its replies, writing one (not while empty);
	/// sharing the album with the people who follow the signed-in user, and a live station by its link.
	/// </summary>
	public class CommentsAndSharingTests : IClassFixture<AnnsDevice>
	{
		/// <summary>
		/// The fixture itself is kept, not only its device, because the tests call OpenAlbum on it.
		/// </summary>
		readonly AnnsDevice app;
		readonly DeviceSession device;

		public CommentsAndSharingTests (AnnsDevice app)
		{
			this.app = app;
			device = app.Device;
		}

		[Fact]
		public void CommentsOpenAThreadWithItsReplies ()
		{
			app.OpenAlbum ();
			device.Send ("tap user_reviews_layout");
			device.WaitFor ("The last track is the best thing they have done.");
			Assert.Contains ("\"Bob Ray\"", device.Screen ());

			device.Send ("tap The last track is the best thing they have done.");
			device.WaitFor ("ActionBar \"Comment\" \"Low Light - The Quiet Hours\"");
			Assert.Contains ("\"Agreed, Night Ferry is the one.\"", device.WaitFor ("Agreed"));
		}

		[Fact]
		public void ACommentIsPostedOnlyWithText ()
		{
			app.OpenAlbum ();
			device.Send ("tap user_reviews_layout");
			device.WaitFor ("#user_icon");
			device.Send ("tap user_icon");
			device.WaitFor ("#review_post_button");
			Assert.Contains ("#review_post_button disabled", device.Screen ());
			// While the text is empty the post button is disabled, so the device answers the tap
			// with a line starting "error: "; allowError is passed so that answer can be checked.
			Assert.StartsWith ("error: ", device.Send ("tap review_post_button", allowError: true));

			device.Send ("type comment_text_view Quiet and lovely.");
			device.Send ("tap review_post_button");
			device.WaitFor ("ActionBar \"Comments\"");
			Assert.Contains ("\"Quiet and lovely.\"", device.WaitFor ("Quiet and lovely."));
			// The date depends on how long posting took, so both "Just now" and forms such as "7
			// seconds ago" are accepted.
			Assert.Matches ("#date_text_view \"(Just now|\\d\\d? seconds? ago)\"", device.Screen ());
		}

		/// <summary>Facebook's connect path (its login stand-in, then the link on the server), then the album posted there.</summary>
		[Fact]
		public void AnAlbumIsPostedToFacebookOnceItIsConnected ()
		{
			app.OpenAlbum ();
			device.Send ("tap share_button");
			device.WaitFor ("ActionBar \"Share this Album\"");
			device.Send ("tap Facebook");
			device.Send ("tap share_facebook_connect");
			device.WaitFor ("Log in to Facebook");
			device.Send ("type \"Email or Phone\" ann@example.org");
			device.Send ("tap Log In");
			device.WaitFor ("Allow");
			device.Send ("tap OK");
			device.WaitFor ("#share_facebook_post");
			Assert.Contains ("connectFacebook -> 200", device.ServerLog);

			// Split yields one more piece than there are matches, e.g. 3 for two earlier shares;
			// the offset cancels because only another Split of the same log is compared with it.
			int shared = device.ServerLog.Split ("shareItem -> 200").Length;
			device.Send ("tap Link");
			device.Send ("tap Facebook");
			device.Send ("type share_facebook_text Lovely record");
			device.Send ("tap share_facebook_post");
			var until = System.DateTime.UtcNow.AddSeconds (30);
			// The post reaches the server after the tap, so the server log is polled every 100 ms
			// for up to 30 s until a new successful shareItem entry appears.
			while (device.ServerLog.Split ("shareItem -> 200").Length == shared) {
				Assert.True (System.DateTime.UtcNow < until, "nothing shared:\n" + device.ServerLog);
				System.Threading.Thread.Sleep (100);
			}
		}

		/// <summary>Twitter's connect path (its sign-in page on the server stand-in, back to the app's
		/// callback, then the link on the server), then the album posted there.</summary>
		[Fact]
		public void AnAlbumIsPostedToTwitterOnceItIsConnected ()
		{
			app.OpenAlbum ();
			device.Send ("tap share_button");
			device.WaitFor ("ActionBar \"Share this Album\"");
			device.Send ("tap Twitter");
			device.Send ("tap share_twitter_connect");
			device.WaitFor ("Authorize app to use your account?");
			device.Send ("tap Authorize app");
			device.WaitFor ("#share_twitter_post");
			Assert.Contains ("connectTwitter -> 200", device.ServerLog);

			// Counted before posting so the check after "Shared album" sees only this post's
			// request.
			int shared = device.ServerLog.Split ("shareItem -> 200").Length;
			device.Send ("tap share_twitter_post");
			device.WaitFor ("Shared album");
			Assert.True (device.ServerLog.Split ("shareItem -> 200").Length > shared);
		}

		/// <summary>A page of the drawer opened from a thread pops the comments page under it on the way; the app goes on.</summary>
		[Fact]
		public void LeavingAThreadForAPageOfTheDrawerKeepsTheAppRunning ()
		{
			app.OpenAlbum ();
			device.Send ("tap user_reviews_layout");
			device.WaitFor ("The last track is the best thing they have done.");
			device.Send ("tap The last track is the best thing they have done.");
			device.WaitFor ("Agreed");
			device.Send ("wait 1");
			device.Send ("drawer");
			device.Send ("tap Home");
			device.Send ("wait 1");
			// Reaching Home's feed shows the app is still running after the comments page under
			// the thread was popped.
			device.WaitFor ("\"Carol's Picks\"");
		}

		[Fact]
		public void WhoLikedACommentIsListed ()
		{
			app.OpenAlbum ();
			device.Send ("tap user_reviews_layout");
			device.WaitFor ("The last track is the best thing they have done.");
			device.Send ("tap The last track is the best thing they have done.");
			device.WaitFor ("#comment_like_count \"You and Carol Diaz like this.\"");
			device.Send ("tap comment_like_count");
			device.WaitFor ("ActionBar \"Likes\" \"Bob Ray comment\"");
			Assert.Contains ("\"Carol Diaz\"", device.WaitFor ("Carol Diaz"));
		}

		[Fact]
		public void AnAlbumIsSharedWithAFollowerAndByItsLink ()
		{
			// Counted in the device log rather than the server log, so that cancelling can be
			// checked to send no shareItem request at all.
			int shared = device.DeviceLog.Split ("api/1/shareItem").Length;
			app.OpenAlbum ();
			device.Send ("tap share_button");
			device.WaitFor ("ActionBar \"Share this Album\"");
			device.WaitFor ("Carol Diaz");
			device.Send ("tap Bob Ray");
			device.WaitFor ("#share_selbevio_header_subtitle \"Low Light - The Quiet Hours\"");
			device.Send ("tap share_selbevio_cancel");
			device.WaitFor ("Carol Diaz");
			// Cancelling the share to Bob must leave the count of shareItem requests unchanged.
			Assert.Equal (shared, device.DeviceLog.Split ("api/1/shareItem").Length);

			device.Send ("tap Bob Ray");
			device.WaitFor ("#share_selbevio_post");
			device.Send ("type share_selbevio_message Try the last track");
			device.Send ("tap share_selbevio_post");
			device.WaitFor ("Shared album");
			// Bob has it among his notifications on the server.
			using (var http = new System.Net.Http.HttpClient ()) {
				var address = "http://" + device.ServerAddress;
				// Bob's access token comes from the OAuth2 password grant, posted with no token of
				// its own.
				var token = System.Text.Json.Nodes.JsonNode.Parse (PlaylistTests.Post (http, address + "/oauth2/token", null, "grant_type", "password", "username", "bob@example.org", "password", "bob-secret")) ["access_token"].ToString ();
				// The notification must name the album's key a1 and carry the message typed above.
				Assert.Matches ("\\{\"item\":\\{\"key\":\"a1\".*\"message\":\"Try the last track\"", PlaylistTests.Post (http, address + "/api/1/getNotifications", token));
			}

			device.Send ("tap Link");
			// The album's link holds its key a1 under the short /x/ path.
			Assert.Contains ("/x/a1", device.WaitFor ("#share_link_text"));
		}

		/// <summary>A live station (a favourite) is shared by its short address, which it has.</summary>
		[Fact]
		public void ALiveStationIsSharedByItsLink ()
		{
			device.Send ("drawer");
			device.Send ("tap Favorites");
			// The drawer can still be open after the tap; back closes it so Harbour FM can be
			// tapped on the Favorites page.
			if (device.Screen ().Contains ("\ndrawer\n"))
				device.Send ("back");
			device.Send ("tap Harbour FM");
			device.WaitFor ("\"Live Station\"");
			device.Send ("tap share_button");
			device.WaitFor ("ActionBar \"Share this Live Station\"");
			device.Send ("tap Link");
			Assert.Contains ("/x/lrs1", device.WaitFor ("#share_link_text"));
		}
	}
}
