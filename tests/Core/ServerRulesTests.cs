using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;

using Hyena.Json;
using Hyena.Net.OAuth;
using Syroza.Data;
using Syroza.Selbevio;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.Player;
using Xunit;

namespace Selbevio.Tests
{
	/// <summary>
	/// The server stand-in, run from its data file, as the app's own web service client meets it.
	/// </summary>
	public sealed class ServerStandIn : IDisposable
	{
		readonly Process process;
		readonly HttpClient http = new HttpClient ();

		public ServerStandIn ()
		{
			var root = AppContext.BaseDirectory;
			while (!File.Exists (Path.Combine (root, "Selbevio.sln"))) {
				root = Path.GetDirectoryName (root.TrimEnd (Path.DirectorySeparatorChar));
			}
			var probe = new TcpListener (IPAddress.Loopback, 0);
			probe.Start ();
			Address = "127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop ();
			var start = new ProcessStartInfo ("dotnet") { RedirectStandardError = true };
			start.ArgumentList.Add (Path.Combine (root, "stubs", "Server", "bin", "Debug", "net10.0", "Server.dll"));
			start.ArgumentList.Add (Address.Substring (10));
			process = Process.Start (start);
			Assert.Contains ("listening", process.StandardError.ReadLine ());
			process.StandardError.ReadToEndAsync ();
		}

		public string Address { get; private set; }

		string Post (string path, Dictionary<string, string> form)
		{
			return http.PostAsync ("http://" + Address + path, new FormUrlEncodedContent (form)).Result.Content.ReadAsStringAsync ().Result;
		}

		/// <summary>
		/// Signs the app's session in as the account, with the developer server pointed here.
		/// </summary>
		public void SignIn (string email, string password)
		{
			CoreTestSession.Start ();
			Session.UseDevServer = true;
			Session.LocalDevServerBaseUri = Address;
			((SelbevioOAuth2Service)SelbevioServices.WebService).IsConnectionAvailable = true;
			SelbevioServices.WebService.ResetMaintenanceMode ();
			var token = JsonObject.FromString (Post ("/oauth2/token", new Dictionary<string, string> {
				["grant_type"] = "password", ["username"] = email, ["password"] = password }));
			((OAuth2Credentials)SelbevioServices.WebService.Credentials).SetAuthorizationString (
				token ["access_token"] + ":" + token ["refresh_token"] + ":" + DateTime.UtcNow.AddHours (1).Ticks);
		}

		public void Set (string field, string json)
		{
			Post ("/admin/set", new Dictionary<string, string> { ["field"] = field, ["value"] = json });
		}

		public void Dispose ()
		{
			Session.UseDevServer = false;
			Session.LocalDevServerBaseUri = null;
			process.Kill ();
			process.Dispose ();
		}
	}

	/// <summary>
	/// The rules of the server stand-in that the app's jobs rest on, through the app's own client.
	/// </summary>
	[Collection ("Session")]
	public class ServerRulesTests : IClassFixture<ServerStandIn>
	{
		readonly ServerStandIn server;

		public ServerRulesTests (ServerStandIn server)
		{
			this.server = server;
		}

		static SelbevioService Service {
			get { return SelbevioServices.WebService; }
		}

		static T Wait<T> (Action<Action<T>> call)
		{
			var done = new TaskCompletionSource<T> ();
			call (result => done.TrySetResult (result));
			Assert.True (done.Task.Wait (TimeSpan.FromSeconds (30)), "no reply");
			return done.Task.Result;
		}

		static SelbevioResult<Playlist> AddToPlaylist (string playlist, AddToPlaylist_DuplicateHandling handling, params string [] tracks)
		{
			return Wait<SelbevioResult<Playlist>> (done => Service.AddToPlaylist (r => done (r), (ObjectKey)playlist, tracks.Select (t => (ObjectKey)t), handling));
		}

