/*
 * Drives an email-sent confirmation screen whose Back action closes the view. It also subscribes
 * to session status changes, and Dispose removes both subscriptions before the base disposal.
 */
using System;

using Syroza.Selbevio.Localization;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.UI.Views;

namespace Syroza.Selbevio.UI.Presenters
{
    public class EmailSentPresenter : Presenter<IEmailSentView>
    {
        public EmailSentPresenter(IEmailSentView view) : base(view) 
        {
            View.BackActivated += view_BackActivated;

            Session.SessionStatusChanged += session_SessionStatusChanged;
        }

        public override void Dispose ()
        {
            View.BackActivated -= view_BackActivated;

            Session.SessionStatusChanged -= session_SessionStatusChanged;

            base.Dispose ();
        }

        void session_SessionStatusChanged (object sender, SessionStatusArgs e)
        {
        }

        void view_BackActivated (object sender, EventArgs e)
        {
            View.Close ();
        }
    }
}
