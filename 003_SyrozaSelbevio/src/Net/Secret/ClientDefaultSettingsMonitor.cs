/*
 * Watches connection, session and subscription changes and, on the main thread, fetches client
 * default settings from the web service. Fetches happen at most once a day unless a new
 * subscription forces one. Each fetch stores the server's terms-of-service version, applies the
 * settings to the session and broadcasts them over the message bus. The user is prompted when the
 * server version is newer than the accepted one, and an acceptance is recorded locally and then
 * sent to the server.
 */
using System;
using System.Collections.Generic;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Ipc.Messages;
using Syroza.Selbevio.Localization;
using Syroza.Selbevio.UI;

using Hyena.Json;
using Hyena;

namespace Syroza.Selbevio.Net.Secret
{
    public class ClientDefaultSettingsMonitor
    {
        const string TAG = "ClientDefaultSettingsMonitor";
        static TimeSpan CHECK_FOR_UPDATE_INTERVAL = TimeSpan.FromDays (1);
        /// <summary>
        /// Terms version from the latest successful fetch; the acceptance handler reads it when the
        /// user agrees, not when the prompt was built.
        /// </summary>
        int current_tos;
        /// <summary>
        /// MinValue lets the first check pass the daily throttle.
        /// </summary>
        DateTime last_check_time = DateTime.MinValue;
        
        public ClientDefaultSettingsMonitor ()
        {
            // Handlers are attached here and are not removed anywhere in this class.
            Session.ConnectionStatusChanged += HandleConnectionStatusChanged;
            Session.SessionStatusChanged += HandleSessionStatusChanged;
            Session.SubscriptionMonitor.SubscriptionChangedEvent += HandleSubscriptionStatusChanged;
        }

        public void ShowSignUpPrompt(Action<bool> callback)
        {
            // Accept reports true. Terms opens the full document with a Cancel button, and that
            // choice goes to the same callback. The short dialog itself has no decline button.
            var buttons = new Dictionary<DialogButtonType, DialogButtonAttributes> {
                {DialogButtonType.Positive, 
                 new DialogButtonAttributes {
                        Title = SelbevioCatalog.Accept, 
                        Activated = (a, b) => callback(true)
                    }},
                {DialogButtonType.Neutral, 
                 new DialogButtonAttributes {
                        Title = Vernacular.Catalog.GetString ("Terms"), 
                        Activated = (a, b) => ShowFullPrompt(SelbevioCatalog.Accept, true, callback)
                    }}
            };

            DialogManager.Show(SelbevioCatalog.TermsOfService, Vernacular.Catalog.GetString("I accept the [product_name] terms of service."), buttons);
        }

        void ShowUpdatePrompt(bool hasNeverAccepted)
        {
            // Both buttons lead to HandleTermsOfServiceUpdateAccepted, and the full view is opened
            // without a cancel option.
            var buttons = new Dictionary<DialogButtonType, DialogButtonAttributes> {
                {DialogButtonType.Positive, 
                 new DialogButtonAttributes {
                        Title = hasNeverAccepted ? SelbevioCatalog.Accept : Vernacular.Catalog.GetString ("I Agree"), 
                        Activated = (a, b) => HandleTermsOfServiceUpdateAccepted(true)
                    }},
                {DialogButtonType.Neutral, 
                 new DialogButtonAttributes {
                        Title = Vernacular.Catalog.GetString ("Terms"), 
                        Activated = (a, b) => ShowFullPrompt(SelbevioCatalog.Accept, false, HandleTermsOfServiceUpdateAccepted)
                    }},
            };

            // Declared before assignment so the lambda can unsubscribe itself. The dialog appears
            // once, when the dialog implementation signals it is ready, not immediately.
            Action show = null;

            show = () => {
                ImplementationContainer<DialogManagerImplementationBase>.ImplementationReady -= show;
                DialogManager.Show (
                    hasNeverAccepted ? SelbevioCatalog.TermsOfService : Vernacular.Catalog.GetString ("[product_name] has updated its Terms and Privacy Policy"),
                    hasNeverAccepted ? Vernacular.Catalog.GetString ("I accept the [product_name] terms of service.") : Vernacular.Catalog.GetString ("Please indicate you agree to the terms by selecting \"I Agree\"."),
                    buttons
                );
            };

            ImplementationContainer<DialogManagerImplementationBase>.ImplementationReady += show;
        }

        void ShowFullPrompt(string positive, bool canCancel, Action<bool> callback)
        {
            var buttons = new Dictionary<DialogButtonType, DialogButtonAttributes> {
                {DialogButtonType.Positive, 
                    new DialogButtonAttributes {
                        Title = positive,
                        Activated = (a, b) => callback(true)
                    }}
            };

            // A Close button exists only when cancelling is allowed, and it reports false to the
            // callback.
            if (canCancel) {
                buttons[DialogButtonType.Close] =
                    new DialogButtonAttributes {
                        Title = SelbevioCatalog.Cancel,
                        Activated = (a, b) => callback(false)
                    };
            }

            DialogManager.ShowWebAlert(SelbevioCatalog.TermsOfService, SelbevioCatalog.TermsOfServiceUrl, buttons);
        }

