/*
 * Starts the server program from the solution's stubs folder on a free loopback port and points
 * the session's dev-server settings at it. It then signs in through the server's OAuth token
 * endpoint as a user from the server's data file. With that, the core's web service and pub/sub
 * code run against the server. xUnit builds the class per test, so each test gets a new server
 * process, and Dispose kills it and clears the settings.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

using Hyena.Net.OAuth;
using Syroza;
using Syroza.Crypto;
using Syroza.Data;
using Syroza.Selbevio;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.Player;
using Syroza.Settings;
using Xunit;

namespace Selbevio.Tests
{
	/// <summary>
	/// The core's own key, stream and pub/sub code against the server stand-in (stubs/Server), signed
	/// in as the data file's subscriber with the session's client secret.
	/// </summary>
	[Collection ("Session")]
	public class ServerMediaTests : IDisposable
	{
		readonly Process server;
		readonly string address;
		readonly JsonObject data;

		public ServerMediaTests ()
		{
			CoreTestSession.Start ();
			((SelbevioOAuth2Service)SelbevioServices.WebService).IsConnectionAvailable = true;
			SelbevioServices.WebService.ResetMaintenanceMode ();
			var dir = AppContext.BaseDirectory;
			// Walks up from the test binaries to the folder holding Selbevio.sln, the solution
			// root.
			while (!File.Exists (Path.Combine (dir, "Selbevio.sln"))) {
				dir = Path.GetDirectoryName (dir.TrimEnd (Path.DirectorySeparatorChar));
			}
			var bin = Path.Combine (dir, "stubs", "Server", "bin", "Debug", "net10.0");
			data = JsonNode.Parse (File.ReadAllText (Path.Combine (bin, "data.json"))).AsObject ();
			// Port 0 lets the system pick a free port, and the listener is stopped so the server
			// can bind it.
			var probe = new TcpListener (IPAddress.Loopback, 0);
			probe.Start ();
			address = "127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop ();
			var start = new ProcessStartInfo ("dotnet") { RedirectStandardError = true };
			start.ArgumentList.Add (Path.Combine (bin, "Server.dll"));
			start.ArgumentList.Add (address.Substring (10));
			server = Process.Start (start);
			// Blocks until the server's first error-stream line, which must say it is listening.
			Assert.Contains ("listening", server.StandardError.ReadLine ());
			// Keeps draining the redirected error stream, so the server never blocks on a full
			// pipe.
			server.StandardError.ReadToEndAsync ();
			Session.UseDevServer = true;
			Session.LocalDevServerBaseUri = address;

			var ann = data ["users"].AsArray ().First (u => (string)u ["email"] == "ann@example.org");
			// A password grant for that user. The tokens are stored as access:refresh:expiry
			// ticks, with the expiry an hour ahead.
			var tokens = JsonNode.Parse (Post ("/oauth2/token", "grant_type=password&client_id=test-client&client_secret=test-secret&username="
				+ Uri.EscapeDataString ((string)ann ["email"]) + "&password=" + Uri.EscapeDataString ((string)ann ["password"])));
			((OAuth2Credentials)SelbevioServices.WebService.Credentials).SetAuthorizationString (
				(string)tokens ["access_token"] + ":" + (string)tokens ["refresh_token"] + ":" + DateTime.UtcNow.AddHours (1).Ticks);
		}

		public void Dispose ()
		{
			Session.UseDevServer = false;
			Session.LocalDevServerBaseUri = null;
			server.Kill ();
			server.Dispose ();
		}

		string Post (string path, string form)
		{
			using (var http = new HttpClient ()) {
				var content = new StringContent (form, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded");
				return http.PostAsync ("http://" + address + path, content).Result.Content.ReadAsStringAsync ().Result;
			}
		}

		/// <summary>
		/// Turns a callback-style call into a blocking one, failing with "no reply" after 30
		/// seconds. TrySetResult keeps the first result if the callback fires more than once.
		/// </summary>
		static T Wait<T> (Action<Action<T>> call)
		{
			var done = new TaskCompletionSource<T> ();
			call (result => done.TrySetResult (result));
			Assert.True (done.Task.Wait (TimeSpan.FromSeconds (30)), "no reply");
			return done.Task.Result;
		}

		TrackPlaybackInfo PlaybackInfo (string track, bool encrypted)
		{
			// Asks for AAC or MP3 at high quality; encrypted selects the download form rather than
			// the stream.
			var result = Wait<SelbevioResult<TrackPlaybackInfo>> (done => SelbevioServices.WebService.GetPlaybackInfo (
				(ObjectKey)track, ObjectKey.Empty, "aac-high,mp3-high", true, encrypted, r => done (r)));
			Assert.True (result.Success, result.Exception?.Message);
			return result.Result;
		}

		/// <summary>
		/// The key the app registers decrypts the stream address it is given (an MP3 on the server) and
		/// the playback key that decrypts the same track's download, as offline audio reads it.
		/// </summary>
		[Fact]
		public void RegisteredDeviceKeyOpensTheStreamAndTheDownload ()
		{
			var user_key = CryptoHelper.MakeKey ();
			var ann = (string)data ["users"].AsArray ().First (u => (string)u ["email"] == "ann@example.org") ["key"];
			var registered = Wait<SelbevioResult<bool>> (done => SelbevioServices.WebService.RegisterDevice (r => done (r), new User ((ObjectKey)ann), user_key));
			Assert.True (registered.Result);
			// Stored under the session's user key setting before any playback info is requested.
			Services.Settings.SecureSet (SessionImplementationBase.SETTINGS_USERKEY, user_key);
			// The first track whose canStream is not false; a track with no canStream field also
			// counts.
			var track = (string)data ["objects"].AsArray ().First (o => (string)o ["type"] == "t" && (bool?)o ["canStream"] != false) ["key"];

			var stream = PlaybackInfo (track, false);
			var download = PlaybackInfo (track, true);

			// The stream address must point at this server.
			Assert.Equal (address, stream.TrackUri.Authority);
			using (var http = new HttpClient ()) {
				var audio = http.GetByteArrayAsync (stream.TrackUri).Result;
				var stored = http.GetByteArrayAsync (download.TrackUri).Result;
				// FF FB is the MP3 frame sync, the same header the player tests build.
				Assert.Equal (new byte [] { 0xFF, 0xFB }, audio.Take (2));
				// The playback key comes encrypted with the registered user key. Once decrypted,
				// it opens the download, which must match the streamed bytes exactly.
				var playback_key = CryptoHelper.Decrypt (user_key, download.EncryptedPlaybackKey);
				var clear = new MemoryStream ();
				CryptoHelper.DecryptOfflineStreamV2 (playback_key, new MemoryStream (stored), new byte [16], 0).CopyTo (clear);
				Assert.Equal (audio, clear.ToArray ());
			}
		}

		/// <summary>
		/// The app's pub/sub connection reaches the server's endpoint: its own connection is told on
		/// the presence topic with the player it named, and what it publishes on the user topic
		/// comes back to it.
		/// </summary>
		[Fact]
		public void PubSubConnectionHearsPresenceAndItsUserTopic ()
		{
			var heard = new System.Collections.Concurrent.BlockingCollection<(string, Hyena.Json.JsonObject)> ();
			var pubsub = PubSubConnection.Instance;
			Action<string, Hyena.Json.JsonObject> received = (topic, message) => heard.Add ((topic, message));
			// On Connected, subscribes to both topics before publishing, so the user topic's own
			// message can come back.
			Action<PubSubState, PubSubState> changed = (old_state, state) => {
				if (state == PubSubState.Connected) {
					pubsub.SubscribeToTopic (pubsub.PresenceTopic);
					pubsub.SubscribeToTopic (pubsub.UserTopic);
					pubsub.Publish (pubsub.UserTopic, "{\"event\":\"masterQuery\"}");
				}
			};
			pubsub.MessageReceived += received;
			pubsub.PubSubStateChanged += changed;
			try {
				pubsub.RegisterListener ("ServerMediaTests", this);

				// Each message gets up to 30 seconds: first the presence join, then the echoed
				// query.
				Assert.True (heard.TryTake (out var join, TimeSpan.FromSeconds (30)));
				Assert.True (heard.TryTake (out var query, TimeSpan.FromSeconds (30)));

				Assert.Equal (pubsub.PresenceTopic, join.Item1);
				Assert.Equal ("connectionJoin", join.Item2.GetValueOrDefault<string> ("event"));
				Assert.Equal (Session.DeviceId, ((Hyena.Json.JsonObject)((Hyena.Json.JsonObject)join.Item2 ["caps"]) ["player"]).GetValueOrDefault<string> ("name"));
				Assert.Equal (pubsub.UserTopic, query.Item1);
				Assert.Equal ("masterQuery", query.Item2.GetValueOrDefault<string> ("event"));
			} finally {
				// Deregisters and detaches the handlers, because PubSubConnection.Instance is
				// shared across tests.
				pubsub.DeregisterListener ("ServerMediaTests");
				pubsub.MessageReceived -= received;
				pubsub.PubSubStateChanged -= changed;
			}
		}
	}
}
