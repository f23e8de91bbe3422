/*
 * Copies the caller's parameters, adds the oauth_* fields and computes an HMAC-SHA1 over a base
 * string. That string joins the upper-cased method, the URI without its query and the sorted,
 * encoded parameters; the result is added as oauth_signature.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Hyena.Net.OAuth
{
	/// <summary>
	/// Signs a request the OAuth 1.0a way (HMAC-SHA1): the parameters come back with the oauth_*
	/// fields and oauth_signature added.
	/// </summary>
	public class OAuth1aDriver
	{
		public OAuth1aDriver ()
		{
		}

		public QueryParameters PackageRequest (Uri uri, string method, QueryParameters parameters, OAuth1aCredentials credentials)
		{
			// Whole seconds since the Unix epoch, shifted by credentials.TimeOffset; a positive
			// offset moves the timestamp ahead of the local clock.
			var timestamp = (long)(DateTime.UtcNow + credentials.TimeOffset - new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
			var nonce = new byte [16];
			RandomNumberGenerator.Fill (nonce);

			var signed = new QueryParameters ();
			foreach (var pair in parameters.Pairs) {
				signed.Add (pair.Key, pair.Value);
			}
			signed.Add ("oauth_consumer_key", credentials.ClientId);
			// The 16 random bytes become 32 lowercase hex characters.
			signed.Add ("oauth_nonce", BitConverter.ToString (nonce).Replace ("-", String.Empty).ToLowerInvariant ());
			signed.Add ("oauth_signature_method", "HMAC-SHA1");
			signed.Add ("oauth_timestamp", timestamp.ToString (CultureInfo.InvariantCulture));
			signed.Add ("oauth_version", "1.0");
			if (!String.IsNullOrEmpty (credentials.Token)) {
				signed.Add ("oauth_token", credentials.Token);
			}
			if (!String.IsNullOrEmpty (credentials.CallbackVerifier)) {
				signed.Add ("oauth_verifier", credentials.CallbackVerifier);
			}

			// The signature covers the body parameters and those of the URI's query, sorted by
			// key and then value.
			var all = signed.Pairs.Concat (HttpUtilities.ParseQueryString (uri.Query))
				.Select (pair => HttpUtilities.UrlEncode (pair.Key) + "=" + HttpUtilities.UrlEncode (pair.Value ?? String.Empty))
				.OrderBy (pair => pair, StringComparer.Ordinal);
			// Keeps the scheme, host, any non-default port and the path; the query is left out
			// because its parameters are already in the sorted list.
			var base_uri = uri.GetComponents (UriComponents.SchemeAndServer | UriComponents.Path, UriFormat.UriEscaped);
			var base_string = String.Join ("&", method.ToUpperInvariant (), HttpUtilities.UrlEncode (base_uri),
				HttpUtilities.UrlEncode (String.Join ("&", all)));
			// Both secrets are encoded and joined by '&' even when empty, so with no token secret
			// the key ends in "&".
			var key = HttpUtilities.UrlEncode (credentials.ClientSecret ?? String.Empty) + "&" +
				HttpUtilities.UrlEncode (credentials.TokenSecret ?? String.Empty);

			using (var hmac = new HMACSHA1 (Encoding.UTF8.GetBytes (key))) {
				// Added only after hashing, so the signature is not part of the string it signs.
				signed.Add ("oauth_signature", Convert.ToBase64String (hmac.ComputeHash (Encoding.UTF8.GetBytes (base_string))));
			}
			return signed;
		}
	}
}
