/*
 * Holds OAuth 1.0a client and token credentials and moves them through the token exchange.
 * PrepareAuthorization takes the temporary token from a query-string response and builds the login
 * URI. FinishAuthorization replaces that token with the final pair. AuthorizeHttpRequestState
 * packages url-encoded request bodies through OAuth1aDriver. The token pair is persisted as
 * "token:secret" through GetAuthorizationString and SetAuthorizationString, and methods that
 * change state raise Changed.
 */
using System;
using System.Net;

namespace Hyena.Net.OAuth
{
	public class OAuth1aCredentials : IOAuthCredentials
	{
		public OAuth1aCredentials ()
		{
		}
	
		public Uri CallbackUri { get; private set; }
		public string CallbackVerifier { get; set; }
		public string ClientId { get; set; }
		public string ClientSecret { get; set; }
		public string Token { get; set; }
		public string TokenSecret { get; set; }
		public string LoginUrl { get; set; }
		public TimeSpan TimeOffset { get; set; }
		
		public event EventHandler Changed;
		
		protected virtual void OnChanged ()
		{
			var handler = Changed;
			if (handler != null) {
				handler (this, EventArgs.Empty);
			}
		}
		
		public string GetAuthorizationString ()
		{
			// Null fields format as empty, so with no tokens the result is ":".
			return String.Format ("{0}:{1}", Token, TokenSecret);
		}
		
		public void SetAuthorizationString (string authorization)
		{
			// Clears without raising, so Changed fires once at the end even when the string is
			// rejected.
			ResetAuthorization (false);
			if (!String.IsNullOrEmpty (authorization)) {
				string [] fields = authorization.Split (':');
				// Only exactly two fields are accepted; "a:b:c" or "a" leaves both tokens null.
				if (fields != null && fields.Length == 2) {
					Token = fields[0];
					TokenSecret = fields[1];
				}
			}
			
			OnChanged ();
		}
		
		public bool IsAuthorized {
			get {
				// All four values must be non-empty, not merely non-null.
				return !String.IsNullOrEmpty (ClientId) && !String.IsNullOrEmpty (ClientSecret) &&
					!String.IsNullOrEmpty (Token) && !String.IsNullOrEmpty (TokenSecret);
			}
		}
		
		public void ResetAuthorization ()
		{
			ResetAuthorization (true);
		}
		
		private void ResetAuthorization (bool raiseChanged)
		{
			CallbackUri = null;
			CallbackVerifier = null;
			Token = null;
			TokenSecret = null;
			if (raiseChanged) {
				OnChanged ();
			}
		}
		
		public void PrepareAuthorization (HttpRequestState response)
		{
			// This is a query string-style response body, get the
			// OAuth token and the token secret
			var parameters = response.GetResponseBodyAsQueryParameters ();
			if (parameters == null) {
				return;
			}

			try {
				string temp_token, temp_token_secret;
				if (parameters.TryGetValue ("oauth_token", out temp_token) && 
					parameters.TryGetValue ("oauth_token_secret", out temp_token_secret)) {
	
					Token = temp_token;
					TokenSecret = temp_token_secret;

					// An explicitly set LoginUrl takes precedence over a login_url supplied in the
					// response.
					string login_url = LoginUrl;
					
					if (login_url == null) {
						parameters.TryGetValue ("login_url", out login_url);
					}

					if (login_url != null) {
						// The temporary token is appended unescaped as the oauth_token query
						// parameter; a malformed URL lands in the catch below, skipping OnChanged
						// with Token and TokenSecret already set.
						CallbackUri = new Uri (login_url + "?oauth_token=" + temp_token);
					}
				}
				
				// Raised even when the response lacked either token key, leaving the earlier
				// values in place.
				OnChanged ();
			} catch (UriFormatException) {
				// Bad container url
			}
		}
		
		public void FinishAuthorization (HttpRequestState requestState, bool isTemp = false)
		{
			ResetAuthorization (false);
		
			// This is a query string-style response body, get the
			// OAuth token and the token secret
			var parameters = requestState.GetResponseBodyAsQueryParameters ();
			if (parameters != null) {
				Token = parameters["oauth_token"];
				TokenSecret = parameters["oauth_token_secret"];
			}
			
			OnChanged ();
		}
		
		public void AuthorizeHttpRequestState (HttpRequestState requestState)
		{
			// Only a request that has no request object yet but has url-encoded content is
			// packaged; its content is replaced by the driver's output.
			if (requestState.Request == null && requestState.RequestContentUrlEncoded != null) {
				requestState.RequestContentUrlEncoded = new OAuth1aDriver ().PackageRequest (
					requestState.RequestUri, requestState.RequestMethod,
					requestState.RequestContentUrlEncoded, this
				);
			}
		}

		public void AuthorizeWebClient (WebClient webClient)
		{
			throw new NotSupportedException ("OAuth1aCredentials does not support authorization through WebClient.");
		}
	}
}
