// Stand-in of the Selbevio web service: the OAuth2 token endpoint (/oauth2/token: password, facebook_token, refresh_token and
// client_credentials grants) and the API (/api/1/..., dispatched on the form field "method") over plain HTTP
// on 127.0.0.1. Accounts and catalogue come from a JSON data file; the tokens are its own, random, and each
// API call must carry a known, unexpired one (else 401). Answers use the service's envelope:
// {"status":"ok","result":...} or, for a failure, {"status":"error","code":"...","message":"..."}.
// Every answer is computed from the data, and what the app changes is kept in it while the server runs;
// a path in an answer ("/images/...") is given as a URL on the address the request reached. POST
// /admin/set (field, value as JSON) sets a top-level field of the data: "maintenance" ({"mode":
// "scheduled"|"unscheduled", "expectedCompletion":...}, or null) puts every API answer in maintenance,
// "inviteAllowed" says whether sign-up is open where the caller is, "audioDelay" (ms) slows each audio answer. POST /admin/revoke (email) revokes
// that account's tokens.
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
				// An upload's fields come as the text parts of a multipart body; its method, in the path.
				var boundary = (context.Request.ContentType ?? "").Split ("boundary=");
				if (boundary.Length > 1) {
					form = HttpUtility.ParseQueryString ("");
					foreach (var part in text.Split ("--" + boundary [1].Trim ('"'))) {
						var field = System.Text.RegularExpressions.Regex.Match (part, "name=\"([^\"]*)\"(;[^\r\n]*)?\r?\n(\r?\n)([^\r\n]*)");
						if (field.Success && !field.Groups [2].Value.Contains ("filename"))
							form [field.Groups [1].Value] = field.Groups [4].Value;
					}
				}
				form ["method"] ??= path.StartsWith ("/api/1/") && path.Length > 7 ? path.Substring (7) : null;
				host = context.Request.Headers ["Host"] ?? context.Request.Url.Authority;
				if (Route (context, form))
					return;
				if (path == "/oauth2/token") {
					(status, body) = Token (form);
				} else if (path.StartsWith ("/api/1/")) {
					var maintenance = data ["maintenance"] as JsonObject;
					if (maintenance == null) {
						(status, body) = Api (form, context.Request.Headers ["Authorization"]);
					} else {
						context.Response.Headers ["X-Maintenance-Mode"] = (string) maintenance ["mode"];
						context.Response.Headers ["X-Maintenance-Expected-Completion"] = (string) maintenance ["expectedCompletion"] ?? "";
						// Not 503: the app's HTTP client retries that after a blocking wait.
						(status, body) = (400, Error (503, "down for maintenance"));
					}
				} else if (path == "/admin/revoke") {
					// Every token of the account with this e-mail is revoked, as its owner or the
					// service may do: its next call is unauthorized.
					foreach (var grant in access_tokens.Where (g => (string) g.Value.User?["email"] == form ["email"]).ToList ())
						access_tokens.TryRemove (grant.Key, out _);
					foreach (var grant in refresh_tokens.Where (g => (string) g.Value ["email"] == form ["email"]).ToList ())
						refresh_tokens.TryRemove (grant.Key, out _);
					(status, body) = (200, Ok (JsonValue.Create (true)).Item2);
				} else if (path == "/admin/set") {
					lock (data)
						data [form ["field"]] = JsonNode.Parse (form ["value"] ?? "null");
					(status, body) = (200, Ok (data [form ["field"]]?.DeepClone ()).Item2);
				} else {
					(status, body) = (400, Error (400, "no such address: " + path));
				}
				Echo (form, context.Request.Headers ["Authorization"], status, body);
				Console.Error.WriteLine ("Server: {0} {1} -> {2}", path, form ["method"] ?? form ["grant_type"], status);
			} catch (HttpListenerException e) {
				// The caller went away while it was answered (a download cancelled): no one to tell.
				Console.Error.WriteLine ("Server: " + context.Request.Url.AbsolutePath + ": " + e.Message);
				return;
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
				lock (data)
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
			// The app's own token is good but is no user's: a user's method is forbidden to it.
			if (user == null && !AppMethods.Contains (method))
				return (403, Error (403, method + " needs a signed-in user"));
			// An account that owes more ads than the data allows gets no stream until it has heard them.
			if (method == "getPlaybackInfo" && (int?) user ["adDebt"] > ((int?) data ["adDebtLimit"] ?? int.MaxValue))
				return (484, Error (484, "high ad debt"));
			me = user;
			request = form;
			lock (data)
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
			case "getPlayerState":
				var saved = player_states.GetOrAdd ((string) user ["key"], k => new JsonObject {
					["playerState"] = new JsonObject { ["version"] = 0 },
					["queue"] = new JsonObject { ["version"] = 0, ["data"] = new JsonArray () }
				});
				lock (saved) {
					var answer = saved.DeepClone ().AsObject ();
					ExpandSaved (answer ["playerState"] as JsonObject, "currentSource");
					ExpandSaved (answer ["playerState"] as JsonObject, "station");
					return Ok (answer);
				}
			case "savePlayerState":
				// The next version of the user's player state and queue, as the app sends them.
				var state = player_states.GetOrAdd ((string) user ["key"], k => new JsonObject ());
				lock (state) {
					var player_state = JsonNode.Parse (form ["player_state"] ?? "{}").AsObject ();
					var queue = JsonNode.Parse (form ["queue"] ?? "[]");
					player_state ["version"] = ((int?) state ["playerState"]?["version"] ?? 0) + 1;
					state ["playerState"] = player_state;
					// The app sends its queue only when it changed: without one the saved queue stays.
					if (form ["queue"] != null || state ["queue"] == null)
						state ["queue"] = new JsonObject { ["version"] = ((int?) state ["queue"]?["version"] ?? 0) + 1, ["data"] = queue is JsonArray ? queue : queue ["data"]?.DeepClone () };
					return Ok (new JsonObject { ["playerStateVersion"] = player_state ["version"].DeepClone (), ["queueVersion"] = state ["queue"]["version"].DeepClone () });
				}
			case "get": return Get ();
			case "getObjectFromUrl": return GetObjectFromUrl ();
			case "getAlbumsForArtist": return GetAlbumsForArtist ();
			case "getTracksForArtist": return GetTracksForArtist ();
			case "getRelatedArtists": return ArtistKeys ("relatedArtists");
			case "getInfluentialArtists": return ArtistKeys ("influentialArtists");
			case "getInfluencedArtists": return ArtistKeys ("influencedArtists");
			case "getAlbumsForLabel": return GetAlbumsForLabel ();
			case "getArtistsForLabel": return GetArtistsForLabel ();
			case "getTopCharts": return GetTopCharts ();
			case "getNewReleasesStationAndAlbums": return GetNewReleasesStationAndAlbums ();
			case "getHeavyRotation": return GetHeavyRotation ();
			case "getKeepListening": return GetKeepListening ();
			case "getRecommendations": return GetRecommendations ();
			case "getMusicFeed": return GetMusicFeed ();
			case "getInitialMusicFeed": return GetInitialMusicFeed ();
			case "getTopics": return Ok (Page (Objects ("tpc")));
			case "getPlaylistsContainingAlbum": return GetPlaylistsContainingAlbum ();
			// The artists' stations: the app starts the one picked.
			case "getOnboardingArtistSuggestions": return Ok (Page (Objects ("rr")));
			case "getOnboardingStationSuggestions": return Ok (Page (Objects ("gr")));
			case "search": return Search ();
			case "searchSuggestions": return Search ();
			case "getRecentConsumers": return GetRecentConsumers ();
			case "getPlayHistory": return GetPlayHistory ();
			case "getStations": return GetStations ();
			case "getFriendAndTastemakerStations": return GetFriendAndTastemakerStations ();
			case "getGenreStations": return GetGenreStations ();
			case "generateStation": return GenerateStation ();
			case "steerStation": return SteerStation ();
			case "voteForTrackOnStation": return Vote ("station_key", "track_key");
			case "voteForItemOnStation": return Vote ("stationKey", "itemKey");
			case "getAlbumsInCollection": return GetAlbumsInCollection ();
			case "getArtistsInCollection": return GetArtistsInCollection ();
			case "getCollectionAlbumKeys": return GetCollectionAlbumKeys ();
			case "getFavorites": return GetFavorites ();
			case "getFavoritesByArtist": return GetFavoritesByArtist ();
			case "getFavoritesTypes": return GetFavoritesTypes ();
			case "getArtistsFromFavoriteTracks": return GetArtistsFromFavoriteTracks ();
			case "addToFavorites": return ChangeSet ("favorites", true);
			case "removeFromFavorites": return ChangeSet ("favorites", false);
			case "addToSynced": return ChangeSet ("synced", true);
			case "removeFromSynced": return ChangeSet ("synced", false);
			case "resetSetType": return ResetSetType ();
			case "addToLimitedDownloads": return AddToLimitedDownloads ();
			case "getKeysInFavoritesAndSynced": return GetKeysInFavoritesAndSynced ();
			case "getKeysInSetTypes": return GetKeysInSetTypes ();
			case "getKeysInSetType": return GetKeysInSetType ();
			case "getKeysForOfflineSync": return GetKeysForOfflineSync ();
			case "getSetContentsWithMetadata": return GetSetContentsWithMetadata ();
			case "getPlaylists": return GetPlaylists ();
			case "getUserPlaylists": return GetUserPlaylists ();
			case "createPlaylist": return CreatePlaylist ();
			case "addToPlaylist": return AddToPlaylist ();
			case "removeFromPlaylist": return RemoveFromPlaylist ();
			case "setPlaylistOrder": return SetPlaylistOrder ();
			case "setPlaylistFields": return SetPlaylistFields ();
			case "setPlaylistCollaborationMode": return SetPlaylistField ("collaborationMode", "mode");
			case "setPlaylistPublished": return SetPlaylistField ("isPublished", "published");
			case "setPlaylistArtwork": return SetPicture (Editable (Param ("playlist")));
			case "deletePlaylist": return DeletePlaylist ();
			case "addFriend": return Follow (true);
			case "removeFriend": return Follow (false);
			case "userFollowers": return UserFollowers ();
			case "userFollowing": return UserFollowing ();
			case "getFollowSuggestions": return GetFollowSuggestions ();
			case "searchFollowers": return SearchFollowers ();
			case "getActivityStream": return GetActivityStream ();
			case "createComment": return CreateComment ();
			case "like": return Like (true);
			case "unlike": return Like (false);
			case "shareItem": return ShareItem ();
			case "createArtistAffiliateLink": return CreateArtistAffiliateLink ();
			case "getNotifications": return GetNotifications ();
			case "getDeviceNotificationSettings": return GetDeviceNotificationSettings ();
			case "updateDeviceNotificationSettings": return UpdateDeviceNotificationSettings ();
			case "setUserInfo": return SetUserInfo ();
			case "changeEmail": return ChangeEmail ();
			case "changePassword": return ChangePassword ();
			case "savePref": return SavePref ();
			case "setUserTOSVersion": return SetUserTOSVersion ();
			case "checkEmailAddress": return CheckEmailAddress ();
			case "checkInviteAllowed": return Ok (new JsonObject { ["allowed"] = (bool?) data ["inviteAllowed"] ?? true });
			case "letMeKnowWhenSelbevioIsAvailable": return LetMeKnow ();
			case "signUp": return SignUp ();
			case "setUserPicture": return SetPicture (me);
			case "importUserPicture": return SetPicture (me);
			case "connectFacebook": return Connect ("hasFacebook");
			case "connectTwitter": return Connect ("hasTwitter");
			case "applicationMetadata": return ApplicationMetadata ();
			case "updateActivePlayer": return UpdateActivePlayer ();
			case "generateMobileSubscribeLink": return Ok (new JsonObject { ["url"] = "/account/subscribe/?type=" + Uri.EscapeDataString (Param ("subscriptionType") ?? "unlimited") });
			case "createMobileTrial": return NotGranted ();
			case "applyRedemptionCode": return NotGranted ();
			case "setCarrierSubscription": return NotGranted ();
			default:
				return (400, Error (400, "unknown method: " + method));
			}
		}

		// The account as the client sees it: the data file's fields but the password and what the server
		// keeps to itself, with its counts and registered devices; the licence state is the data's.
		static JsonObject CurrentUser (JsonObject user)
		{
			var result = Expand (user);
			result ["email"] = user ["email"]?.DeepClone ();
			result ["activeDevices"] = Array (devices.TryGetValue ((string) user ["key"], out var registered) ? registered.Keys : new string [0]);
			result ["prefs"] ??= new JsonObject ();
			result ["features"] ??= new JsonObject ();
			result ["libraryVersion"] = (int?) user ["libraryVersion"] ?? 0;
			if (result ["streamingAccess"] is JsonObject access)
				access ["current"] = CurrentAccess (user)?.DeepClone ();
			// A takeover the app saved as seen (its takeoversSeen pref) is not offered again.
			if (List (result ["prefs"] as JsonObject, "takeoversSeen").Contains ((string) user ["mobileTakeover"]))
				result.Remove ("mobileTakeover");
			if (IsPlus (user))
				result ["limitedDownloadsKey"] = "ld-" + (string) user ["key"];
			return result;
		}

		// The access an account has now: the data's, but a trial past its end date is over (free radio).
		static JsonNode CurrentAccess (JsonObject user)
		{
			var current = user? ["streamingAccess"]?["current"];
			if ((string) current? ["subscriptionAccessType"] == "trial" && current ["endDate"] != null && DateTime.Parse ((string) current ["endDate"]).ToUniversalTime () < DateTime.UtcNow)
				return new JsonObject { ["subscriptionAccessType"] = "freeRadio", ["subscriptionType"] = 0 };
			return current;
		}

		// The objects of one type code (all with null); accounts are objects of type "s".
		static IEnumerable<JsonObject> Objects (string type)
		{
			return data ["objects"].AsArray ().Concat (data ["users"].AsArray ()).Select (o => o.AsObject ())
				.Where (o => type == null || (string) o ["type"] == type);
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
			return (200, new JsonObject { ["status"] = "ok", ["result"] = OnThisServer (result) }.ToJsonString ());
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
