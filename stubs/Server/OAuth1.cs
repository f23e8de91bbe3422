// Stand-in of the Selbevio web service, part two: the OAuth 1.0a endpoints by which a signed-in user lets
// another app act for them (/oauth/request_token, /oauth/authorize_token, /oauth/access_token), and the
// API's applicationMetadata. The apps are the data file's "applications" (key, secret, name). Every
// token request must be signed (HMAC-SHA1) with the app's secret and the request token's, else 401.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace Server {

	static partial class Server {

		class RequestToken {
			public string App;
			public string Secret;
			public string Verifier;
			public JsonObject User;
		}

		static readonly ConcurrentDictionary<string, RequestToken> request_tokens = new ConcurrentDictionary<string, RequestToken> ();

		static JsonObject Application (string key)
		{
			return (data ["applications"]?.AsArray () ?? new JsonArray ()).Select (a => a.AsObject ()).FirstOrDefault (a => (string) a ["key"] == key);
		}

		static (int, string) OAuth1 (Uri url, NameValueCollection form)
		{
			var app = Application (form ["oauth_consumer_key"]);
			if (app == null)
				return (401, "oauth_problem=consumer_key_unknown");
			RequestToken token = null;
			if (form ["oauth_token"] != null && (!request_tokens.TryGetValue (form ["oauth_token"], out token) || token.App != (string) app ["key"]))
				return (401, "oauth_problem=token_rejected");
			if (form ["oauth_signature"] != Signature (url, form, (string) app ["secret"], token?.Secret))
				return (401, "oauth_problem=signature_invalid");

			switch (url.AbsolutePath) {
			case "/oauth/request_token":
				var new_token = NewToken ();
				request_tokens [new_token] = new RequestToken { App = (string) app ["key"], Secret = NewToken () };
				return (200, FormBody ("oauth_token", new_token, "oauth_token_secret", request_tokens [new_token].Secret, "oauth_callback_confirmed", "true"));
			case "/oauth/authorize_token":
				// The user's own e-mail and password approve the request token; the verifier goes back.
				var user = Users ().FirstOrDefault (u => String.Equals ((string) u ["email"], form ["email"], StringComparison.OrdinalIgnoreCase));
				if (user == null || (string) user ["password"] != form ["password"])
					return (401, Error (401, "incorrect e-mail or password"));
				if (form ["request_token"] == null || !request_tokens.TryGetValue (form ["request_token"], out RequestToken approved))
					return (400, Error (400, "unknown request token"));
				approved.User = user;
				approved.Verifier = NewToken ();
				return (200, new JsonObject { ["oauth_verifier"] = approved.Verifier }.ToJsonString ());
			case "/oauth/access_token":
				if (token == null || token.Verifier == null || token.Verifier != form ["oauth_verifier"] || !request_tokens.TryRemove (form ["oauth_token"], out _))
					return (401, "oauth_problem=verifier_invalid");
				Console.Error.WriteLine ("Server: {0} may act for {1}", (string) app ["name"], (string) token.User ["key"]);
				return (200, FormBody ("oauth_token", NewToken (), "oauth_token_secret", NewToken ()));
			default:
				return (400, Error (400, "no such address: " + url.AbsolutePath));
			}
		}

		static (int, string) ApplicationMetadata (NameValueCollection form)
		{
			var app = Application (form ["consumer_key"]);
			if (app == null)
				return (400, Error (400, "applicationMetadata: unknown application"));
			return Ok (new JsonObject { ["name"] = (string) app ["name"] });
		}

		// OAuth 1.0a HMAC-SHA1: the method, the address and the sorted, encoded parameters but the
		// signature, keyed by the app's and the token's secrets.
		static string Signature (Uri url, NameValueCollection form, string app_secret, string token_secret)
		{
			var pairs = new List<string> ();
			foreach (var query in new [] { form, System.Web.HttpUtility.ParseQueryString (url.Query) }) {
				foreach (string key in query.AllKeys) {
					if (key == null || key == "oauth_signature")
						continue;
					foreach (var value in query.GetValues (key))
						pairs.Add (Uri.EscapeDataString (key) + "=" + Uri.EscapeDataString (value ?? ""));
				}
			}
			pairs.Sort (StringComparer.Ordinal);
			var address = url.GetComponents (UriComponents.SchemeAndServer | UriComponents.Path, UriFormat.UriEscaped);
			var text = "POST&" + Uri.EscapeDataString (address) + "&" + Uri.EscapeDataString (String.Join ("&", pairs));
			using (var hmac = new HMACSHA1 (Encoding.UTF8.GetBytes (Uri.EscapeDataString (app_secret) + "&" + Uri.EscapeDataString (token_secret ?? "")))) {
				return Convert.ToBase64String (hmac.ComputeHash (Encoding.UTF8.GetBytes (text)));
			}
		}

		static string FormBody (params string [] pairs)
		{
			var parts = new List<string> ();
			for (int i = 0; i < pairs.Length; i += 2)
				parts.Add (Uri.EscapeDataString (pairs [i]) + "=" + Uri.EscapeDataString (pairs [i + 1]));
			return String.Join ("&", parts);
		}
	}
}
