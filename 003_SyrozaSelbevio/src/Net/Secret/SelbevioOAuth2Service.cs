/*
 * Talks to the API with OAuth 2 password-grant credentials. Every endpoint passes through
 * ServerUri, which redirects to a developer server when Session.UseDevServer is set. PerformHttp
 * drops requests while IsConnectionAvailable is false and completes them with a "Not connected"
 * exception on a thread-pool thread. Responses routed to OnRequestNotAuthorized deauthenticate the
 * whole session. SetAuthenticationStatus suppresses repeats by remembering the last status under a
 * lock, and Deauthenticate resets that memory. Every status change is logged before the base
 * raises it.
 */
using System;
using Hyena;
using Hyena.Net;
using Hyena.Net.OAuth;
using Hyena.Json;
using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.Reporting;

namespace Syroza.Selbevio.Net.Secret
{
    /// <summary>
    /// Carries the new connectivity value raised by SelbevioOAuth2Service.
    /// </summary>
    public class ConnectionAvailablityChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Created once per change of IsConnectionAvailable, holding the value just set.
        /// </summary>
        public ConnectionAvailablityChangedEventArgs(bool isConnectionAvailable)
        {
            IsConnectionAvailable = isConnectionAvailable;
        }

        public bool IsConnectionAvailable { get; private set; }
    }

    public class SelbevioOAuth2Service : SelbevioService
    {
        private const string TAG = "SelbevioOAuth2Service";

        private static readonly Uri oauth_token_uri = new Uri("https://www.service.example/oauth2/token");
        private static readonly Uri api_base_uri = new Uri("https://www.service.example/api/1/");
        
        protected const string default_dev_server = "dev-web.720.service.example";

        /// <summary>
        /// Starts false, so every request fails as "Not connected" until someone sets
        /// IsConnectionAvailable to true.
        /// </summary>
        private bool is_connection_available = false;

        /// <summary>
        /// The last status passed through SetAuthenticationStatus, or NotAuthenticated after
        /// Deauthenticate. Status changes raised any other way do not update it.
        /// </summary>
        private AuthenticationStatus old_status = AuthenticationStatus.NotAuthenticated;
        private object old_status_lock = new object();

        public SelbevioOAuth2Service()
            : base()
        {
        }

        protected override Uri ApiBaseUri { get { return ServerUri (api_base_uri); } }
        protected override Uri ApiInvokeUri { get { return ServerUri (api_base_uri); } }

        protected override Uri OAuthAccessTokenUri { get { return ServerUri (oauth_token_uri); } }
        protected override Uri OAuthRefreshTokenUri { get { return ServerUri (oauth_token_uri); } }

        /// <summary>
        /// With the developer server chosen (Session.UseDevServer), the same path on that server
        /// over http: LocalDevServerBaseUri ("host:port"), or the default dev server when blank.
        /// </summary>
        public static Uri ServerUri (Uri uri)
        {
            if (!Syroza.Selbevio.Session.UseDevServer) {
                return uri;
            }
            var server = Syroza.Selbevio.Session.LocalDevServerBaseUri;
            return new Uri (new Uri ("http://" + (String.IsNullOrEmpty (server) ? default_dev_server : server)), uri.PathAndQuery);
        }

        /// <summary>
        /// OAuth 2 has no request-token step, so no URI is offered.
        /// </summary>
        protected override Uri OAuthRequestTokenUri { get { return null; } }

        public event EventHandler<ConnectionAvailablityChangedEventArgs>  ConnectionAvailabilityChanged;

        public bool IsConnectionAvailable
        {
            get { return is_connection_available; }
            set
            {
                // Raises the event only on a real change. The delegate is copied first so a
                // handler removed at the same time cannot leave a null to call.
                if (value != is_connection_available) {
                    is_connection_available = value;
                    var evnt = ConnectionAvailabilityChanged;
                    if (evnt != null) {
                        evnt (this, new ConnectionAvailablityChangedEventArgs (value));
                    }
                }
            }
        }

        public override void PerformHttp(HttpRequestState requestState)
        {
            if (!IsConnectionAvailable) {
                Log.Warning( TAG, "Discarding HTTP request - not connected to network");
                // Callers get a failed request instead of silence. The callback is dispatched on
                // the thread pool so it never runs inside the caller's own PerformHttp call.
                requestState.ResponseException = new Exception("Not connected");
                ThreadAssist.SpawnThreadPool( delegate {
                    DispatchRequestCompleteCallback(requestState);
                } );
                return;
            }

            base.PerformHttp(requestState);
        }

        protected override void OnRequestNotAuthorized(HttpRequestState requestState)
        {
            DeauthenticationReason reason;

            // 401 maps to UnauthorizedRequest; any other status reaching here is treated as
            // forbidden.
            if ((int)requestState.ResponseStatusCode == 401)
            {
                reason = DeauthenticationReason.UnauthorizedRequest;
            }
            else
            {
                reason = DeauthenticationReason.ForbiddenRequest;
            }

            // The session is deauthenticated before the request's callback runs, so the callback
            // already sees the signed-out state.
            Syroza.Selbevio.Session.Deauthenticate (reason, false);

            this.DispatchRequestCompleteCallback(requestState);
        }

        public void SetAuthenticationStatus(AuthenticationStatus newStatus)
        {
            AuthenticationStatus oldStatusLocal;
            // Compare and swap happen under the lock so concurrent callers cannot both report the
            // same transition. The event is raised after the lock is released.
            lock (old_status_lock)
            {
                if (old_status != newStatus)
                {
                    oldStatusLocal = old_status;
                    old_status = newStatus;
                }
                else
                {
                    return;
                }
            }
            OnAuthenticationStatusChanged(oldStatusLocal, newStatus);
        }

        public virtual void Authenticate(string email, string password)
        {
            // Uses the OAuth 2 resource-owner password grant.
            Authenticate(AuthenticationMethod.OAuth2_Password, email, password);
        }

        public void Deauthenticate()
        {
            var status = Credentials.IsAuthorized
                ? AuthenticationStatus.Authenticated
                : AuthenticationStatus.NotAuthenticated;

            Credentials.ResetAuthorization();

            // Resetting the memory means a later SetAuthenticationStatus(Authenticated) is
            // reported, while NotAuthenticated is treated as a repeat.
            lock (old_status_lock)
            {
                old_status = AuthenticationStatus.NotAuthenticated;
            }

            // Raised even when the service was already signed out, in which case old and new are
            // both NotAuthenticated.
            OnAuthenticationStatusChanged(status, AuthenticationStatus.NotAuthenticated);
        }

        protected override void OnAuthenticationStatusChanged(AuthenticationStatus oldStatus, AuthenticationStatus newStatus, string error = null)
        {
            Log.Info(TAG, "Authentication state change: {0}->{1}", oldStatus, newStatus);

            base.OnAuthenticationStatusChanged(oldStatus, newStatus, error);
        }
    }
}