        #region Event Handling

        void HandleConnectionStatusChanged (object sender, ConnectionStatusArgs e)
        {
            // Only a real status change triggers a check, and the check still applies the daily
            // throttle.
            if (e.CurrentStatus != e.PreviousStatus) {
                Hyena.ThreadAssist.ProxyToMainAlways(() => {
                    CheckForUpdatedDefaultSettings();
                });
            }
        }

        void HandleSessionStatusChanged (object sender, SessionStatusArgs e)
        {
            if (e.NewStatus != e.OldStatus) {
                Hyena.ThreadAssist.ProxyToMainAlways(() => {
                    CheckForUpdatedDefaultSettings();
                });
            }
        }

        void HandleSubscriptionStatusChanged (object sender, SubscriptionChangedEventArgs e)
        {
            // Moving to any subscription other than None skips the throttle, so settings are
            // refreshed at once.
            if (e.NewSubscription != SubscriptionType.None) {
                Hyena.ThreadAssist.ProxyToMainAlways(() => {
                    CheckForUpdatedDefaultSettings(true);
                });
            }
        }

        void HandleTermsOfServiceUpdateAccepted(bool accepted)
        {
            if (!accepted) {
                return;
            }
            
            // Suppose the stored AcceptedTos is 3 and the fetched version is 4: the local value
            // becomes 4, then the server is told. If the stored value is already 4 or more, it
            // warns and makes neither update. With no current user, only the server call happens.
            int accepted_tos = current_tos;
            
            var user = Session.CurrentUser;
            
            if (user != null) {
                if (user.AcceptedTos >= accepted_tos) {
                    Hyena.Log.Warning(TAG, "Stored ToS version was greater or equal to accepted ToS version");
                    return;
                }
                
                Session.UpdateTermsOfService (accepted_tos);
                Hyena.Log.Info (TAG, "Set local ToS version: {0}", accepted_tos);
            }
            
            SelbevioServices.WebService.SetTermsOfService (new SelbevioResultCallback<bool> ((response) => {
                if (response.Success) {
                    Hyena.Log.Info (TAG, "Set remote ToS version: {0}", accepted_tos);
                } else {
                    Hyena.Log.Error (TAG, "Failed to set remote ToS version");
                }
            }), accepted_tos);
        }

        void CheckForUpdatedDefaultSettings(bool bypassTimeCheck = false)
        {
            var user = Session.CurrentUser;
                
            // With no user, or an AcceptedTos of 0 or less, nothing is checked; a value of 1 is
            // later treated as never having accepted.
            if (user == null || user.AcceptedTos <= 0) {
                return;
            }

            if (!Session.IsSelbevioServiceAccessible) {
                return;
            }

            // After a check at 10:00, a status change at 20:00 the same day falls within one day
            // and returns early.
            if (!bypassTimeCheck && (DateTime.UtcNow - last_check_time <= CHECK_FOR_UPDATE_INTERVAL)) {
                return;
            }

            // The time is recorded before the request, so a failed fetch still waits a full
            // interval before the next throttled check.
            last_check_time = DateTime.UtcNow;
            
            SelbevioServices.WebService.GetClientDefaultSettings (new SelbevioResultCallback<ClientDefaultSettings> ((response) => {
                if (!response.Success || response.Result == null) {
                    return;
                }

                // The comparison uses the user captured before the request, not whoever is current
                // when the response arrives.
                current_tos = response.Result.TosVersion;

                bool hasNeverAccepted = user.AcceptedTos == 1;

                if (current_tos > user.AcceptedTos) {
                    ShowUpdatePrompt(hasNeverAccepted);
                }

                Session.UpdateClientDefaultSettings(response.Result);

                SendClientDefaultSettingsChangedIPCMessage (response.Result);
            }));

            // Each check that passes the guards schedules another one a day later, whether or not
            // the fetch succeeds.
            Future.ScheduleOnce (CHECK_FOR_UPDATE_INTERVAL, () => {
                CheckForUpdatedDefaultSettings();
            });
        }
        
        void SendClientDefaultSettingsChangedIPCMessage (ClientDefaultSettings settings)
        {
            // Settings that are not a JsonObject are not broadcast.
            var json = settings as JsonObject;
            
            if (json != null) {
                var message = new ClientDefaultSettingsChangedMessage(TAG) {
                    Settings = json
                };
                
                Session.MessageBus.Send (message);
            }
        }
        #endregion
    }
}
