// Stand-in of the Selbevio web service (part): device keys and what is encrypted with them. registerDevice
// reads the key a device made (its payload is the app's CryptoHelper encryption, under the SHA-256 of the
// app's client secret as the token endpoint received it, of the user key's UTF-8 bytes and then the device
// key); getPlaybackInfo hands back the stream address encrypted with that key, with the track's playback
// key (a 16-byte AES key, itself encrypted with the device key) that decrypts a downloaded file;
// uploadEvents is decrypted with it. The cipher is CryptoHelper's layout: a random 16-byte IV, then AES in
// counter mode (a big-endian counter from the IV, one block per counter value). Also the facebook_token
// grant's user and OAuth 1.0a for third-party apps (request_token, authorize_token, access_token).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Web;

namespace Server {

	static partial class Server {

		// Client secrets the token endpoint has seen; registerDevice's payload decrypts under one of them.
		static readonly ConcurrentDictionary<string, bool> client_secrets = new ConcurrentDictionary<string, bool> ();
		// The tracks each ad account was given since its last ad.
		static readonly ConcurrentDictionary<string, int> tracks_since_ad = new ConcurrentDictionary<string, int> ();
		// The key each device registered, by user key and device id ("s1/GUID").
		static readonly ConcurrentDictionary<string, byte []> device_keys = new ConcurrentDictionary<string, byte []> ();
		// What updateDevice last said of each device.
		static readonly ConcurrentDictionary<string, JsonObject> device_info = new ConcurrentDictionary<string, JsonObject> ();
		// OAuth 1.0a: request tokens (secret, consumer key, callback, the user once authorized, verifier) and access
		// tokens (of a user, or with none of Twitter's sign-in, Twitter.cs).
		class RequestToken {
			public string Secret, Consumer, Callback, Verifier;
			public JsonObject User;
		}
		static readonly ConcurrentDictionary<string, RequestToken> request_tokens = new ConcurrentDictionary<string, RequestToken> ();
		static readonly ConcurrentDictionary<string, JsonObject> oauth1_tokens = new ConcurrentDictionary<string, JsonObject> ();

		const int PlaybackKeyVersion = 1;

		static (int, string) RegisterDevice (JsonObject user, NameValueCollection form)
		{
			var device = form ["deviceId"];
			if (String.IsNullOrEmpty (device) || String.IsNullOrEmpty (form ["base64Data"]))
				return (400, Error (400, "registerDevice: deviceId and base64Data are needed"));
			var payload = Convert.FromBase64String (form ["base64Data"]);
			var prefix = Encoding.UTF8.GetBytes ((string) user ["key"]);
			foreach (var secret in client_secrets.Keys) {
				var plain = Decrypt (SHA256.HashData (Encoding.UTF8.GetBytes (secret)), payload);
				var key = plain.Skip (prefix.Length).ToArray ();
				if (plain.Take (prefix.Length).SequenceEqual (prefix) && (key.Length == 16 || key.Length == 24 || key.Length == 32)) {
					device_keys [(string) user ["key"] + "/" + device] = key;
					devices.GetOrAdd ((string) user ["key"], k => new ConcurrentDictionary<string, bool> ()) [device] = true;
					Console.Error.WriteLine ("Server: device {0} of {1} registered a {2}-byte key", device, (string) user ["key"], key.Length);
					return Ok (JsonValue.Create (true));
				}
			}
			return (400, Error (400, "registerDevice: the payload is not this user's key under the app's client secret"));
		}

		static (int, string) UpdateDevice (JsonObject user, NameValueCollection form)
		{
			var info = new JsonObject ();
			foreach (var name in new [] { "device_id", "app_id", "app_version", "brand", "system_model", "system_version", "system_extended" })
				info [name] = form [name];
			device_info [(string) user ["key"] + "/" + form ["device_id"]] = info;
			return Ok (new JsonObject { ["success"] = true });
		}

		static byte [] DeviceKey (JsonObject user, string device)
		{
			device_keys.TryGetValue ((string) user ["key"] + "/" + device, out byte [] key);
			return key;
		}

		// The 16-byte AES key a track's downloaded file is encrypted with (counter mode, zero IV).
		static byte [] TrackPlaybackKey (string track)
		{
			return SHA256.HashData (Encoding.UTF8.GetBytes ("playback-key/" + PlaybackKeyVersion + "/" + track)).Take (16).ToArray ();
		}

