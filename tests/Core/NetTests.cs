/*
 * Checks the web service client against StandInServer, a local HTTP listener that the session
 * reaches through its developer-server settings. Each test starts from an authorized session with
 * a fresh access token and no maintenance mode. It installs an answer function, makes one
 * callback-style call that Wait turns into a blocking call, and then checks both the result and
 * the requests the server recorded. The cases cover request encoding, error envelopes, bodies that
 * are not JSON, token refresh and its failure, maintenance mode, and the decryption of playback
 * stream addresses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

using Hyena.Net.OAuth;
using Syroza;
using Syroza.Crypto;
using Syroza.Data;
using Syroza.Selbevio;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.Player;
using Syroza.Settings;
using Xunit;

namespace Selbevio.Tests
{
	/// <summary>
	/// The web service client against a server on 127.0.0.1, reached through the developer-server
	/// settings as a run reaches its stand-in server.
	/// </summary>
	[Collection ("Session")]
	public class NetTests
	{
		/// <summary>
		/// Resets the shared state that an earlier test may have changed: marks the connection as
		/// available, clears maintenance mode, and stores credentials as access token, refresh
		/// token and expiry ticks one hour ahead.
		/// </summary>
		public NetTests ()
		{
			CoreTestSession.Start ();
			((SelbevioOAuth2Service)SelbevioServices.WebService).IsConnectionAvailable = true;
			SelbevioServices.WebService.ResetMaintenanceMode ();
			Credentials.SetAuthorizationString ("access1:refresh1:" + DateTime.UtcNow.AddHours (1).Ticks);
		}

		static OAuth2Credentials Credentials {
			get { return (OAuth2Credentials)SelbevioServices.WebService.Credentials; }
		}

		/// <summary>
		/// Makes a callback-style call blocking. TrySetResult ignores any second callback, and the
		/// test fails if no reply comes within 30 seconds.
		/// </summary>
		static T Wait<T> (Action<Action<T>> call)
		{
			var done = new TaskCompletionSource<T> ();
			call (result => done.TrySetResult (result));
			Assert.True (done.Task.Wait (TimeSpan.FromSeconds (30)), "no reply");
			return done.Task.Result;
		}

		static SelbevioResult<bool> CheckEmail ()
		{
			return Wait<SelbevioResult<bool>> (done => SelbevioServices.WebService.CheckEmailAddress ("ann@mail.example", r => done (r)));
		}

		/// <summary>
		/// An error envelope whose code is 401. It is sent with HTTP status 401 to stand for an
		/// expired token.
		/// </summary>
		const string Expired = "{\"status\":\"error\",\"code\":\"401\",\"message\":\"expired\"}";

		[Fact]
		public void ApiCallSendsMethodVersionExtrasAndTokenAndLoadsModels ()
		{
			// The reply wraps a one-user array in an ok envelope. The checks cover the path, the
			// form's method, version, extras and user fields, and the bearer token.
			using (var server = new StandInServer (request => StandInServer.Ok ("[{\"type\":\"s\",\"key\":\"s2\",\"firstName\":\"Ann\"}]"))) {
				var result = Wait<SelbevioResult<ListModel<User>>> (done => SelbevioServices.WebService.GetUserFollowers (r => done (r), (ObjectKey)"s1", 0, 10));

				var sent = server.Requests.Single ();
				Assert.Equal ("/api/1/userFollowers", sent.Path);
				Assert.Equal ("userFollowers", sent.Form ["method"]);
				Assert.Equal ("20150428", sent.Form ["v"]);
				Assert.Equal ("s1", sent.Form ["user"]);
				Assert.StartsWith ("*.MOBILE", sent.Form ["extras"]);
				Assert.Equal ("Bearer access1", sent.Authorization);
				Assert.True (result.Success);
				Assert.Equal ("s2", result.Result.Single ().ObjectKey.ToString ());
			}
		}

		[Fact]
		public void ErrorEnvelopeGivesItsResponseCode ()
		{
			// The code in the envelope, 496, is what maps to ResponseCode.InvalidEmail.
			using (new StandInServer (request => new StandInServer.Reply (400, "{\"status\":\"error\",\"code\":\"496\",\"message\":\"invalid email\"}"))) {
				var result = CheckEmail ();

				Assert.False (result.Success);
				Assert.Equal (ResponseCode.InvalidEmail, result.ServerResponseCode);
			}
		}

		[Fact]
		public void BodyThatIsNotJsonStillAnswersTheCall ()
		{
			// A body that is not JSON must still complete the callback with a failure instead of
			// leaving Wait to time out.
			using (new StandInServer (request => new StandInServer.Reply (200, "<html>Sign in to the Wi-Fi</html>"))) {
				Assert.False (CheckEmail ().Success);
			}
		}

		[Fact]
		public void UnauthorizedCallRefreshesTheTokenAndIsSentAgain ()
		{
			// The token endpoint accepts only a refresh grant using refresh1, and the API accepts
			// only access2. Success therefore proves that the client refreshed the token and
			// resent the call, giving three requests in that order.
			using (var server = new StandInServer (request => {
				if (request.Path == "/oauth2/token") {
					return request.Form ["grant_type"] == "refresh_token" && request.Form ["refresh_token"] == "refresh1"
						? StandInServer.Json ("{\"access_token\":\"access2\",\"refresh_token\":\"refresh2\",\"expires_in\":3600}")
						: new StandInServer.Reply (400, "{\"error\":\"invalid_grant\"}");
				}
				return request.Authorization == "Bearer access2" ? StandInServer.Ok ("true") : new StandInServer.Reply (401, Expired);
			})) {
				var result = CheckEmail ();

				Assert.True (result.Success);
				Assert.True (result.Result);
				Assert.Equal (new [] { "/api/1/checkEmailAddress", "/oauth2/token", "/api/1/checkEmailAddress" }, server.Requests.Select (r => r.Path));
				Assert.Equal ("access2", Credentials.AccessToken);
			}
		}

		[Fact]
		public void FailedRefreshSignsTheSessionOut ()
		{
			// Refresh is always rejected here, so the call fails, the credentials are cleared, and
			// the session records why it was signed out.
			using (new StandInServer (request => request.Path == "/oauth2/token"
				? new StandInServer.Reply (400, "{\"error\":\"invalid_grant\"}")
				: new StandInServer.Reply (401, Expired))) {
				var result = CheckEmail ();

				Assert.False (result.Success);
				Assert.False (Credentials.IsAuthorized);
				Assert.Equal (DeauthenticationReason.UnauthorizedRequest, Session.LastDeauthenticationReason);
			}
		}

		[Fact]
		public void MaintenanceModeHoldsCallsBack ()
		{
			// A scheduled maintenance header on a successful reply sets the mode. The next call
			// then fails without reaching the server, so only one request is recorded.
			using (var server = new StandInServer (request => StandInServer.Ok ("true", "X-Maintenance-Mode", "scheduled"))) {
				Assert.True (CheckEmail ().Success);
				Assert.Equal (MaintenanceModeType.Scheduled, SelbevioServices.WebService.MaintenanceMode.Type);

				var held = CheckEmail ();

				Assert.False (held.Success);
				Assert.Single (server.Requests);
			}
		}

		[Fact]
		public void PlaybackInfoStreamAddressIsDecryptedWithTheUserKey ()
		{
			// Stores a random user key in secure settings. The server sends the stream address
			// encrypted with that key as base64, and the client must decrypt it back to the same
			// Uri.
			var user_key = CryptoHelper.MakeKey ();
			Services.Settings.SecureSet (SessionImplementationBase.SETTINGS_USERKEY, user_key);
			// The server starts without an answer because the reply must embed the stream address,
			// and that address needs the server's port.
			using (var server = new StandInServer (null)) {
				var stream = new Uri ("http://" + server.Address + "/audio/t1.m4a");
				var surl = Convert.ToBase64String (CryptoHelper.Encrypt (user_key, Encoding.UTF8.GetBytes (stream.ToString ())));
				server.Answer = request => StandInServer.Ok ("{\"type\":\"t\",\"key\":\"t1\",\"name\":\"Song\",\"surl\":\"" + surl + "\",\"streamType\":\"mp4\",\"format\":\"aac-high\"}");

				var result = Wait<SelbevioResult<TrackPlaybackInfo>> (done => SelbevioServices.WebService.GetPlaybackInfo (
					(ObjectKey)"t1", ObjectKey.Empty, "aac-high,mp3-high", true, false, r => done (r)));

				Assert.Equal ("getPlaybackInfo", server.Requests.Single ().Form ["method"]);
				Assert.Equal (TrackPlaybackInfoError.Success, result.Result.Error);
				Assert.Equal (stream, result.Result.TrackUri);
			}
		}
	}

	/// <summary>
	/// The test's own server on 127.0.0.1: it records every request (path, bearer token, form) and
	/// answers with Answer. Starting it points the developer-server settings at it.
	/// </summary>
	sealed class StandInServer : IDisposable
	{
		public sealed class Request
		{
			public string Path;
			public string Authorization;
			public Dictionary<string, string> Form;
		}

		/// <summary>
		/// Headers are a flat list of name and value pairs.
		/// </summary>
		public sealed class Reply
		{
			public Reply (int status, string json, params string [] headers)
			{
				Status = status;
				Body = json;
				Headers = headers;
			}

			public readonly int Status;
			public readonly string Body;
			public readonly string [] Headers;
		}

		public static Reply Json (string json, params string [] headers)
		{
			return new Reply (200, json, headers);
		}

		/// <summary>
		/// Wraps raw result JSON in the ok envelope that the client expects.
		/// </summary>
		public static Reply Ok (string result, params string [] headers)
		{
			return Json ("{\"status\":\"ok\",\"result\":" + result + "}", headers);
		}

		readonly HttpListener listener = new HttpListener ();
		readonly List<Request> requests = new List<Request> ();

		public StandInServer (Func<Request, Reply> answer)
		{
			Answer = answer;
			// Binding to port 0 makes the system pick a free port. The probe is stopped so
			// HttpListener can take that port.
			var probe = new TcpListener (IPAddress.Loopback, 0);
			probe.Start ();
			Address = "127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop ();
			listener.Prefixes.Add ("http://" + Address + "/");
			listener.Start ();
			Task.Run (Serve);
			// Points the session at this server until Dispose resets both settings.
			Session.UseDevServer = true;
			Session.LocalDevServerBaseUri = Address;
		}

		public string Address { get; private set; }
		public Func<Request, Reply> Answer { get; set; }

		/// <summary>
		/// Returns a copy under the lock because Serve adds requests from another thread.
		/// </summary>
		public IList<Request> Requests {
			get { lock (requests) { return requests.ToList (); } }
		}

		async Task Serve ()
		{
			// Handles one request at a time. GetContextAsync throws once Dispose closes the
			// listener, which ends the loop.
			while (true) {
				HttpListenerContext context;
				try {
					context = await listener.GetContextAsync ();
				} catch (Exception) {
					return;
				}
				string body;
				using (var reader = new System.IO.StreamReader (context.Request.InputStream, Encoding.UTF8)) {
					body = reader.ReadToEnd ();
				}
				// Parses the body as a URL-encoded form. Entries without a name come back under a
				// null key, which the dictionary cannot hold, so they are dropped.
				var form = System.Web.HttpUtility.ParseQueryString (body);
				var request = new Request {
					Path = context.Request.Url.AbsolutePath,
					Authorization = context.Request.Headers ["Authorization"],
					Form = form.AllKeys.Where (k => k != null).ToDictionary (k => k, k => form [k])
				};
				lock (requests) {
					requests.Add (request);
				}
				var reply = Answer (request);
				var bytes = Encoding.UTF8.GetBytes (reply.Body);
				context.Response.StatusCode = reply.Status;
				context.Response.ContentType = "application/json";
				// Reads headers as pairs. A trailing name without a value is ignored.
				for (int i = 0; i + 1 < reply.Headers.Length; i += 2) {
					context.Response.Headers [reply.Headers [i]] = reply.Headers [i + 1];
				}
				context.Response.ContentLength64 = bytes.Length;
				context.Response.OutputStream.Write (bytes, 0, bytes.Length);
				context.Response.Close ();
			}
		}

		public void Dispose ()
		{
			Session.UseDevServer = false;
			Session.LocalDevServerBaseUri = null;
			listener.Close ();
		}
	}
}
