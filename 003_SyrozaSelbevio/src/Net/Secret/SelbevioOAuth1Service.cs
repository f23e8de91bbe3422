/*
 * Signs in with email and password over out-of-band OAuth 1.0a. Authenticate stores email,
 * password and an optional completion callback, then starts the base flow with OAuth1a_OutOfBand.
 * The RequestOutOfBandToken override takes three steps: get a request token, post email, password
 * and that token to the authorize endpoint for a verifier, then call AccessToken with the verifier
 * set. If the token or verifier is missing, the credentials are reset and status goes
 * Authenticating→NotAuthenticated. OnOAuthAuthenticationComplete clears the stored email and
 * password and reports Credentials.IsAuthorized to the callback.
 */
using System;
using System.Collections.Generic;
using Hyena;
using Hyena.Net;
using Hyena.Net.OAuth;
using Hyena.Json;
using Syroza.Data;
using Syroza.Selbevio.Data;

namespace Syroza.Selbevio.Net.Secret
{
    public class SelbevioOAuth1Service : SelbevioService
    {
        private const string TAG = "SelbevioOAuth1Service";

        private string email;
        private string password;
        /// <summary>
        /// Held between Authenticate and completion. Every path that reports a result nulls it, so
        /// it fires at most once per sign-in.
        /// </summary>
        private Action<bool> oauth_complete_callback;

        public SelbevioOAuth1Service() : base()
        {
        }

        /// <summary>
        /// Goes through the OAuth2 service's ServerUri so the developer-server setting redirects
        /// this endpoint too.
        /// </summary>
        protected Uri OAuthAuthorizeTokenUri { get { return SelbevioOAuth2Service.ServerUri (oauth_authorize_token_uri); } }
        private static Uri oauth_authorize_token_uri = new Uri("https://www.service.example/oauth/authorize_token");

        public OAuth1aCredentials Credentials
        {
            // Null if the base credentials are not OAuth1aCredentials.
            get { return base.Credentials as OAuth1aCredentials; }
            set { base.Credentials = value; }
        }

        public virtual void Authenticate(string email, string password, Action<bool> oauthCallback = null)
        {
            this.email = email;
            this.password = password;
            this.oauth_complete_callback = oauthCallback;

            Authenticate(AuthenticationMethod.OAuth1a_OutOfBand);
        }

        /// <summary>
        /// Drops the pending callback without invoking it. The old status reported is Authenticated
        /// only if the credentials were authorized, so an already signed-out service raises
        /// NotAuthenticated→NotAuthenticated.
        /// </summary>
        public void Deauthenticate()
        {
            email = password = null;
            oauth_complete_callback = null;

            var status = Credentials.IsAuthorized
                ? AuthenticationStatus.Authenticated
                : AuthenticationStatus.NotAuthenticated;

            Credentials.ResetAuthorization();

            OnAuthenticationStatusChanged(status,
                                          AuthenticationStatus.NotAuthenticated);
        }

        protected override void RequestOutOfBandToken()
        {
            if (String.IsNullOrEmpty(email) || String.IsNullOrEmpty(password)) {
                // If we don't have cleartext credentials, use default behavior.
                base.RequestOutOfBandToken ();
                return;
            }

            // Listeners see Authenticating before the first request goes out.
            OnAuthenticationStatusChanged(AuthenticationStatus.NotAuthenticated, AuthenticationStatus.Authenticating);

            // Step 1 - Acquire request token
            PerformHttp(OAuthRequestTokenUri, QP("oauth_callback", "oob"), token_response =>
            {
                Credentials.PrepareAuthorization(token_response);
                // Email and password are checked again because Deauthenticate may have cleared
                // them while the request was in flight. A response without a token also ends here.
                if (String.IsNullOrEmpty(email) || String.IsNullOrEmpty(password) || String.IsNullOrEmpty(Credentials.Token))
                {
                    Credentials.ResetAuthorization();
                    OnAuthenticationStatusChanged(AuthenticationStatus.Authenticating, AuthenticationStatus.NotAuthenticated);
                }
                else
                {
                    // Step 2 - Authorize the token using the authentication server

                    PerformHttp(OAuthAuthorizeTokenUri, QP("email", email, "password", password, "request_token", Credentials.Token), auth_response =>
                            {
                                // Clear out the password as soon as possible.
                                password = null;

                                JsonObject auth_response_json = null;

                                // The JSON is read only when the response has data; otherwise the
                                // verifier stays null and the failure branch runs.
                                if (auth_response.ResponseData != null)
                                {
                                    auth_response_json = auth_response.JsonObject;
                                }

                                string verifier = null;
                                if (auth_response_json != null)
                                {
                                    verifier = auth_response_json.GetValueOrDefault<string>("oauth_verifier");
                                }

                                if (String.IsNullOrEmpty(verifier))
                                {
                                    Credentials.ResetAuthorization();

                                    if (oauth_complete_callback != null) {
                                        // The field is cleared before the callback is invoked, so
                                        // a callback that starts a new Authenticate keeps its own
                                        // new callback.
                                        var callback = oauth_complete_callback;
                                        oauth_complete_callback = null;
                                        callback(false);
                                    }

                                    OnAuthenticationStatusChanged(AuthenticationStatus.Authenticating,
                                                                  AuthenticationStatus.NotAuthenticated);
                                }
                                else
                                {
                                    // AccessToken signs its request with the verifier stored here,
                                    // so the assignment must come first.
                                    Credentials.CallbackVerifier = verifier;

                                    // Step 3 - Request an access token using the verifier
                                    AccessToken();
                                }
                            });
                }
            });
        }

        protected override void OnOAuthAuthenticationComplete(HttpRequestState response)
        {
            // The stored credentials are cleared before anything else runs, whatever the outcome.
            email = password = null;

            if (oauth_complete_callback != null) {
                // Reports true only if the credentials ended up authorized.
                oauth_complete_callback(Credentials.IsAuthorized);
                oauth_complete_callback = null;
            }

            base.OnOAuthAuthenticationComplete (response);
        }
    }
}
