/*
 * Keeps the navigation view's connection status, feature groups and subscribe button in step with
 * session, user and subscription events, and reports navigation taps as metrics. The constructor
 * hooks session, current-user, view and subscription-monitor events and draws the initial status;
 * Dispose removes them. The user PropertyChanged hook is reattached when the session becomes
 * ready, because the constructor can only hook a user who exists at that moment. Subscription
 * updates are queued through ThreadAssist.ProxyToMain and check Disposed inside the queued action.
 */
using System;
using System.Collections.Generic;
using Hyena;
using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Localization;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.UI.Views;
using Syroza.Selbevio.Util;
using Syroza.Selbevio.MobileCarrier.Subscription;

namespace Syroza.Selbevio.UI.Presenters
{
    public class NavigationPresenter : Presenter<INavigationView>
    {
        public NavigationPresenter(INavigationView view)
            : base(view)
        {
            Session.SessionStatusChanged += SessionStatusChanged;
            Session.ConnectionStatusChanged += session_ConnectionStatusChanged;
            if (Session.CurrentUser != null)
                Session.CurrentUser.PropertyChanged += OnUserFeaturesChanged;

            view.SubscribeButtonActivated += view_SubscribeButtonActivated;
            view.NavigationItemSelected += view_NavigationItemSelected;
            view.ConnectionStatusActivated += view_ConnectionStatusActivated;

            Session.SubscriptionMonitor.SubscriptionChangedEvent += OnSubscriptionChanged;

            UpdateNetworkStatus();
            UpdateSubscriptionInfo();
        }

        public override void Dispose()
        {
            Session.SessionStatusChanged -= SessionStatusChanged;
            Session.ConnectionStatusChanged -= session_ConnectionStatusChanged;
            if (Session.CurrentUser != null)
                Session.CurrentUser.PropertyChanged -= OnUserFeaturesChanged;

            View.SubscribeButtonActivated -= view_SubscribeButtonActivated;
            View.ConnectionStatusActivated -= view_ConnectionStatusActivated;
            View.NavigationItemSelected -= view_NavigationItemSelected;

            Session.SubscriptionMonitor.SubscriptionChangedEvent -= OnSubscriptionChanged;

            base.Dispose();
        }

        private void session_ConnectionStatusChanged (object sender, ConnectionStatusArgs args)
        {
            UpdateNetworkStatus();
        }

        private void SessionStatusChanged (object sender, SessionStatusArgs args)
        {
            UpdateNetworkStatus();
            // Rehooks only on the transition into Ready. Removing before adding keeps a single
            // subscription when this user was already hooked.
            if (args.OldStatus != SessionStatus.Ready && args.NewStatus == SessionStatus.Ready && Session.CurrentUser != null) {
                Session.CurrentUser.PropertyChanged -= OnUserFeaturesChanged;
                Session.CurrentUser.PropertyChanged += OnUserFeaturesChanged;
            }

            // The Disposed check sits inside the lambda because the lambda may run after this
            // presenter is disposed.
            Hyena.ThreadAssist.ProxyToMain (() => {
                if (!Disposed) {
                    UpdateSubscriptionInfo ();
                }
            });
        }

        /// <summary>
        /// Any property change on the user reloads the groups, passing whether the service is
        /// reachable.
        /// </summary>
        private void OnUserFeaturesChanged(object obj, EventArgs args)
        {
            if (!Disposed) {
                View.ReloadNavigationGroups(Session.IsSelbevioServiceAccessible);
            }
        }

        private void OnSubscriptionChanged(object sender, EventArgs e)
        {
            Hyena.ThreadAssist.ProxyToMain(() =>
            {
                if(!Disposed)
                {
                    UpdateSubscriptionInfo();
                }
            });
        }

        private void UpdateSubscriptionInfo()
        {
            bool show_button = false;
            User user = Session.CurrentUser;

            // The Upgrade title is set only for a signed-in user on free radio.
            if(user != null && user.IsFreeRadio)
            {
                View.SetSubscribeButtonTitle(SelbevioCatalog.Upgrade);
                show_button = true;
            }

            View.SetSubscribeButtonVisible(false);
        }

        private void view_SubscribeButtonActivated (object obj, EventArgs args)
        {
            // The plus-availability flag falls back to false when no client default settings
            // exist; the nav metric is sent after the subscribe call.
            SubscriptionHelper.TrackedSubscribe (obj, args, "nav_bar_upgrade", 
                (Session.ClientDefaultSettings != null) ? Session.ClientDefaultSettings.IsPlusAvailable : false);
            SendNavItemSegmentEvent("Subscribe");
        }

        private void view_ConnectionStatusActivated(object obj, EventArgs args)
        {
            // Logs the tap by the manual-offline flag: Go online when manually offline, otherwise
            // Go offline. These metric strings are not localized, unlike the labels in
            // UpdateNetworkStatus.
            string connection = Session.IsManuallyOffline ? "Go online" : "Go offline";
            SendNavItemSegmentEvent(connection);
        }

        private void view_NavigationItemSelected(object obj, global::Util.EventArgs<string> args)
        {
            if(args != null)
            {
                SendNavItemSegmentEvent(args.Value);
            }
        }

        /// <summary>
        /// The label names the opposite of the current state, so a reachable service shows Go
        /// offline. It follows the service-accessible flag, not the manual-offline flag used for
        /// metrics.
        /// </summary>
        private void UpdateNetworkStatus()
        {
            bool accessible = Session.IsSelbevioServiceAccessible;
            string toggle_action = Session.IsSelbevioServiceAccessible ? Vernacular.Catalog.GetString("Go offline")
                                                          : Vernacular.Catalog.GetString("Go online");
            View.SetConnectionStatus(accessible, toggle_action);
        }

        private void SendNavItemSegmentEvent(string navItemName)
        {
            // Drops the event without notice when there is no metrics client or the name is null
            // or empty.
            if(Session.Metrics == null || String.IsNullOrEmpty(navItemName))
            {
                return;
            }

            Session.Metrics.SendSegmentEvent(SegmentIOEventType.ImportantNavItemClicked, new Dictionary<string, object>()
            {
                { "navItemName", navItemName }
            });
        }
    }
}
