/*
 * Keeps a connection-status view's service-available indicator in step with the session. It also
 * turns a tap on that indicator into going offline, going back online, an upgrade prompt or an
 * error toast. The constructor sets the initial state and subscribes to two session events and the
 * view's activation event. Dispose removes all three before the base disposal, and the session
 * handlers check Disposed so a late event does not touch the view.
 */
using System;

using Syroza.Data;
using Syroza.Selbevio.Ipc.Messages;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.MobileCarrier.Subscription;
using Syroza.Selbevio.UI.Views;
using Syroza.Selbevio.Localization;
using Hyena.Json;
using Vernacular;

namespace Syroza.Selbevio.UI.Presenters
{
    public class ConnectionStatusPresenter : Presenter<IConnectionStatusView>
    {
        const string TAG = "ConnectionStatusPresenter";

        public ConnectionStatusPresenter (IConnectionStatusView view) : base (view)
        {
            view.SetServiceAvailable (Session.IsSelbevioServiceAccessible);
            Session.ConnectionStatusChanged += ConnectionStatusChanged;
            Session.SessionStatusChanged += SessionStatusChanged;
            view.ConnectionStatusActivated += view_ConnectionStatusActivated;
        }

        void ConnectionStatusChanged (object sender, ConnectionStatusArgs args)
        {
            if (Disposed)
                return;

            View.SetServiceAvailable(Session.IsSelbevioServiceAccessible);
        }

        void SessionStatusChanged (object sender, SessionStatusArgs args)
        {
            if (Disposed)
                return;

            // Here the indicator shows available only when the service is reachable and a user is
            // authenticated, e.g. reachable but signed out gives false; the connection handler
            // above passes reachability alone.
            View.SetServiceAvailable (Session.IsSelbevioServiceAccessible && Session.IsAuthenticated);
        }

        /// <summary>
        /// Unscheduled maintenance takes precedence: the session is forced accessible and nothing
        /// else runs. Otherwise a reachable service means the tap asks to go offline, with the
        /// outcome depending on the user's tier.
        /// </summary>
        void view_ConnectionStatusActivated (object sender, EventArgs args)
        {
            if (Session.SelbevioServiceMaintenanceMode.Type == MaintenanceModeType.Unscheduled) {
                Session.ForceConnectionAccessible ();
                return;
            }

            if (Session.IsSelbevioServiceAccessible) {
                var current_user = Session.CurrentUser;
                
                // This tier is not switched to offline mode; it gets a tracked upgrade
                // notification and the handler returns.
                if (current_user != null && current_user.IsFreeRadio) {

                    string toast = Catalog.GetString ("Play anywhere, even when you don’t have a signal.");

                    SubscriptionHelper.ShowTrackedNotification (
                        SelbevioCatalog.OfflineUpgradePrimaryMessage,
                        toast,
                        "try to listen offline");
                    return;

                } else if (current_user != null && current_user.IsPlusSubscriber) {

                    // Before going offline the limited-downloads model is refreshed: an invalidate
                    // message goes on the session message bus, the local model entry is
                    // invalidated, and the model is fetched with its track keys and tracks.
                    var invalidateMessage = new InvalidateModelMessage (TAG) { Key = current_user.LimitedDownloadsKey };
                    Session.MessageBus.Send (invalidateMessage);

                    var extras = new string [] { "trackKeys", "tracks" };
                    var key = new TypedObjectKey {
                        Key = current_user.LimitedDownloadsKey,
                        Type = (ObjectType) "ld"
                    };

                    Session.ObjectModels.InvalidateModel (key.Key);
                    // Offline mode and navigation happen only inside this callback, after the
                    // fetched downloads are stored offline; until it runs the session stays
                    // online.
                    Session.ObjectModels.GetWithExtras<LimitedDownloads> (key, extras, source => {
                        Session.ObjectModels.StoreOffline (source, null);
                        Session.IsManuallyOffline = true;

                        NavigationManager.NavigateAfterManualOffline ();
                    });

                } else {
                    // Any other user, including a null current user, switches straight to manual
                    // offline mode without refreshing downloads.
                    Session.IsManuallyOffline = true;
                    NavigationManager.NavigateAfterManualOffline ();
                }

            } else if (Session.IsNetworkConnectionAvailable && Session.IsManuallyOffline) {
                // With the service unreachable but a network present, a tap leaves manual offline
                // mode; if not manually offline, nothing happens.
                Session.IsManuallyOffline = false;
            } else if (!Session.IsNetworkConnectionAvailable) {

                DialogManager.ShowToast (ToastType.Error,
                    Catalog.GetString ("Cannot go online"), true);
            }
        }

        public override void Dispose ()
        {
            Session.ConnectionStatusChanged -= ConnectionStatusChanged;
            Session.SessionStatusChanged -= SessionStatusChanged;
            View.ConnectionStatusActivated -= view_ConnectionStatusActivated;

            base.Dispose ();
        }
    }
}
