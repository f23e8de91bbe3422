using System;

using Hyena.Net.OAuth;
using Syroza.Selbevio.Net.Secret;

namespace Syroza.Selbevio.Net
{
    /// <summary>
    /// Gets the user's Twitter token through OAuth 1.0a with a callback address; the platform
    /// shows the sign-in page (PresentLoginUriToUser) and completes with AccessToken once the
    /// page reaches OAuthCallbackUri. Its addresses follow the developer-server setting as the
    /// app's others do (SelbevioOAuth2Service.ServerUri).
    /// </summary>
    public abstract class TwitterService : OAuthWebService
    {
        static readonly Uri oauth_base_uri = new Uri ("https://api.twitter.com/oauth/");
        static readonly Uri callback_uri = new Uri ("selbevio://twitter/callback");

        protected TwitterService ()
        {
            // The app's Twitter consumer key and secret are not in the tree; these name them.
            Credentials = new OAuth1aCredentials {
                ClientId = "YOUR_TWITTER_CONSUMER_KEY",
                ClientSecret = "YOUR_TWITTER_CONSUMER_SECRET",
                LoginUrl = new Uri (ApiBaseUri, "authorize").ToString ()
            };
        }

        // The token requests lie under this base, so they are signed.
        protected override Uri ApiBaseUri { get { return SelbevioOAuth2Service.ServerUri (oauth_base_uri); } }
        protected override Uri OAuthRequestTokenUri { get { return new Uri (ApiBaseUri, "request_token"); } }
        protected override Uri OAuthAccessTokenUri { get { return new Uri (ApiBaseUri, "access_token"); } }
        protected override Uri OAuthCallbackUri { get { return callback_uri; } }

        public void Authenticate ()
        {
            Authenticate (AuthenticationMethod.OAuth1a_CallbackUrl);
        }
    }
}
