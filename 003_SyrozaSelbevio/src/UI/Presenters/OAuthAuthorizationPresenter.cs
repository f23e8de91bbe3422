/*
 * Drives an OAuth 1 authorization screen. On creation it requests the application's metadata for
 * the view's AppKey so the view can show the app's name. When the user allows access, it
 * authenticates with the session's email and password and gives the resulting token and token
 * secret back to the view. The view is told when each request starts and when it finishes.
 */
using System;
using Hyena.Json;
using Hyena.Net.OAuth;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.UI.Views;

namespace Syroza.Selbevio.UI.Presenters
{
    public class OAuthAuthorizationPresenter : Presenter<IOAuthAuthorizationView>
    {
        SelbevioOAuth1Service service;
        
        public OAuthAuthorizationPresenter(IOAuthAuthorizationView view) : base(view)
        {
            view.AllowOAuthActivated += OnAllowOAuthActivated;
            SelbevioServices.WebService.GetApplicationMetadata(response => {
                // The name is read only on success; on failure the view gets false and keeps its
                // current AppName.
                if (response.Success) {
                    view.AppName = response.Result.GetValueOrDefault<string>("name");
                }
                view.OnRequestingAppMetadataFinished(response.Success);
            }, view.AppKey);    
            view.OnRequestingAppMetadataStarted();
        }
    
        public override void Dispose()
        {
            if (View != null) {
                View.AllowOAuthActivated -= OnAllowOAuthActivated;
            }
            service = null;
            base.Dispose();
        }

        void OnAllowOAuthActivated(object sender, EventArgs e)
        {
            // A new service is built on each tap from the view's current key and secret. It is
            // kept in the field so that the callback can read the issued credentials from it.
            service = new SelbevioOAuth1Service {
                Credentials = new OAuth1aCredentials {
                    ClientId = View.AppKey,
                    ClientSecret = View.AppSecret
                }
            };
            
            View.OnOAuthStarted();
            service.Authenticate(Syroza.Selbevio.Session.Email, Syroza.Selbevio.Session.Password, success => {
                // After Dispose the result is dropped and the view is not touched; otherwise the
                // token is copied only on success, and the view is always told the outcome.
                if (!Disposed) {
                    if (success) {
                        View.TokenKey = service.Credentials.Token;
                        View.TokenSecret = service.Credentials.TokenSecret;
                    }
                    View.OnOAuthFinished(success);
                }
            });
        }
    }
}
