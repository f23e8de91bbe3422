// Stand-in of the Selbevio web service: the OAuth2 token endpoint (/oauth2/token: password, facebook_token, refresh_token and
// client_credentials grants) and the API (/api/1/..., dispatched on the form field "method") over plain HTTP
// on 127.0.0.1. Accounts and catalogue come from a JSON data file; the tokens are its own, random, and each
// API call must carry a known, unexpired one (else 401). Answers use the service's envelope:
// {"status":"ok","result":...} or, for a failure, {"status":"error","code":"...","message":"..."}.
// The log (standard error) names every call.
//   Server PORT [DATA-FILE]
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Web;

namespace Server {

	static partial class Server {

		static readonly TimeSpan TokenLifetime = TimeSpan.FromHours (1);

		class Grant {
			public JsonObject User;
			public DateTime Expires;
		}

		static JsonObject data;
		static readonly ConcurrentDictionary<string, Grant> access_tokens = new ConcurrentDictionary<string, Grant> ();
		static readonly ConcurrentDictionary<string, JsonObject> refresh_tokens = new ConcurrentDictionary<string, JsonObject> ();
		// Devices registered per user key.
		static readonly ConcurrentDictionary<string, JsonObject> player_states = new ConcurrentDictionary<string, JsonObject> ();
		static readonly ConcurrentDictionary<string, ConcurrentDictionary<string, bool>> devices = new ConcurrentDictionary<string, ConcurrentDictionary<string, bool>> ();

		static int Main (string[] args)
		{
			if (args.Length < 1 || !int.TryParse (args [0], out int port)) {
				Console.Error.WriteLine ("usage: Server PORT [DATA-FILE]");
				return 2;
			}
			var file = args.Length > 1 ? args [1] : Path.Combine (AppContext.BaseDirectory, "data.json");
			data = JsonNode.Parse (File.ReadAllText (file)).AsObject ();

			var listener = new HttpListener ();
			listener.Prefixes.Add ("http://127.0.0.1:" + port + "/");
			listener.Start ();
			Console.Error.WriteLine ("Server: listening on 127.0.0.1:" + port + ", data " + file);
			while (true) {
				var context = listener.GetContext ();
				System.Threading.ThreadPool.QueueUserWorkItem (_ => Serve (context));
			}
		}

		static void Serve (HttpListenerContext context)
		{
			int status;
			string body;
			try {
				string text;
				using (var reader = new StreamReader (context.Request.InputStream, Encoding.UTF8)) {
					text = reader.ReadToEnd ();
				}
				var form = HttpUtility.ParseQueryString (text);
				var path = context.Request.Url.AbsolutePath;
				if (Route (context, form))
					return;
				if (path == "/oauth2/token") {
					(status, body) = Token (form);
				} else if (path.StartsWith ("/api/1/")) {
					(status, body) = Api (form, context.Request.Headers ["Authorization"]);
				} else {
					(status, body) = (400, Error (400, "no such address: " + path));
				}
				Echo (form, context.Request.Headers ["Authorization"], status, body);
				Console.Error.WriteLine ("Server: {0} {1} -> {2}", path, form ["method"] ?? form ["grant_type"], status);
			} catch (Exception e) {
				Console.Error.WriteLine ("Server: " + e);
				(status, body) = (500, Error (500, e.Message));
			}
			var bytes = Encoding.UTF8.GetBytes (body);
			context.Response.StatusCode = status;
			context.Response.ContentType = "application/json";
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write (bytes, 0, bytes.Length);
			context.Response.Close ();
		}

		static (int, string) Token (System.Collections.Specialized.NameValueCollection form)
		{
			JsonObject user;
			switch (form ["grant_type"]) {
			case "password":
				user = Users ().FirstOrDefault (u => String.Equals ((string) u ["email"], form ["username"], StringComparison.OrdinalIgnoreCase)
					|| (string) u ["username"] == form ["username"]);
				if (user == null || (string) user ["password"] != form ["password"])
					return (400, OAuthError ("invalid_grant", "incorrect username or password"));
				break;
			case "facebook_token":
				user = FacebookUser (form ["facebook_token"]);
				if (user == null)
					return (400, OAuthError ("facebook_user_not_found", "no account is joined to this Facebook login"));
				break;
			case "refresh_token":
				if (form ["refresh_token"] == null || !refresh_tokens.TryRemove (form ["refresh_token"], out user))
					return (400, OAuthError ("invalid_grant", "unknown refresh token"));
				break;
			case "client_credentials":
				// A token for the application itself (sign-up before any account): no user behind it.
				user = null;
				break;
			default:
				return (400, OAuthError ("unsupported_grant_type", "unsupported grant type: " + form ["grant_type"]));
			}
			var access = NewToken ();
			access_tokens [access] = new Grant { User = user, Expires = DateTime.UtcNow + TokenLifetime };
			var reply = new JsonObject {
				["access_token"] = access,
				["token_type"] = "bearer",
				["expires_in"] = (int) TokenLifetime.TotalSeconds
			};
			if (user != null) {
				var refresh = NewToken ();
				refresh_tokens [refresh] = user;
				reply ["refresh_token"] = refresh;
			}
			return (200, reply.ToJsonString ());
		}

