/*
 * Adds OAuth to `HttpClient`. Requests under `ApiBaseUri` are authorized with `Credentials` before
 * they are sent. `Authenticate` runs an OAuth 1.0a callback or out-of-band flow, or an OAuth 2
 * password or token grant, and reports each status transition through
 * `AuthenticationStatusChanged`. When an API request returns 401, the OAuth 2 token is refreshed
 * and the request is resent once. Concurrent refreshes are merged by `refresh_monitor`, and
 * `retried_requests` tracks resent requests. `Credentials` must be assigned before authenticating
 * or sending API requests, and subclasses supply the endpoint URIs.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;

using Hyena;

namespace Hyena.Net.OAuth
{
    public abstract class OAuthWebService : HttpClient
    {
        const string TAG = "OAuthWebService";

        string oauth2_username;
        string oauth2_password;
        string oauth2_token;

        /// <summary>
        /// Read and written only under `refresh_monitor`; true while one refresh request is in
        /// flight.
        /// </summary>
        bool is_refreshing;
        object refresh_monitor = new object ();
        /// <summary>
        /// Requests resent after a successful refresh, kept so that a second 401 ends the request
        /// instead of refreshing again; always accessed under its own lock.
        /// </summary>
        readonly HashSet<HttpRequestState> retried_requests = new HashSet<HttpRequestState> ();

        protected OAuthWebService ()
        {
        }

        /// <summary>
        /// Every endpoint defaults to null. With a null `ApiBaseUri`, no request is authorized;
        /// null token URIs make the flows that need them throw.
        /// </summary>
        protected virtual Uri ApiBaseUri {
            get { return null; }
        }

        protected virtual Uri OAuthRequestTokenUri {
            get { return null; }
        }

        protected virtual Uri OAuthAccessTokenUri {
            get { return null; }
        }

        protected virtual Uri OAuthRefreshTokenUri {
            get { return null; }
        }

        protected virtual Uri OAuthCallbackUri {
            get { return null; }
        }

        /// <summary>
        /// Set by `Authenticate` and reset to `None` when a token exchange completes.
        /// </summary>
        protected AuthenticationMethod AuthenticationMethod { get; private set; }

        public event EventHandler<AuthenticationStatusChangedArgs> AuthenticationStatusChanged;

        public IOAuthCredentials Credentials { get; set; }

        public AuthenticationStatus PreviousAuthenticationStatus { get; private set; }

        public AuthenticationStatus CurrentAuthenticationStatus { get; private set; }

        private bool IsOAuthApiRequest (HttpRequestState requestState)
        {
            // For example, with a base of `/v1/` a request to `/v1/items` is authorized, while
            // token endpoints outside that base are sent unsigned.
            return ApiBaseUri != null && ApiBaseUri.IsBaseOf (requestState.RequestUri);
        }

        protected override void OnBeforePerformHttp (HttpRequestState requestState)
        {
            if (IsOAuthApiRequest (requestState)) {
                Credentials.AuthorizeHttpRequestState (requestState);
            }
            base.OnBeforePerformHttp (requestState);
        }

        protected override void OnBeforePerformHttpWithRequest (HttpRequestState requestState)
        {
            if (IsOAuthApiRequest (requestState)) {
                Credentials.AuthorizeHttpRequestState (requestState);
            }
            base.OnBeforePerformHttpWithRequest (requestState);
        }

        /// <summary>
        /// The request is removed from the retry set first, so its marker covers exactly one
        /// resend. On the first 401 the token is refreshed, and on success the request is resent.
        /// In that case `base.OnAfterPerformHttp` is not called now, because the resent request
        /// comes back through this method. A 401 on the resent request goes straight to
        /// `OnRequestNotAuthorized`.
        /// </summary>
        protected override void OnAfterPerformHttp (HttpRequestState requestState)
        {
            bool was_retried;
            lock (retried_requests) {
                was_retried = retried_requests.Remove (requestState);
            }
            if (requestState.ResponseStatusCode == HttpStatusCode.Unauthorized) {
                Log.Error (TAG, "{0} {1} for endpoint {2}", requestState.RequestMethod, requestState.ResponseStatusCode, requestState.RequestUri.AbsoluteUri);
                if (was_retried) {
                    OnRequestNotAuthorized (requestState);
                    base.OnAfterPerformHttp (requestState);
                    return;
                }
                RefreshToken (success => {
                    if (success) {
                        lock (retried_requests) {
                            retried_requests.Add (requestState);
                        }
                        PerformHttp (requestState);
                    } else {
                        Log.Error (TAG, "RefreshToken failed, so user will be partially deauthed");
                        OnRequestNotAuthorized (requestState);
                        base.OnAfterPerformHttp (requestState);
                    }
                });
            } else {
                base.OnAfterPerformHttp (requestState);
            }
        }

        /// <summary>
        /// By default, the request's completion callback is dispatched directly, so the caller sees
        /// the 401 response.
        /// </summary>
        protected virtual void OnRequestNotAuthorized (HttpRequestState requestState)
        {
            DispatchRequestCompleteCallback (requestState);
        }

        protected virtual void OnAuthenticationStatusChanged (AuthenticationStatus oldStatus, AuthenticationStatus newStatus, string errorString = null)
        {
            // Both statuses are stored before any handler is dispatched, so handlers and pollers
            // read the new values.
            PreviousAuthenticationStatus = oldStatus;
            CurrentAuthenticationStatus = newStatus;
            ThreadAssist.ProxyToMainIfNotNull (AuthenticationStatusChanged, handler => {
                handler (this, new AuthenticationStatusChangedArgs {
                    OldStatus = oldStatus,
                    NewStatus = newStatus,
                    Error = errorString
                });
            });
        }

        public void ClearPreviousAuthenticationState ()
        {
            // Makes the previous status equal the current one, so that no transition remains
            // pending.
            PreviousAuthenticationStatus = CurrentAuthenticationStatus;
        }

        /// <summary>
        /// Only the Facebook and Selbevio token methods take a token; an empty token throws
        /// ArgumentNullException.
        /// </summary>
        public void Authenticate (AuthenticationMethod authMethod, string token)
        {
            // Any other method falls through to the `ArgumentException` below. The stored token is
            // sent by `AccessToken` as the grant value and is not cleared when the exchange
            // completes.
            switch (authMethod) {
            case AuthenticationMethod.OAuth2_Facebook:
            case AuthenticationMethod.OAuth2_Selbevio_Token:
                if (string.IsNullOrEmpty (token)) {
                    throw new ArgumentNullException ("token");
                }
                oauth2_token = token;
                Authenticate (authMethod);
                return;
            }
            throw new ArgumentException ("Token based authentication only supported for AuthenticationMethods OAuth2_Facebook or OAuth2_Selbevio_Token", "authMethod");
        }

        public void Authenticate (AuthenticationMethod authMethod, string username, string password)
        {
            if (authMethod != AuthenticationMethod.OAuth2_Password) {
                throw new ArgumentException ("Username/password based authentication only supported for AuthenticationMethod.OAuth2Password", "authMethod");
            }
            if (string.IsNullOrEmpty (username)) {
                throw new ArgumentNullException ("username");
            }
            if (string.IsNullOrEmpty (password)) {
                throw new ArgumentNullException ("password");
            }
            // These stay in memory until `OnOAuthAuthenticationComplete` clears them.
            oauth2_username = username;
            oauth2_password = password;
            Authenticate (AuthenticationMethod.OAuth2_Password);
        }

        public void Authenticate (AuthenticationMethod authMethod)
        {
            // The old authorization is reset before the method is recorded and the token request
            // starts, so a failed attempt never leaves stale tokens behind.
            Credentials.ResetAuthorization ();
            AuthenticationMethod = authMethod;
            RequestToken ();
        }

        protected virtual void RequestToken ()
        {
            // Always reports a transition from `NotAuthenticated` to `Authenticating`. An
            // unsupported method throws only after that event has been raised.
            OnAuthenticationStatusChanged (AuthenticationStatus.NotAuthenticated, AuthenticationStatus.Authenticating);
            switch (AuthenticationMethod) {
            case AuthenticationMethod.OAuth1a_CallbackUrl:
                RequestCallbackUriToken ();
                break;
            case AuthenticationMethod.OAuth1a_OutOfBand:
                RequestOutOfBandToken ();
                break;
            case AuthenticationMethod.OAuth2_Facebook:
            case AuthenticationMethod.OAuth2_Password:
            case AuthenticationMethod.OAuth2_Selbevio_Token:
                AccessToken ();
                break;
            default:
                throw new NotImplementedException (AuthenticationMethod.ToString ());
            }
        }

        protected virtual void RequestCallbackUriToken ()
        {
            if (OAuthRequestTokenUri == null) {
                throw new NullReferenceException ("RequestTokenUri is null");
            }

            // Without a configured callback URI, a local listener is bound and its address is sent
            // as the callback.
            string callback_uri = null;
            OAuthCallbackListener listener = null;
            if (OAuthCallbackUri != null) {
                callback_uri = OAuthCallbackUri.ToString ();
            } else {
                listener = new OAuthCallbackListener ();
                callback_uri = listener.Bind ();
            }

            PerformHttp (OAuthRequestTokenUri, QP ("oauth_callback", callback_uri), response => {
                if (response.ResponseStatusCode != HttpStatusCode.OK) {
                    RequestTokenFailed (response);
                    return;
                }

                // The request-token response is stored in the credentials, which then provide the
                // login URI shown to the user.
                Credentials.PrepareAuthorization (response);
                PresentLoginUriToUser (Credentials.CallbackUri);

                // With a configured callback URI, nothing further happens here after the login
                // page is shown.
                if (listener == null) {
                    return;
                }

                listener.WaitForAuthentication ((success, auth_params) => {
                    if (success) {
                        // The verifier returned to the listener is what `AccessToken` exchanges
                        // for the access token.
                        Credentials.CallbackVerifier = auth_params ["oauth_verifier"];
                        AccessToken ();
                    } else {
                        Credentials.ResetAuthorization ();
                        OnAuthenticationStatusChanged (AuthenticationStatus.Authenticating, AuthenticationStatus.NotAuthenticated, response.Error);
                    }
                });
            }, null, ResponsePriority.Normal, null);
        }

        protected virtual void RequestTokenFailed (HttpRequestState response)
        {
            OnAuthenticationStatusChanged (AuthenticationStatus.Authenticating, AuthenticationStatus.NotAuthenticated);
        }

        protected virtual void PresentLoginUriToUser (Uri loginUri)
        {
            // Opens the escaped login URI through shell execution, so the system's handler for
            // that URI opens it.
            var start_info = new System.Diagnostics.ProcessStartInfo (Uri.EscapeUriString (loginUri.AbsoluteUri));
            start_info.UseShellExecute = true;
            System.Diagnostics.Process.Start (start_info);
        }

        protected virtual void RequestOutOfBandToken ()
        {
            PerformHttp (OAuthRequestTokenUri, QP ("oauth_callback", "oob"), response => {
                Credentials.PrepareAuthorization (response);
                PresentLoginUriToUser (Credentials.CallbackUri);

                // An empty or null verifier ends the flow through the completion handler, after
                // the authorization has been reset.
                string verifier = PresentOutOfBandRequestToUser ();
                if (!string.IsNullOrEmpty (verifier)) {
                    Credentials.CallbackVerifier = verifier;
                    AccessToken ();
                } else {
                    Credentials.ResetAuthorization ();
                    OnOAuthAuthenticationComplete (response);
                }
            }, null, ResponsePriority.Normal, null);
        }

        protected virtual string PresentOutOfBandRequestToUser ()
        {
            // By default, this blocks the thread that runs the response callback until a line is
            // read from the console.
            Console.Write ("Enter PIN: ");
            return Console.ReadLine ();
        }

        protected virtual void AccessToken ()
        {
            // At most one cast succeeds. OAuth 1.0a credentials send an empty query, and OAuth 2
            // credentials send the grant built below.
            var oauth1a_credentials = Credentials as OAuth1aCredentials;
            var oauth2_credentials = Credentials as OAuth2Credentials;

            if (OAuthAccessTokenUri == null) {
                throw new NullReferenceException ("AccessTokenUri is null");
            }

            if (oauth1a_credentials == null && oauth2_credentials == null) {
                throw new NotImplementedException ("Unsupported IOAuthCredentials");
            }

            // OAuth2 credentials support only the password, Facebook and Selbevio token grants. For
            // OAuth 1.0a the query stays empty.
            if (oauth2_credentials != null &&
                AuthenticationMethod != AuthenticationMethod.OAuth2_Password &&
                AuthenticationMethod != AuthenticationMethod.OAuth2_Facebook &&
                AuthenticationMethod != AuthenticationMethod.OAuth2_Selbevio_Token) {
                throw new NotImplementedException (string.Format ("Unsupported OAuth 2.0 AuthenticationMethod: {0}", AuthenticationMethod));
            }

            QueryParameters query = QP ();
            if (oauth2_credentials != null) {
                switch (AuthenticationMethod) {
                case AuthenticationMethod.OAuth2_Password:
                    // The `true` argument asks `QueryParameters` to omit empty values, for example
                    // an empty scope.
                    query = QP (true,
                        "client_id", Credentials.ClientId,
                        "client_secret", Credentials.ClientSecret,
                        "grant_type", "password",
                        "scope", oauth2_credentials.Scope,
                        "username", oauth2_username,
                        "password", oauth2_password);
                    break;
                case AuthenticationMethod.OAuth2_Facebook:
                    query = QP (true,
                        "client_id", Credentials.ClientId,
                        "client_secret", Credentials.ClientSecret,
                        "grant_type", "facebook_token",
                        "scope", oauth2_credentials.Scope,
                        "facebook_token", oauth2_token);
                    break;
                case AuthenticationMethod.OAuth2_Selbevio_Token:
                    query = QP (true,
                        "client_id", Credentials.ClientId,
                        "client_secret", Credentials.ClientSecret,
                        "grant_type", "autologin_url",
                        "scope", oauth2_credentials.Scope,
                        "autologin_url", oauth2_token);
                    break;
                }
            }

            PerformHttp (OAuthAccessTokenUri, query, response => {
                // The response is handed to the credentials, whatever its status;
                // `OnOAuthAuthenticationComplete` then decides the outcome from `IsAuthorized`.
                Credentials.FinishAuthorization (response, false);
                OnOAuthAuthenticationComplete (response);
            }, null, ResponsePriority.Normal, null);
        }

        protected virtual void RefreshToken (Action<bool> refreshAction)
        {
            bool should_refresh = false;
            var oauth2_creds = Credentials as OAuth2Credentials;

            // Only OAuth 2 credentials with a refresh token can refresh; otherwise the callback
            // receives false immediately.
            if (oauth2_creds == null) {
                Log.Error (TAG, "Credentials did not conform to OAuth2Credentials type. Token refresh not possible.");
                refreshAction (false);
                return;
            }

            if (oauth2_creds.RefreshToken == null) {
                Log.Error (TAG, "Cannot refresh access token because RefreshToken is null");
                refreshAction (false);
                return;
            }

            // Only the first caller sends a refresh request. Callers arriving while it runs block
            // their own thread in `Monitor.Wait` until it finishes, and then report the shared
            // `IsAuthorized` result.
            lock (refresh_monitor) {
                if (is_refreshing) {
                    should_refresh = false;
                    Monitor.Wait (refresh_monitor);
                } else {
                    should_refresh = true;
                    is_refreshing = true;
                }
            }

            if (should_refresh) {
                var query = QP (true,
                    "client_id", oauth2_creds.ClientId,
                    "client_secret", oauth2_creds.ClientSecret,
                    "grant_type", "refresh_token",
                    "refresh_token", oauth2_creds.RefreshToken);

                PerformHttp (OAuthRefreshTokenUri, query, response => {
                    // Failures are only logged; the response is still passed to
                    // `FinishAuthorization`, and the result comes from `IsAuthorized` afterwards.
                    if (response.ResponseTimedOut) {
                        Log.Error (TAG, "Could not refresh access token! Request timed out.");
                    } else if (response.ResponseException != null) {
                        Log.Error (TAG, response.ResponseException, "Could not refresh access token!",
                            "Refresh token existent? {0}", !string.IsNullOrEmpty (oauth2_creds.RefreshToken));
                    }

                    oauth2_creds.FinishAuthorization (response, false);

                    // The flag is cleared and all waiters woken before the callback runs, so a
                    // callback that triggers another refresh does not deadlock.
                    lock (refresh_monitor) {
                        is_refreshing = false;
                        Monitor.PulseAll (refresh_monitor);
                    }

                    refreshAction (oauth2_creds.IsAuthorized);
                }, null, ResponsePriority.Normal, null);
            } else {
                refreshAction (oauth2_creds.IsAuthorized);
            }
        }

        /// <summary>
        /// Clears the method and the stored username and password, then reports `Authenticated` or
        /// `NotAuthenticated` based on whether the credentials ended up authorized.
        /// </summary>
        protected virtual void OnOAuthAuthenticationComplete (HttpRequestState response)
        {
            AuthenticationMethod = AuthenticationMethod.None;
            oauth2_username = null;
            oauth2_password = null;

            if (Credentials.IsAuthorized) {
                OnAuthenticationStatusChanged (AuthenticationStatus.Authenticating, AuthenticationStatus.Authenticated);
            } else {
                Credentials.ResetAuthorization ();
                OnAuthenticationStatusChanged (AuthenticationStatus.Authenticating, AuthenticationStatus.NotAuthenticated, response.Error);
            }
        }

        /// <summary>
        /// Thin wrappers that build the `QueryParameters` objects passed to `PerformHttp`.
        /// </summary>
        protected QueryParameters QP (bool omitEmpty, params object [] query)
        {
            return new QueryParameters (omitEmpty, query);
        }

        protected QueryParameters QP (params object [] query)
        {
            return new QueryParameters (query);
        }

        /// <summary>
        /// Runs a `client_credentials` grant with throwaway credentials that share the client id
        /// and secret, and copies the resulting access token to `TemporaryClientAccessToken`. The
        /// rest of the main credentials is left unchanged, and the callback runs whenever a
        /// response arrives, successful or not.
        /// </summary>
        public void TemporaryApplicationAuthenticate (Action callback)
        {
            var main_credentials = Credentials as OAuth2Credentials;

            // The callback is checked before the credential type, so a null callback throws
            // `ArgumentNullException` even for credentials other than OAuth 2.
            if (callback == null) {
                throw new ArgumentNullException ("callback");
            }

            if (main_credentials == null) {
                throw new InvalidOperationException ("TemporaryApplicationAuthenticate is only supported for OAuth2");
            }

            var temp_credentials = new OAuth2Credentials {
                ClientId = main_credentials.ClientId,
                ClientSecret = main_credentials.ClientSecret
            };

            Log.Info (TAG, "TemporaryApplicationAuthenticate: performing client-level authentication");

            PerformHttp (OAuthAccessTokenUri, QP (true,
                "client_id", temp_credentials.ClientId,
                "client_secret", temp_credentials.ClientSecret,
                "grant_type", "client_credentials"), response => {
                temp_credentials.FinishAuthorization (response, true);
                main_credentials.TemporaryClientAccessToken = temp_credentials.AccessToken;
                Log.Info (TAG, "TemporaryApplicationAuthenticate: client is authenticated");
                callback ();
            }, null, ResponsePriority.Normal, null);
        }
    }
}
