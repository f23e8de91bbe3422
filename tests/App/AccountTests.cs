using System;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Selbevio.Tests
{
	/// <summary>
	/// The account's jobs run from the app's screens against the server stand-in: terms of
	/// service, going offline by hand, maintenance, the help links.
	/// </summary>
	public class AccountTests
	{
		static bool SleepALittle ()
		{
			System.Threading.Thread.Sleep (100);
			return true;
		}

		/// <summary>
		/// A newer terms of service version on the server shows its dialog at the next start;
		/// backing out of it accepts nothing and it comes back at the start after, and accepting
		/// from its full terms (the Terms button's page) sends the version to setUserTOSVersion.
		/// </summary>
		[Fact]
		public void NewTermsOfServiceAreShownAndAcceptedAtStart ()
		{
			using (var device = new DeviceSession (email: "ann@example.org", password: "ann-secret")) {
				device.WaitFor ("\"People you follow\"");
				Assert.DoesNotContain ("setUserTOSVersion", device.ServerLog);
				var settings = System.Text.Json.Nodes.JsonNode.Parse (SubscriptionTests.ClientDefaultSettings (true));
				settings ["tosVersion"] = 2;
				SubscriptionTests.SetServerData (device, "clientDefaultSettings", settings.ToJsonString ());

				device.Restart ();
				device.WaitFor ("I accept the Selbevio terms of service.");
				device.Send ("back");
				Assert.DoesNotContain ("setUserTOSVersion", device.ServerLog);

				device.Restart ();
				device.WaitFor ("I accept the Selbevio terms of service.");
				device.Send ("tap Terms");
				device.WaitFor ("#WebAlertFlipperWebView url=\"http://www.selbevio.example/mobile/termsOfService\"");
				device.Send ("tap Accept");
				SubscriptionTests.WaitForServer (device, "setUserTOSVersion -> 200");
				Assert.DoesNotContain ("I accept the Selbevio terms of service.", device.Screen ());
			}
		}

		/// <summary>
		/// Going offline from the menu's footer leaves the offline menu and going online brings the
		/// full one back; a free-radio listener who tries it is offered an upgrade instead and
		/// stays online.
		/// </summary>
		[Fact]
		public void GoingOfflineAndOnlineByHand ()
		{
			using (var device = new DeviceSession (email: "ann@example.org", password: "ann-secret")) {
				device.WaitFor ("\"People you follow\"");
				Assert.Contains ("(3 groups)", device.Send ("drawer"));
				device.Send ("tap Go offline");
				device.WaitFor ("Go online");
				Assert.Contains ("(2 groups)", device.Send ("drawer"));

				device.Send ("tap Go online");
				device.WaitFor ("Go offline");
				Assert.Contains ("(3 groups)", device.Send ("drawer"));
			}
			using (var device = new DeviceSession (email: "bob@example.org", password: "bob-secret")) {
				device.WaitFor ("\"People you follow\"");
				device.Send ("drawer");
				device.Send ("tap Go offline");
				device.WaitFor ("Play anywhere, even when you don’t have a signal.");
				Assert.Contains ("Go offline", device.Send ("drawer"));
			}
		}

		/// <summary>
		/// When the server says it is down for maintenance the app says so and schedules its
		/// retry; once the server is back the app is online again. Scheduled maintenance with no
		/// completion time is told without one.
		/// </summary>
		[Fact]
		public void MaintenanceIsShownAndRetried ()
		{
			using (var device = new DeviceSession (email: "ann@example.org", password: "ann-secret")) {
				device.WaitFor ("\"People you follow\"");
				SubscriptionTests.SetServerData (device, "maintenance", "{\"mode\":\"unscheduled\"}");
				device.Send ("drawer");
				device.Send ("tap New Releases");
				device.WaitFor ("Temporarily Unavailable");
				Assert.Contains ("Will refresh user in", device.DeviceLog);
				device.Send ("tap OK");

				SubscriptionTests.SetServerData (device, "maintenance", "null");
				device.Send ("drawer");
				device.Send ("tap Go online");
				device.WaitFor ("Go offline");

				SubscriptionTests.SetServerData (device, "maintenance", "{\"mode\":\"scheduled\"}");
				device.Send ("tap Stations");
				device.WaitFor ("\"Scheduled Maintenance\"");
				Assert.DoesNotContain ("will be unavailable", device.Screen ());
			}
		}

		/// <summary>
		/// The help screen's two links hand the server's help and contact addresses to the browser.
		/// </summary>
		[Fact]
		public void HelpLinksOpenTheServersAddresses ()
		{
			using (var device = new DeviceSession (email: "ann@example.org", password: "ann-secret")) {
				device.WaitFor ("\"People you follow\"");
				device.Send ("drawer");
				device.Send ("tap Help");
				device.WaitFor ("#visit_help_button");
				device.Send ("tap visit_help_button");
				device.Send ("tap submit_log_button");
				var opened = device.Send ("opened");
				Assert.Contains ("opened android.intent.action.VIEW http://" + device.ServerAddress + "/help\n", opened);
				Assert.Contains ("opened android.intent.action.VIEW http://" + device.ServerAddress + "/help/email\n", opened);
			}
		}

		/// <summary>
		/// When the account's tokens are revoked, the next call is refused and the app goes back
		/// to the sign-in screen, which says why (the player process, once its own call is refused,
		/// tells the interface and ends), from which signing in again works.
		/// </summary>
		[Fact]
		public void RevokedTokenBringsTheSignInScreenInBothProcesses ()
		{
			using (var device = new DeviceSession (email: "ann@example.org", password: "ann-secret")) {
				device.WaitFor ("\"People you follow\"");
				using (var http = new System.Net.Http.HttpClient ()) {
					var form = new System.Net.Http.FormUrlEncodedContent (new System.Collections.Generic.Dictionary<string, string> { { "email", "ann@example.org" } });
					http.PostAsync ("http://" + device.ServerAddress + "/admin/revoke", form).Result.EnsureSuccessStatusCode ();
				}
				// Trending's songs are asked for (unless a call of the app's own was refused first).
				device.Send ("tap Songs", allowError: true);
				device.WaitFor ("activity GeneralUnauthorizedUserFragmentActivity");
				Assert.Contains ("Reason: UnauthorizedRequest", device.DeviceLog);
				// The player process's own refused calls may sign the app out again a moment later: a
				// person signs in once that has settled.
				for (int seen = -1, now; (now = Regex.Matches (device.DeviceLog, "(?i)deauth").Count) != seen; seen = now) {
					Thread.Sleep (3000);
				}
				device.WaitFor ("\"Your authentication has expired, please log in again.\"");
				device.Send ("tap OK");

				device.Send ("type password_input ann-secret");
				device.Send ("tap signin_button");
				device.WaitFor ("\"People you follow\"");
			}
		}

		/// <summary>
		/// A listener whose data lets a taste-profile station be unlocked (StationUnlockCount) gets
		/// its unlock screen from the station button of their page, where a search with no results
		/// lists no artist and the artists picked unlock the station; one with nothing to unlock is
		/// refused it ("Error navigating to station").
		/// </summary>
		[Fact]
		public void TasteProfileUnlockIsGatedByTheUnlockCount ()
		{
			using (var device = new DeviceSession (email: "erin@example.org", password: "erin-secret")) {
				device.WaitFor ("\"People you follow\"");
				device.Send ("drawer");
				device.Send ("tap user_view");
				device.WaitFor ("\"Erin's Radio\"");
				device.Send ("tap user_header_station_text");
				device.WaitFor ("Tell us 2 of your favorite artists to unlock and start personalizing your station.");
				Assert.Contains ("#searchView1", device.Screen ());
				if (device.Screen ().Contains ("\ndrawer\n"))
					device.Send ("back");
				device.Send ("type search_src_text Quiet");
				device.WaitFor ("\"The Quiet Hours\"");
				device.Send ("type search_src_text Zzz");
				device.WaitFor ("#search_results_listview (0 rows)");
				device.Send ("type search_src_text Quiet");
				device.Send ("tap The Quiet Hours");
				device.Send ("type search_src_text Northern");
				device.Send ("tap Northern Static");
				device.WaitFor ("\"Erin's Radio is ready for you.\"");
				device.Send ("tap Check out your station");
				device.WaitFor ("ActionBar \"Erin's Radio\" \"Station\"");
			}
			using (var device = new DeviceSession (email: "hal@example.org", password: "hal-secret")) {
				device.WaitFor ("\"Dismiss\"");
				device.Send ("tap Dismiss");
				device.Send ("drawer");
				device.Send ("tap user_view");
				device.WaitFor ("#user_header_station_text");
				device.Send ("tap user_header_station_text");
				var until = DateTime.UtcNow.AddSeconds (30);
				while (!device.DeviceLog.Contains ("I/Toast: Error navigating to station"))
					Assert.True (DateTime.UtcNow < until && SleepALittle (), "No refusal:\n" + device.DeviceLog);
				Assert.DoesNotContain ("#searchView1", device.Screen ());
			}
		}

		/// <summary>
		/// The collection poll's alarm, fired by the device's alarm manager as its clock moves on,
		/// refreshes the signed-in account's collection keys from the server; while nobody is
		/// signed in it does nothing.
		/// </summary>
		[Fact]
		public void CollectionKeysAreRefreshedOnTheirAlarm ()
		{
			using (var device = new DeviceSession ()) {
				device.WaitFor ("#signin_button");
				device.Send ("clock +1");
				device.Send ("wait 1");
				Assert.DoesNotContain ("Refreshing Collection", device.DeviceLog);

				device.Send ("type signin_email_input ann@example.org");
				device.Send ("type password_input ann-secret");
				device.Send ("tap signin_button");
				device.WaitFor ("\"People you follow\"");
				SubscriptionTests.WaitForServer (device, "getKeysInFavoritesAndSynced -> 200");
				int refreshed = SubscriptionTests.Count (device.ServerLog, "getKeysInFavoritesAndSynced -> 200");
				device.Send ("clock +2");
				SubscriptionTests.WaitForServer (device, "getKeysInFavoritesAndSynced -> 200", refreshed + 1);
				Assert.Contains ("[CollectionPollService] MainThread: Refreshing Collection if needed.", device.DeviceLog);
			}
		}

		/// <summary>
		/// Sign Out in Settings asks first (Cancel keeps the account); OK clears the account's
		/// files, ends the app's processes, and the next start is signed out on the same device
		/// id, which signing in again registers.
		/// </summary>
		[Fact]
		public void SignOutFromSettingsClearsTheAccount ()
		{
			using (var device = new DeviceSession (email: "ann@example.org", password: "ann-secret")) {
				device.WaitFor ("\"People you follow\"");
				var objects = System.IO.Path.Combine (device.DataFolder, "data", "com.selbevio.android.ui", "files", "s1", "objects.sqlite");
				Assert.True (System.IO.File.Exists (objects));
				device.Send ("drawer");
				device.Send ("tap Settings");
				device.WaitFor ("#sign_out");
				device.Send ("tap sign_out");
				device.WaitFor ("\"Sign out?\"");
				device.Send ("tap Cancel");
				device.Send ("wait 1");
				Assert.Contains ("ActionBar \"Settings\"", device.Screen ());

				device.Send ("tap sign_out");
				device.WaitFor ("\"Sign out?\"");
				device.Send ("tap OK");
				var until = DateTime.UtcNow.AddSeconds (30);
				while (!device.HasExited)
					Assert.True (DateTime.UtcNow < until && SleepALittle (), "The app still runs:\n" + device.DeviceLog);
				Assert.False (System.IO.File.Exists (objects));

				device.Restart ();
				device.WaitFor ("#signin_button");
				device.Send ("type signin_email_input ann@example.org");
				device.Send ("type password_input ann-secret");
				device.Send ("tap signin_button");
				SubscriptionTests.WaitForServer (device, "registerDevice -> 200", 2);
				var registered = System.Text.RegularExpressions.Regex.Matches (device.ServerLog, "device (\\S+) of s1 registered");
				Assert.Equal (2, registered.Count);
				Assert.Equal (registered [0].Groups [1].Value, registered [1].Groups [1].Value);
			}
		}

		/// <summary>
		/// After a wrong password, "forgot password" on the sign-in screen hands its page to the
		/// browser.
		/// </summary>
		[Fact]
		public void ForgotPasswordOpensItsPage ()
		{
			using (var device = new DeviceSession ()) {
				device.WaitFor ("#signin_button");
				device.Send ("type signin_email_input ann@example.org");
				device.Send ("type password_input not-her-password");
				device.Send ("tap signin_button");
				device.WaitFor ("Login Error");
				device.Send ("tap OK");
				Assert.Equal ("", device.Send ("opened"));
				device.Send ("tap forgot_password_button");
				Assert.Equal ("opened android.intent.action.VIEW http://www.selbevio.example/forgot-password/\n", device.Send ("opened"));
			}
		}

		/// <summary>
		/// "Log In with Facebook" goes through Facebook's login screen: a Facebook account joined
		/// to no account leaves the app signed out and says why; Carol's joined one signs her in.
		/// </summary>
		[Fact]
		public void FacebookSignInNeedsAJoinedAccount ()
		{
			using (var device = new DeviceSession ()) {
				var accounts = new [] { "nobody@example.net", "carol.diaz@example.net" };
				for (int i = 0; i < accounts.Length; i++) {
					device.WaitFor ("#facebook_signin \"Log In with Facebook\"");
					// The button stays disabled until the last attempt has ended.
					var until = DateTime.UtcNow.AddSeconds (30);
					while (device.Send ("tap facebook_signin", allowError: true).StartsWith ("error: "))
						Assert.True (DateTime.UtcNow < until && SleepALittle (), "Log In with Facebook stays disabled");
					device.WaitFor ("activity LoginActivity");
					device.Send ("type \"Email or Phone\" " + accounts [i]);
					device.Send ("tap Log In");
					device.WaitFor ("\"Allow: publish_actions\"");
					device.Send ("tap OK");
					SubscriptionTests.WaitForServer (device, "facebook_token -> ", i + 1);
					if (i == 0) {
						device.WaitFor ("\"no account is joined to this Facebook login\"");
						device.Send ("tap OK");
					}
				}
				Assert.Contains ("/oauth2/token facebook_token -> 400", device.ServerLog);
				device.WaitFor ("\"People you follow\"", 60);
				Assert.Contains ("Loaded CurrentUser: Carol Diaz (s3)", device.DeviceLog);
			}
		}

		/// <summary>
		/// A crash while the service is down stores its log, with the app's own log lines; the
		/// next start sends it, once: the player process does not send it too.
		/// </summary>
		[Fact]
		public void ACrashLogIsSentAtTheNextStart ()
		{
			using (var device = new DeviceSession (email: "ann@example.org", password: "ann-secret")) {
				device.WaitFor ("\"People you follow\"");
				SubscriptionTests.SetServerData (device, "maintenance", "{\"mode\":\"unscheduled\"}");
				device.Send ("drawer");
				device.Send ("tap New Releases");
				device.WaitFor ("Temporarily Unavailable");
				// Another app's media button broadcast without its key event ends the app, which
				// may end before it answers.
				try {
					device.Send ("am broadcast -a android.intent.action.MEDIA_BUTTON");
				} catch (Xunit.Sdk.XunitException) {
				}
				var until = DateTime.UtcNow.AddSeconds (30);
				while (!device.HasExited)
					Assert.True (DateTime.UtcNow < until && SleepALittle (), "The app still runs:\n" + device.DeviceLog);
				var logs = System.IO.Path.Combine (device.DataFolder, "data", "com.selbevio.android.ui", "files", "s1", "logs");
				var stored = System.IO.File.ReadAllText (Assert.Single (System.IO.Directory.GetFiles (logs)));
				Assert.Contains ("Exception: Object reference not set to an instance of an object.", stored);
				Assert.Contains ("I/SELBEVIO: [Application] main: OnCreate", stored);

				SubscriptionTests.SetServerData (device, "maintenance", "null");
				device.Restart ();
				SubscriptionTests.WaitForServer (device, "app log from s1 (android)");
				device.WaitFor ("\"People you follow\"");
				device.Send ("network none");
				device.Send ("network wifi");
				device.Send ("wait 2");
				Assert.Equal (1, SubscriptionTests.Count (device.ServerLog, "app log from s1"));
				Assert.Empty (System.IO.Directory.GetFiles (logs));
			}
		}

		/// <summary>
		/// Another device of the same account finds the account playing elsewhere and leaves it
		/// so until told to play there; then the first device stops and says the account is
		/// playing elsewhere (the taking player's activePlayer, relayed over pub/sub).
		/// </summary>
		[Fact]
		public void AnotherDeviceTakingTheAccountStopsThisOne ()
		{
			using (var device = new DeviceSession (email: "ann@example.org", password: "ann-secret")) {
				device.WaitFor ("\"People you follow\"");
				StationTests.OpenStation (device, "Ambient Radio");
				device.Send ("tap play_button");
				device.WaitFor ("#footer_track_name \"Morning\"");
				using (var second = new DeviceSession (email: "ann@example.org", password: "ann-secret", otherServer: device.ServerAddress)) {
					second.WaitFor ("\"People you follow\"");
					second.WaitFor ("#footer_playing_elsewhere \"Selbevio is playing elsewhere\"", 60);
					Assert.Contains ("#footer_track_name \"Morning\"", device.Screen ());
					// The tap waits until the second's player process, slow to start on a busy machine,
					// has taken the state its screen shows.
					DownloadsTests.WaitForLog (second, "Becoming Elsewhere from IPC", 60);

					second.Send ("tap player_remote_become_master_button");
					second.WaitFor ("#footer_track_name \"Morning\"");
					device.WaitFor ("#footer_playing_elsewhere \"Selbevio is playing elsewhere\"");
					Assert.Contains ("PubSub says we are no longer the master player, pausing now", device.DeviceLog);
				}
			}
		}

		/// <summary>
		/// A track whose file the server has lost answers its stream with an error page: the
		/// player logs it as a WTF, which is stored and sent to submitAppLog; the same failure
		/// again within five minutes sends no second log.
		/// </summary>
		[Fact]
		public void AWtfLogIsSentToTheServer ()
		{
			using (var device = new DeviceSession (email: "ann@example.org", password: "ann-secret")) {
				device.WaitFor ("\"People you follow\"");
				SubscriptionTests.SetServerData (device, "missingAudio", "[\"t1\"]");
				StationTests.OpenStation (device, "Ambient Radio");
				device.Send ("tap play_button");
				SubscriptionTests.WaitForServer (device, "app log from s1 (android)");
				// The player process's log reaches the device's a moment later.
				var until = DateTime.UtcNow.AddSeconds (30);
				while (!device.DeviceLog.Contains ("404 for track t1") || !device.DeviceLog.Contains ("Log submission succeeded"))
					Assert.True (DateTime.UtcNow < until && SleepALittle (), "No submission:\n" + device.DeviceLog);

				device.Send ("tap footer_button_prev");
				until = DateTime.UtcNow.AddSeconds (30);
				while (SubscriptionTests.Count (device.DeviceLog, "404 for track t1") < 2)
					Assert.True (DateTime.UtcNow < until && SleepALittle (), "No second failure:\n" + device.DeviceLog);
				device.Send ("wait 2");
				Assert.Equal (1, SubscriptionTests.Count (device.ServerLog, "app log from s1"));
			}
		}
	}
}