		static (int, string) PlaybackInfo (JsonObject user, NameValueCollection form)
		{
			var track = Objects ("t").FirstOrDefault (t => (string) t ["key"] == form ["key"]);
			if (track == null)
				return (400, Error (400, "getPlaybackInfo: no such track: " + form ["key"]));
			if ((bool?) user ["highAdDebt"] == true)
				return (484, Error (484, "Too many ads were skipped; listen to an ad first"));
			var key = DeviceKey (user, form ["deviceId"]);
			if (key == null)
				return (400, Error (400, "getPlaybackInfo: device " + form ["deviceId"] + " has not registered a key"));

			var result = track.DeepClone ().AsObject ();
			var types = (form ["type"] ?? "").Split (',');
			result ["streamType"] = "mp3";
			result ["format"] = types.FirstOrDefault (t => t.StartsWith ("mp3-")) ?? "mp3-low";
			if ((bool?) track ["canStream"] == false) {
				result ["serror"] = "This track is not available for streaming";
				return Ok (result);
			}
			// Without streaming access only a station plays (the source is no album, playlist, artist or track).
			var access = (string) CurrentAccess (user)?["subscriptionAccessType"];
			var source = Find (form ["sourceKey"]);
			if ((access == null || access == "freeRadio") && (form ["sourceKey"] == null || source != null && new [] { "t", "a", "al", "p", "r", "rl" }.Contains ((string) source ["type"]))) {
				result ["serror"] = "On-demand listening needs a subscription";
				return Ok (result);
			}
			var encrypted = String.Equals (form ["encrypted"], "true", StringComparison.OrdinalIgnoreCase);
			var url = BaseUrl + "/audio/" + Uri.EscapeDataString ((string) track ["key"]) + ".mp3" + (encrypted ? "?enc=1" : "");
			result ["surl"] = Convert.ToBase64String (Encrypt (key, Encoding.UTF8.GetBytes (url)));
			result ["keyVersion"] = PlaybackKeyVersion;
			result ["playbackKey"] = Convert.ToBase64String (Encrypt (key, TrackPlaybackKey ((string) track ["key"])));
			// An ad account gets an ad with its first track, then every few tracks ("freeRadioTracksPerAd" in
			// the data), not after each.
			var per_ad = (int?) data ["freeRadioTracksPerAd"] ?? 3;
			var played = access == "freeRadio" || access == "adSupported" ? tracks_since_ad.AddOrUpdate ((string) user ["key"], per_ad, (k, n) => n + 1) : 0;
			result ["shouldGetAd"] = played >= per_ad;
			if ((bool) result ["shouldGetAd"])
				tracks_since_ad [(string) user ["key"]] = 0;
			return Ok (result);
		}

		static (int, string) UploadEvents (JsonObject user, NameValueCollection form)
		{
			var key = DeviceKey (user, form ["deviceid"]);
			if (key == null || String.IsNullOrEmpty (form ["event_data"]))
				return (400, Error (400, "uploadEvents: an unregistered device or no event_data"));
			var events = JsonNode.Parse (Encoding.UTF8.GetString (Decrypt (key, Convert.FromBase64String (form ["event_data"])))).AsArray ();
			foreach (var e in events)
				Record ((string) user ["key"], "uploadEvents", e);
			return Ok (new JsonObject { ["success"] = true });
		}

		static (int, string) PublishEvents (JsonObject user, NameValueCollection form)
		{
			foreach (var e in JsonNode.Parse (form ["events"] ?? "[]").AsArray ())
				Record ((string) user ["key"], "publishEvents", e);
			return Ok (JsonValue.Create (true));
		}

		// The facebook_token grant's account: the user whose facebookToken the login gave, or whose facebookId
		// is the Facebook account the token names.
		static JsonObject FacebookUser (string token)
		{
			var account = FacebookAccount (token);
			return String.IsNullOrEmpty (token) ? null : Users ().FirstOrDefault (u => (string) u ["facebookToken"] == token || (string) u ["facebookId"] == token
				|| (account != null && String.Equals ((string) u ["facebookId"], account, StringComparison.OrdinalIgnoreCase)));
		}