		static (int, string) Api (System.Collections.Specialized.NameValueCollection form, string authorization)
		{
			const string bearer = "Bearer";
			var token = authorization != null && authorization.StartsWith (bearer) ? authorization.Substring (bearer.Length).Trim () : "";
			// A call with no token at all is refused as a signed-out caller's; a token this service
			// did not issue, or one past its time, is unauthorized.
			if (token.Length == 0)
				return (403, Error (403, form ["method"] + ": sign-in required"));
			if (!access_tokens.TryGetValue (token, out Grant grant) || grant.Expires < DateTime.UtcNow)
				return (401, Error (401, "unknown or expired access token"));

			var method = form ["method"];
			var user = grant.User;
			if (user == null && method != "get")
				return (401, Error (401, method + " needs a signed-in user"));
			switch (method) {
			case "currentUser":
				return Ok (CurrentUser (user));
			case "registerDevice":
				return RegisterDevice (user, form);
			case "updateDevice":
				return UpdateDevice (user, form);
			case "publishEvents":
				return PublishEvents (user, form);
			case "uploadEvents":
				return UploadEvents (user, form);
			case "getPlaybackInfo":
				return PlaybackInfo (user, form);
			case "getAdInfo":
				return AdInfo (user);
			case "pubsubInfo":
				return PubSubInfo (user);
			case "getLiveRadioStreamHistory":
				return LiveRadioStreamHistory (form);
			case "matchTrack":
				return MatchTrack (form);
			case "startLiveSession":
				return StartLiveSession (user, form);
			case "submitAppLog":
				// A crash or diagnostic log the app sends in: kept in this log.
				Console.Error.WriteLine ("Server: app log from {0} ({1}), {2} chars", (string) user ["key"], form ["appName"], (form ["log"] ?? "").Length);
				return Ok (new JsonObject { ["result"] = 0 });
			case "getClientDefaultSettings":
				return Ok (data ["clientDefaultSettings"].DeepClone ());
			case "getPriceAndIapInfo":
				return Ok (data ["prices"].DeepClone ());
			case "getPlaylists":
				var owned = new JsonArray ();
				foreach (var playlist in Objects ("p").Where (p => (string) p ["ownerKey"] == (string) user ["key"]))
					owned.Add (playlist.DeepClone ());
				return Ok (new JsonObject { ["owned"] = owned, ["collab"] = new JsonArray (), ["subscribed"] = new JsonArray () });
			case "getKeysInFavoritesAndSynced":
				return Ok (new JsonObject {
					["version"] = (int?) user ["libraryVersion"] ?? 0,
					["favoritesKeys"] = user ["favoritesKeys"]?.DeepClone () ?? new JsonArray (),
					["syncedKeys"] = user ["syncedKeys"]?.DeepClone () ?? new JsonArray ()
				});
			case "getPlayerState":
				return Ok (player_states.GetOrAdd ((string) user ["key"], k => new JsonObject {
					["playerState"] = new JsonObject { ["version"] = 0 },
					["queue"] = new JsonObject { ["version"] = 0, ["data"] = new JsonArray () }
				}).DeepClone ());
			case "savePlayerState":
				// The next version of the user's player state and queue, as the app sends them.
				var state = player_states.GetOrAdd ((string) user ["key"], k => new JsonObject ());
				lock (state) {
					var player_state = JsonNode.Parse (form ["player_state"] ?? "{}").AsObject ();
					var queue = JsonNode.Parse (form ["queue"] ?? "[]");
					player_state ["version"] = ((int?) state ["playerState"]?["version"] ?? 0) + 1;
					state ["playerState"] = player_state;
					state ["queue"] = new JsonObject { ["version"] = ((int?) state ["queue"]?["version"] ?? 0) + 1, ["data"] = queue is JsonArray ? queue : queue ["data"]?.DeepClone () };
					return Ok (new JsonObject { ["playerStateVersion"] = player_state ["version"].DeepClone (), ["queueVersion"] = state ["queue"]["version"].DeepClone () });
				}
			case "get":
				var keys = (form.GetValues ("keys") ?? new string [0]).SelectMany (k => k.Split (',')).Where (k => k.Length > 0);
				var result = new JsonObject ();
				foreach (var key in keys) {
					var found = Objects (null).FirstOrDefault (o => (string) o ["key"] == key);
					if (found != null)
						result [key] = found.DeepClone ();
				}
				return Ok (result);
			default:
				return (400, Error (400, "unknown method: " + method));
			}
		}

		// The account as the client sees it: the data file's fields but the password, and what this
		// service keeps (devices); the licence state is the data's.
		static JsonObject CurrentUser (JsonObject user)
		{
			var result = new JsonObject ();
			foreach (var field in user) {
				if (field.Key != "password")
					result [field.Key] = field.Value?.DeepClone ();
			}
			result ["type"] = "s";
			result ["name"] = (string) user ["firstName"] + " " + (string) user ["lastName"];
			result ["activeDevices"] = new JsonArray ();
			result ["prefs"] ??= new JsonObject ();
			result ["features"] ??= new JsonObject ();
			return result;
		}

		static IEnumerable<JsonNode> Objects (string type)
		{
			return data ["objects"].AsArray ().Where (o => type == null || (string) o ["type"] == type);
		}

		static IEnumerable<JsonObject> Users ()
		{
			return data ["users"].AsArray ().Select (u => u.AsObject ());
		}

		static string NewToken ()
		{
			return Convert.ToHexString (RandomNumberGenerator.GetBytes (24)).ToLowerInvariant ();
		}

		static (int, string) Ok (JsonNode result)
		{
			return (200, new JsonObject { ["status"] = "ok", ["result"] = result }.ToJsonString ());
		}

		static string Error (int code, string message)
		{
			return new JsonObject { ["status"] = "error", ["code"] = code.ToString (), ["message"] = message }.ToJsonString ();
		}

		static string OAuthError (string error, string description)
		{
			return new JsonObject { ["error"] = error, ["error_description"] = description }.ToJsonString ();
		}
	}
}