		[Fact]
		public void TracksAlreadyInAPlaylistAreRefusedOnlyWhenTheCallerAsks ()
		{
			server.SignIn ("ann@example.org", "ann-secret");

			Assert.Equal (ResponseCode.PlaylistSomeDuplicates, AddToPlaylist ("p1", AddToPlaylist_DuplicateHandling.Error, "t1", "t3").ServerResponseCode);
			Assert.Equal (ResponseCode.PlaylistAllDuplicates, AddToPlaylist ("p1", AddToPlaylist_DuplicateHandling.Error, "t1").ServerResponseCode);
			var added = AddToPlaylist ("p1", AddToPlaylist_DuplicateHandling.Ignore, "t1", "t3");
			Assert.True (added.Success);
			Assert.Equal (new ObjectKey [] { "t2", "t1", "t3" }, added.Result.TrackKeys);
		}

		[Fact]
		public void SignUpMeetsATakenAddressAndAClosedRegion ()
		{
			server.SignIn ("ann@example.org", "ann-secret");

			var taken = Wait<SelbevioResult<bool>> (done => Service.CheckEmailAddress ("bob@example.org", r => done (r)));
			Assert.Equal (ResponseCode.EmailAlreadyRegistered, taken.ServerResponseCode);
			Assert.True (Wait<SelbevioResult<bool>> (done => Service.CheckEmailAddress ("eve@example.org", r => done (r))).Result);
			server.Set ("inviteAllowed", "false");
			try {
				var region = Wait<SelbevioResult<bool>> (done => Service.CheckInviteAllowed (r => done (r)));
				Assert.True (region.Success);
				Assert.False (region.Result);
			} finally {
				server.Set ("inviteAllowed", "true");
			}
		}

		[Fact]
		public void APlusAccountsDownloadsStopAtTheDailyLimit ()
		{
			server.SignIn ("carol@example.org", "carol-secret");

			JsonObject answer;
			var calls = 0;
			do {
				answer = Wait<SelbevioResult<JsonObject>> (done => Service.AddToLimitedDownloads (r => done (r), new ObjectKey [] { "a1" })).Result;
				calls++;
			} while (!answer.GetValueOrDefault<bool> ("dailyLimitReached") && calls < 20);
			// Three tracks a call against a first day's limit of 50.
			Assert.Equal (17, calls);
			Assert.True (answer.GetValueOrDefault<bool> ("isFirstDay"));
			Assert.Equal (48, answer.GetValueOrDefault<int> ("tracksDownloadedCount"));
		}

		[Fact]
		public void MaintenanceReachesTheAppAndEndsWithTheNextUserReply ()
		{
			server.SignIn ("ann@example.org", "ann-secret");
			server.Set ("maintenance", "{\"mode\":\"unscheduled\"}");
			try {
				Assert.False (Wait<SelbevioResult<User>> (done => Service.GetCurrentUser (r => done (r), null, true)).Success);
				Assert.Equal (MaintenanceModeType.Unscheduled, Service.MaintenanceMode.Type);
			} finally {
				server.Set ("maintenance", "null");
			}
			Assert.True (Wait<SelbevioResult<User>> (done => Service.GetCurrentUser (r => done (r), null, true)).Success);
			Assert.Equal (MaintenanceModeType.None, Service.MaintenanceMode.Type);
		}

		[Fact]
		public void AnAccountOverItsAdDebtGetsNoStream ()
		{
			server.SignIn ("bob@example.org", "bob-secret");
			server.Set ("adDebtLimit", "-1");
			try {
				var info = Wait<SelbevioResult<TrackPlaybackInfo>> (done => Service.GetPlaybackInfo ((ObjectKey)"t1", ObjectKey.Empty, "mp3-high", true, false, r => done (r)));
				Assert.Equal (ResponseCode.HighAdDebt, info.ServerResponseCode);
			} finally {
				server.Set ("adDebtLimit", "3");
			}
		}
	}
}
