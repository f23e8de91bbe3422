/*
 * Holds OAuth 2.0 client credentials and bearer tokens. FinishAuthorization parses a JSON token
 * response into an access token, a refresh token and an expiry time. AuthorizeHttpRequestState and
 * AuthorizeWebClient then add a "Bearer" Authorization header, using AccessToken or, if that is
 * null, TemporaryClientAccessToken. The tokens are persisted as a colon-joined string through
 * GetAuthorizationString and SetAuthorizationString. The callback verifier and callback URI
 * members always throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Hyena.Json;

namespace Hyena.Net.OAuth
{
	public class OAuth2Credentials : IOAuthCredentials
	{
		const String TAG = "OAuth2Credentials";

		public OAuth2Credentials ()
		{
		}

		public string ClientId { get; set; }
		public string ClientSecret { get; set; }
		public string CallbackVerifier { get { throw new NotSupportedException (); } set { throw new NotSupportedException (); } }
		public Uri CallbackUri { get { throw new NotSupportedException (); } }
		
		public string AccessToken { get; private set; }
		public string RefreshToken { get; private set; }
		public DateTime ExpirationDate { get; private set; }
		public string TemporaryClientAccessToken { get; set; }
		public string Scope { get; set; }

		#region IOAuthCredentials implementation
		
		public event EventHandler Changed;
		
		protected virtual void OnChanged ()
		{
			var handler = Changed;
			if (handler != null) {
				handler (this, EventArgs.Empty);
			}
		}

		// There is no display-worthy string for OAuth 2.0, so we join the
		// tokens with ':' seperators and pack it into a string so that it is
		// persisted and can be used later in SetAuthorizationString
		public void SetAuthorizationString (string authorization)
		{
			ResetAuthorization (false);
			
			string [] fields;
			if (String.IsNullOrEmpty (authorization)) {
				return;
			} else {
				fields = authorization.Split (':');
				if (fields == null)
					return;
			}
			
			// Index 0 is the access token, 1 the refresh token and 2 the expiry; any further
			// fields are ignored.
			for (var i = 0; i < fields.Length; i++) {
				switch (i) {
					case 0:
						AccessToken = fields[i];
						break;
					case 1:
						RefreshToken = fields[i];
						if (RefreshToken == null)
							Log.Wtf(TAG, "RequestToken = fields[{0}] but that is null",i);
						break;
					case 2:
						long unix_time;
						if (Int64.TryParse (fields[i], out unix_time)) {
							// The number is passed to the DateTime tick constructor, matching the
							// Ticks value GetAuthorizationString writes; an unparseable value
							// leaves ExpirationDate at MinValue.
							ExpirationDate = new DateTime (unix_time, DateTimeKind.Utc);
						}
						break;
				}
			}

			// A refresh token without a usable expiry is dropped, so "abc:def" keeps only
			// AccessToken "abc".
			if (RefreshToken != null && ExpirationDate == DateTime.MinValue) {
				Log.Wtf(TAG,"Setting RequestToken to null because ExpirationDate is minvalue");
				RefreshToken = null;
			}
			OnChanged ();
		}
		
		// Retrieve the packed token string from GetAuthorizationString
		public string GetAuthorizationString ()
		{
			// With no refresh token or no expiry only the access token is written; otherwise the
			// result is "access:refresh:ticks", which SetAuthorizationString reads back.
			return RefreshToken == null || ExpirationDate == DateTime.MinValue
				? AccessToken
				: String.Format ("{0}:{1}:{2}", AccessToken, RefreshToken,
					ExpirationDate == DateTime.MinValue ? String.Empty : ExpirationDate.Ticks.ToString ());
		}
		
		public bool IsAuthorized {
			get {
				// Only null is checked here; empty strings still count as authorized.
				return ClientId != null && ClientSecret != null && AccessToken != null;
			}
		}
		
		// Reset all saved authorization tokens
		public void ResetAuthorization ()
		{
			ResetAuthorization (true);
		}
		
		public void ResetAuthorization (bool raiseChanged)
		{
			AccessToken = null;
			RefreshToken = null;
			ExpirationDate = DateTime.MinValue;
			if (raiseChanged)
				OnChanged();
		}

		/// <summary>
		/// OAuth 2.0 needs no temporary token step, so this does nothing.
		/// </summary>
		public void PrepareAuthorization (HttpRequestState state)
		{
		}

		/// <summary>
		/// Returns false when the error code is one of the listed ones, or when the description is
		/// exactly "incorrect username or password". For example, "facebook_account" gives false,
		/// "invalid_grant" with that description gives false, and "invalid_request" with no
		/// description gives true.
		/// </summary>
		public static bool ShouldSendError (JsonObject json)
		{ 
			string error = json.GetValueOrDefault<string> ("error");
			string error_description = json.GetValueOrDefault<string> ("error_description");

			HashSet<string> unimportant_errors = new HashSet<string> {
				"facebook_duplicate_user", "facebook_missing_field", "facebook_unsupported_country", "facebook_user_not_found", "facebook_account"
			};

			bool send_error = String.IsNullOrEmpty (error) || 
				error == "invalid_grant" || !unimportant_errors.Contains (error);
			
			if (!send_error)
				return false;
			
			send_error = String.IsNullOrEmpty (error_description) || error_description != "incorrect username or password";
		
			return send_error;
		}

		public void FinishAuthorization (HttpRequestState state, bool isTemp = false)
		{
			// The outer try swallows every exception, so a failure partway through skips
			// OnChanged.
			try
			{
				JsonObject tokens = null;
				try {
					// A response that fails to parse leaves tokens null, which the check below
					// treats as an error.
					tokens = Hyena.Json.Deserializer.Deserialize<JsonObject> (state.ToString ());
				} catch {}
				// A non-200 status, unparseable JSON or an "error" key clears all tokens and
				// raises Changed; only the log line depends on ShouldSendError.
				if (state.ResponseStatusCode != HttpStatusCode.OK || tokens == null || tokens.ContainsKey ("error"))
				{
					if (tokens != null && tokens.ContainsKey ("error")) {
						if (ShouldSendError (tokens)) {
							Log.Error (TAG, "Reset Authorization, setting RefreshToken to null {0}",tokens);
						}
					} else {
						Log.Error (TAG, "Reset Authorization, setting RefreshToken to null {0}",state.ResponseStatusCode);
					}
					ResetAuthorization (true);

					return;
				}
				
				AccessToken = tokens.GetValueOrDefault<string>("access_token");
				TemporaryClientAccessToken = null;
				var expires_in = tokens.GetValueOrDefault<long> ("expires_in");
				RefreshToken = tokens.GetValueOrDefault<string> ("refresh_token");
				// isTemp marks responses where a missing refresh token is expected, so the log
				// line is skipped.
				if (RefreshToken == null && !isTemp) {
					Log.Error (TAG, "Setting RefreshToken to null that we got out of json.GetValueOrDefault");
				}
				// expires_in is in seconds from now; 3600 sets the expiry one hour after the
				// current UTC time.
				ExpirationDate = DateTime.UtcNow + TimeSpan.FromSeconds (expires_in);
				
				OnChanged ();
			}
			catch {
			}
		}
		
		public void AuthorizeHttpRequestState (HttpRequestState requestState)
		{
			string access_token = AccessToken ?? TemporaryClientAccessToken;
			
			// Unlike the OAuth 1.0a credentials, this requires an existing request object, whose
			// headers receive the token.
			if (requestState.Request != null && access_token != null) {
				requestState.Request.Headers["Authorization"] = String.Format ("Bearer {0}", access_token);
			}
		}

		public void AuthorizeWebClient (WebClient webClient)
		{
			string access_token = AccessToken ?? TemporaryClientAccessToken;
			if (webClient != null && access_token != null) {
				webClient.Headers["Authorization"] = String.Format ("Bearer {0}", access_token);
			}
		}
		
		#endregion
	}
}
