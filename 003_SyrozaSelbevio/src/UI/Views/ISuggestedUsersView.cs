/*
 * Suggested-users list with a Next step and optional account connections. For each service, the
 * presenter toggles visibility and loading state, starts the connect call, and gets the outcome
 * back through a success event and a failure event.
 */
namespace Syroza.Selbevio.UI.Views
{
    using Syroza;
    using Syroza.Data;
    using Syroza.Selbevio.Data;
    using Syroza.Selbevio.Net;
    using Syroza.Selbevio.UI.Presenters;

    using System;

    public interface ISuggestedUsersView : IListModelView<User>, IHeaderedView
    {
        event EventHandler NextActivated;

        // Facebook
        void SetFacebookVisible(bool visible);
        /// <summary>
        /// permissions are the permission names requested when connecting.
        /// </summary>
        void ConnectFacebook(string[] permissions);
        event EventHandler FacebookActivated;
        event EventHandler<FacebookLoggedInEventArgs> OnFacebookAuthorized;
        event EventHandler OnConnectFacebookFailed;
        void SetFacebookLoading(bool loading);

        // Twitter
        void SetTwitterVisible(bool visible);
        void SetTwitterLoading(bool loading);
        event EventHandler TwitterActivated;
        event EventHandler<TwitterEventArgs> TwitterConnected;
        event EventHandler TwitterFailed;
        void ConnectTwitter();
    }
}