		// The Facebook account (its e-mail) a token of Facebook's login screen names ("fb." + the e-mail in
		// base64url + "." + hex), as Facebook's servers would tell for a real token; null for another token.
		internal static string FacebookAccount (string token)
		{
			var parts = (token ?? "").Split ('.');
			if (parts.Length != 3 || parts [0] != "fb")
				return null;
			try {
				var name = parts [1].Replace ('-', '+').Replace ('_', '/');
				return Encoding.UTF8.GetString (Convert.FromBase64String (name.PadRight (name.Length + (4 - name.Length % 4) % 4, '=')));
			} catch (FormatException) {
				return null;
			}
		}

		// OAuth 1.0a for a third-party app: /oauth/request_token, /oauth/authorize_token (the user's email
		// and password approve a request token: JSON {"oauth_verifier"}), /oauth/access_token (the verified
		// request token becomes an access token). Tokens come back form-encoded.
		static (int, string, string) OAuth1 (string path, NameValueCollection form)
		{
			const string form_type = "application/x-www-form-urlencoded";
			switch (path) {
			case "/oauth/request_token":
				if (String.IsNullOrEmpty (form ["oauth_consumer_key"]))
					return (401, form_type, "oauth_problem=consumer_key_rejected");
				var request = new RequestToken { Secret = NewToken (), Consumer = form ["oauth_consumer_key"], Callback = form ["oauth_callback"] };
				var token = NewToken ();
				request_tokens [token] = request;
				return (200, form_type, "oauth_token=" + token + "&oauth_token_secret=" + request.Secret + "&oauth_callback_confirmed=true");
			case "/oauth/authorize_token":
				var user = Users ().FirstOrDefault (u => String.Equals ((string) u ["email"], form ["email"], StringComparison.OrdinalIgnoreCase));
				if (form ["request_token"] == null || !request_tokens.TryGetValue (form ["request_token"], out request))
					return (400, "application/json", OAuthError ("invalid_request", "unknown request token"));
				if (user == null || (string) user ["password"] != form ["password"])
					return (401, "application/json", OAuthError ("invalid_grant", "incorrect username or password"));
				request.User = user;
				request.Verifier = NewToken ().Substring (0, 8);
				return (200, "application/json", new JsonObject { ["oauth_verifier"] = request.Verifier }.ToJsonString ());
			case "/oauth/access_token":
				if (form ["oauth_token"] == null || !request_tokens.TryGetValue (form ["oauth_token"], out request)
					|| request.Verifier == null || request.Verifier != form ["oauth_verifier"] || request.Consumer != form ["oauth_consumer_key"])
					return (401, form_type, "oauth_problem=token_rejected");
				request_tokens.TryRemove (form ["oauth_token"], out _);
				token = NewToken ();
				oauth1_tokens [token] = request.User;
				Console.Error.WriteLine ("Server: {0} granted {1} an access token", (string) request.User? ["key"] ?? "Twitter", request.Consumer);
				return (200, form_type, "oauth_token=" + token + "&oauth_token_secret=" + NewToken ());
			default:
				return (404, "application/json", Error (404, "no such address: " + path));
			}
		}

		static byte [] Encrypt (byte [] key, byte [] data)
		{
			var iv = RandomNumberGenerator.GetBytes (16);
			return iv.Concat (Ctr (key, iv, data, 0)).ToArray ();
		}

		static byte [] Decrypt (byte [] key, byte [] data)
		{
			if (data.Length < 16)
				throw new CryptographicException ("Encrypted data too short");
			return Ctr (key, data.Take (16).ToArray (), data, 16);
		}

		// AES in counter mode from the given IV: the same pass encrypts and decrypts.
		static byte [] Ctr (byte [] key, byte [] iv, byte [] data, int offset)
		{
			using var aes = Aes.Create ();
			aes.Key = key;
			var counter = (byte []) iv.Clone ();
			var block = new byte [16];
			var result = new byte [data.Length - offset];
			for (int i = 0; i < result.Length; i++) {
				if (i % 16 == 0) {
					aes.EncryptEcb (counter, block, PaddingMode.None);
					for (int j = counter.Length - 1; j >= 0 && ++counter [j] == 0; j--) {
					}
				}
				result [i] = (byte) (data [offset + i] ^ block [i % 16]);
			}
			return result;
		}
	}
}
