/*
 * Drives the settings screen by filling an ISettingsView with the current user's name and icon,
 * subscription state, streaming qualities, download settings and advanced-settings flag, then
 * listening for view, session, user and subscription events. Handlers write the user's choices
 * back to Session properties and then call the matching Update method, which reads Session again
 * and pushes fresh values to the view, so Session holds the state that gets displayed. Actions
 * with lasting effects, such as resetting downloads, signing out, replacing downloads at a new
 * offline quality and redeeming a gift card, go through DialogManager dialogs whose button
 * callbacks do the work. The subscription-change, user-reload and trial-finish callbacks check
 * Disposed before touching the view, and Dispose detaches the handlers the constructor attached.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Hyena;

using Vernacular;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Local.Sync;
using Syroza.Selbevio.MobileCarrier;
using Syroza.Selbevio.MobileCarrier.Subscription;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.Player;
using Syroza.Selbevio.UI.Views;
using Syroza.Selbevio.Localization;

using Color = Android.Graphics.Color;

namespace Syroza.Selbevio.UI.Presenters {
    public class SettingsPresenter : Presenter<ISettingsView> {

        private const string TAG = "SettingsPresenter";
        
        public SettingsPresenter (ISettingsView view) : base(view, null)
        {
            // Name, icon and the PropertyChanged hook are set up only when a user is signed in;
            // after that, UpdateUserInfo re-applies name and icon on every PropertyChanged from
            // that user, whatever property changed.
            if (Session.CurrentUser != null) {
                view.SetUserName (Session.CurrentUser.Name);
                view.SetUserIcon (Session.CurrentUser.BigIcon);
                Session.CurrentUser.PropertyChanged += UpdateUserInfo;
            }

            // These run before any event subscription below, so the view is filled from Session
            // before a handler can fire; UpdateSubscriptionInfo itself also calls
            // UpdateSyncSettings, so sync state is pushed twice here.
            UpdateStreamingOptions ();
            UpdateSubscriptionInfo ();
            UpdateNetworkSettings ();
            UpdateSyncSettings ();
            UpdateAdvancedSettings ();
            
            // Setup events
            Session.ConnectionStatusChanged += OnConnectionStatusChanged;
            // This handler does its work through ThreadAssist.ProxyToMain, so view updates from
            // subscription changes run on the main thread.
            Session.SubscriptionMonitor.SubscriptionChangedEvent += OnSubscriptionChanged;
            
            view.RefreshNeeded += OnRefreshNeeded;
            view.SubscribeButtonActivated += OnSubscribeActivated;
            view.SignOutButtonActivated += OnSignOutActivated;
            view.GiftCardActivated += OnGiftCardActivated;
            view.TermsOfServiceActivated += view_TermsOfServiceActivated;
            view.PrivacyPolicyActivated += view_PrivacyPolicyActivated;
            view.UserActivated += view_UserActivated;
            View.ResetDownloadsActivated += view_ResetDownloadsActivated;
            
            view.WifiStreamQualityChosen += view_WifiStreamQualityChosen;
            view.CellularStreamQualityChosen += view_CellularStreamQualityChosen;
            view.OfflineStreamQualityActivated += view_OfflineStreamQualityActivated;
            view.OfflineStreamQualityChosen += view_OfflineStreamQualityChosen;
            view.AutoSyncSettingChosen += view_AutoSyncSettingChosen;
            
            // The header title goes through the Catalog localization lookup, like every
            // user-facing string in this presenter.
            view.HeaderView.Title = Catalog.GetString("Settings");
        }
        
        public bool AllowEmptyLogReasons { get; set; }

        /// <summary>
        /// Returns early after disposal or when no user is signed in, because it reads
        /// Session.CurrentUser again rather than using the sender.
        /// </summary>
        protected void UpdateUserInfo (object sender, EventArgs eventArgs)
        {
            if (Disposed || Session.CurrentUser == null) {
                return;
            }
            View.SetUserName(Session.CurrentUser.Name);
            View.SetUserIcon(Session.CurrentUser.BigIcon);
        }

        /// <summary>
        /// Handlers are removed before base.Dispose so no later session, subscription or view event
        /// reaches this presenter; PropertyChanged is removed from whichever user is current at
        /// this moment.
        /// </summary>
        public override void Dispose ()
        {
            Session.ConnectionStatusChanged -= OnConnectionStatusChanged;
            
            Session.SubscriptionMonitor.SubscriptionChangedEvent -= OnSubscriptionChanged;

            if (Session.CurrentUser != null) {
                Session.CurrentUser.PropertyChanged -= UpdateUserInfo;
            }
            
            View.RefreshNeeded -= OnRefreshNeeded;
            View.SubscribeButtonActivated -= OnSubscribeActivated;
            View.SignOutButtonActivated -= OnSignOutActivated;
            View.GiftCardActivated -= OnGiftCardActivated;
            View.TermsOfServiceActivated -= view_TermsOfServiceActivated;
            View.PrivacyPolicyActivated -= view_PrivacyPolicyActivated;
            View.UserActivated -= view_UserActivated;
            View.ResetDownloadsActivated -= view_ResetDownloadsActivated;
            View.WifiStreamQualityChosen -= view_WifiStreamQualityChosen;
            View.CellularStreamQualityChosen -= view_CellularStreamQualityChosen;
            View.OfflineStreamQualityActivated -= view_OfflineStreamQualityActivated;
            View.OfflineStreamQualityChosen -= view_OfflineStreamQualityChosen;
            View.AutoSyncSettingChosen -= view_AutoSyncSettingChosen;

            base.Dispose();
        }

        /// <summary>
        /// Disposed is checked inside the posted action rather than before posting, because the
        /// presenter can be disposed between the event and the moment the main thread runs it.
        /// </summary>
        void OnSubscriptionChanged (object sender, EventArgs e)
        {
            ThreadAssist.ProxyToMain (() => {
                if (!Disposed) {
                    UpdateSubscriptionInfo();
                    
                    // While in trial, the premium-quality option and trial-quality flag are forced
                    // on, replacing the unlimited/plus rule that UpdateStreamingOptions applied.
                    if (Session.CurrentUser.IsInTrial) {
                        UpdateTrialStreamingQuality ();
                    }
                }
            });
        }

        /// <summary>
        /// Connection changes only toggle which controls are enabled or visible; quality values are
        /// not re-read here.
        /// </summary>
        private void OnConnectionStatusChanged(object sender, ConnectionStatusArgs args)
        {
            UpdateNetworkStatus();
        }
        /// <summary>
        /// Also reused after a mobile trial finishes and after a successful gift card, so those
        /// flows end with the same full refresh.
        /// </summary>
        public void OnRefreshNeeded(object sender, EventArgs e)
        {
            Log.Info(TAG, "Refreshing Settings");
            
            // Reload the current user because the info here is generally more up-to-date
            //  than what was gathered when the app was last opened.
            Session.ReloadCurrentUser(delegate (User user) {
                if (!Disposed) {
                    UpdateSubscriptionInfo();
                }
            }, false);

            // Network and sync sections refresh at once from Session; the subscription section
            // waits for the user reload callback above, which skips the update if the presenter
            // was disposed meanwhile.
            UpdateNetworkSettings ();
            UpdateSyncSettings ();
        }
        
        private void view_ResetDownloadsActivated (object sender, EventArgs args)
        {
            // Without service access the tap is ignored, no dialog shown.
            if (!Session.IsSelbevioServiceAccessible) {
                return;
            }

            // Only the Positive button does anything: it calls ResetDownloads on the current
            // user's collection; Cancel has no handler and just closes.
            DialogManager.Show(
                Catalog.GetString("Are you sure you want to reset your downloads?"),
                Catalog.GetString("This will remove all songs, albums, and playlists from all your mobile devices."),
                new Dictionary<DialogButtonType, DialogButtonAttributes> {
                    {
                        DialogButtonType.Negative, new DialogButtonAttributes {
                            Title = Catalog.GetString("Cancel")
                        }
                    },
                    {
                        DialogButtonType.Positive, new DialogButtonAttributes {
                            Title = Catalog.GetString("Yes, reset"),
                            Activated = (o, e) => Session.CurrentUser.Collection.ResetDownloads()
                        }
                    }
                },
                true);
        }
        
        private void view_PrivacyPolicyActivated (object sender, EventArgs e)
        {
            // The Uri(string) constructor throws UriFormatException if the catalog value is not a
            // valid absolute URI.
            NavigationManager.NavigateToExternalUri (new Uri (SelbevioCatalog.PrivacyPolicyUrl));
        }

        private void view_TermsOfServiceActivated (object sender, EventArgs e)
        {
            NavigationManager.NavigateToExternalUri (new Uri (SelbevioCatalog.TermsOfServiceUrl));
        }

        void OnSubscribeActivated (object sender, EventArgs e)
        {
            // If the user is eligible for a mobile trial, start it
            // otherwise just send to the upsell popup

            if (!Session.IsSelbevioServiceAccessible) {
                return;
            }

            // Telus devices skip the mobile-trial path even when the account is eligible, and fall
            // through to the Plus or tracked-upgrade branches below.
            bool is_telus_phone = MobileCarrierHelper.MobileCarrierType == MobileCarrierType.Telus;

            if (Session.CurrentUser.CanGetMobileTrial && !is_telus_phone) {
                // The view is told the trial request started; the finish callback hops to the main
                // thread, returns if disposed, reports success and message, then triggers a full
                // refresh so the screen shows the new trial.
                View.OnStartMobileTrialStarted();

                SubscriptionUpsell.HandleStartMobileTrial (Session.CurrentUser, (success, message) => {
                    ThreadAssist.ProxyToMain (() => {
                        if (Disposed) {
                            return;
                        }
                        View.OnStartMobileTrialFinished(success, message);
                        OnRefreshNeeded (this, EventArgs.Empty);
                    });
                });

            } else if (Session.CurrentUser.IsPlusSubscriber) {
                // Plus subscribers are offered only the "unlimited" price entry; if PricingInfo is
                // null or lacks that key, the tap does nothing.
                if (Session.PricingInfo != null && Session.PricingInfo.ContainsKey("unlimited")) {
                    // Captured before Subscribe so the callback sees the state at tap time; inside
                    // this branch IsPlusSubscriber is already true, so the value equals IsIAP.
                    bool was_iap_plus = Session.CurrentUser.IsIAP && Session.CurrentUser.IsPlusSubscriber;
                    SubscriptionHelper.Subscribe(success => {
                        if (success && was_iap_plus) {
                            // After a successful upgrade by a former IAP Plus user, only iPad and
                            // iPhone device types go on to the last-step view; other devices stay
                            // here.
                            if (Session.DeviceType == SelbevioDeviceType.iPad || Session.DeviceType == SelbevioDeviceType.iPhone) {
                                NavigationManager.Navigate(typeof(ISubscriptionLastStepView));
                            }
                        }
                    }, Session.PricingInfo["unlimited"]);
                }
            } else {
                // Reached by users who are neither trial-eligible (or are on Telus) nor Plus; the
                // upgrade is started with the source tag "nav_bar_upgrade".
                SubscriptionHelper.TrackedSubscribe (sender, e, "nav_bar_upgrade", false);
            }
        }
        
        private void OnGiftCardActivated (object sender, EventArgs e)
        {
            // Nag events stay suppressed while the redeem dialog and its result dialog are up;
            // Dismiss here and OK on the result dialog in OnApplyGiftCardCode turn them back on.
            Session.SubscriptionMonitor.SuppressNagEvents = true;

            // The field Name "code" is the key the Positive handler reads back from args.FieldData
            // to get the entered text.
            IList<DialogInputField> fields = new List<DialogInputField> (1);
            fields.Add (new DialogInputField {
                Name = "code",
                Hint = SelbevioCatalog.Code
            });
            
            var actions = new Dictionary<DialogButtonType, DialogButtonAttributes> (2) {
                [DialogButtonType.Positive] = new DialogButtonAttributes {
                    Title = SelbevioCatalog.Ok,
                    Activated = (o, args) => OnApplyGiftCardCode (args.FieldData ["code"])
                },
                [DialogButtonType.Negative] = new DialogButtonAttributes {
                    Title = SelbevioCatalog.Dismiss,
                    Activated = (o, args) => Session.SubscriptionMonitor.SuppressNagEvents = false
                }
            };

            DialogManager.Show (SelbevioCatalog.RedeemGiftCard, null, actions, fields, true);
        }

        private void OnApplyGiftCardCode (string code)
        {
            View.OnGiftCardApplyStarted ();

            // The entered code is sent as-is to ApplyRedemptionCode; the outcome is handled in the
            // callback below.
            SelbevioServices.WebService.ApplyRedemptionCode (result => {
                var actions = new Dictionary<DialogButtonType, DialogButtonAttributes> (1) {
                    [DialogButtonType.Positive] = new DialogButtonAttributes {
                        Title = SelbevioCatalog.Ok,
                        Activated = (o, args) => Session.SubscriptionMonitor.SuppressNagEvents = false
                    }
                };

                // Outcome by case: a null result shows no dialog and reports failure; a failed
                // result or missing Result shows the generic error; otherwise the thank-you dialog
                // and a refresh appear only when the "success" entry is found and true, else the
                // error dialog shows the server's "message", which stays null if absent.
                bool success = false;
                if (result != null) {
                    if (result.Success && result.Result != null) {
                        var data = result.Result;
                        string message = null;
                        data.TryGetValue ("message", out message);

                        if (data.TryGetValue ("success", out success) && success) {
                            DialogManager.Show (SelbevioCatalog.ThankYouExclamation, message, actions, true);
                            OnRefreshNeeded (this, EventArgs.Empty);
                        } else {
                            DialogManager.Show (SelbevioCatalog.ErrorString, message, actions, true);
                        }
                    } else {
                        DialogManager.Show (SelbevioCatalog.ErrorString, SelbevioCatalog.GenericError, actions, true);
                    }
                }

                // Runs for every outcome, including a null result, so the view can always leave
                // its in-progress state.
                View.OnGiftCardApplyFinished (success);
            }, code);
        }

        private void OnSignOutActivated (object sender, EventArgs args)
        {
            var actions = new Dictionary<DialogButtonType, DialogButtonAttributes> (2);
            
            DialogButtonAttributes positive = new DialogButtonAttributes ();
            positive.Title = Catalog.GetString ("OK");
            // Sign-out with reason UserDeauthenticated runs only from the button given this
            // attribute set; the other attribute set has no Activated handler and just closes the
            // dialog.
            positive.Activated = (o2, e) => Session.SignOutCurrentUser (DeauthenticationReason.UserDeauthenticated);
            
            DialogButtonAttributes negative = new DialogButtonAttributes ();
            negative.Title = Catalog.GetString ("Cancel");
            
            actions [DialogButtonType.Negative] = positive;
            actions [DialogButtonType.Positive] = negative;
            
            DialogManager.Show (
                Catalog.GetString ("Sign out?"),
                Catalog.GetString ("You will need to re-download your music upon signing back in."),
                actions,
                false
            );
        }

        /// <summary>
        /// Only a real change is written to Session and re-rendered; choosing the quality already
        /// set does nothing. The cellular handler follows the same rule.
        /// </summary>
        private void view_WifiStreamQualityChosen (object sender, StreamQuality quality)
        {
            if (quality != Session.WifiStreamQuality) {
                Session.WifiStreamQuality = quality;
                UpdateNetworkSettings ();
            }
        }

        private void view_CellularStreamQualityChosen (object sender, StreamQuality quality)
        {
            if (quality != Session.CellularStreamQuality) {
                Session.CellularStreamQuality = quality;
                UpdateNetworkSettings ();
            }
        }

        /// <summary>
        /// The offline-quality picker opens only when downloads can run now: setting None always
        /// blocks it, WifiOnly blocks it while no Wi-Fi is available, and each block shows a dialog
        /// pointing to the download settings instead.
        /// </summary>
        private void view_OfflineStreamQualityActivated (object sender, EventArgs args)
        {
            var setting = Session.EnableAutoSyncing;
            
            if (setting == AutoSyncSetting.None) {
                ShowOfflineQualityChangeFailedMessage (Catalog.GetString ("To change your sound quality, please update your downloads settings to allow downloads."));
                return;
            }
            
            if (setting == AutoSyncSetting.WifiOnly && !Session.IsWifiConnectionAvailable) {
                ShowOfflineQualityChangeFailedMessage (Catalog.GetString ("To change your sound quality, connect to Wi-Fi or update your downloads settings to allow cellular downloads."));
                return;
            }
            
            View.ShowOfflineQualitySettings();
        }
        
        /// <summary>
        /// A new offline quality is never applied directly; both buttons of the confirmation dialog
        /// apply it, so a change always passes through ConfirmOfflineQualityChange.
        /// </summary>
        private void view_OfflineStreamQualityChosen (object sender, StreamQuality quality)
        {
            if (quality != Session.OfflineStreamQuality) {
                ConfirmOfflineQualityChange(quality);
            }
        }
        private void view_AutoSyncSettingChosen (object sender, AutoSyncSetting setting)
        {
            // The new value is stored in Session and then handed to the sync controller through
            // UpdateSyncSettings.
            if (setting != Session.EnableAutoSyncing) {
                Session.EnableAutoSyncing = setting;
                UpdateSyncSettings ();
            }
        }
        
        /// <summary>
        /// Clears stored offline audio and the sync engine's list first, then calls CheckSyncNeeded
        /// so the sync engine re-evaluates downloads from an empty state.
        /// </summary>
        private void ResyncDownloads()
        {
            Session.OfflineAudio.Clear();
            Session.OfflineSync.SyncEngine.ClearSyncList();
            Session.OfflineSync.CheckSyncNeeded(null, true);
        }
        
        /// <summary>
        /// Shown with an empty title; Close just dismisses, while the Settings button opens the
        /// auto-sync settings so the user can allow downloads.
        /// </summary>
        private void ShowOfflineQualityChangeFailedMessage(string message)
        {
            IDictionary<DialogButtonType, DialogButtonAttributes> actions = new Dictionary<DialogButtonType, DialogButtonAttributes>(2);
            actions[DialogButtonType.Positive] = new DialogButtonAttributes()
            {
                Title = Catalog.GetString("Close") 
            };
            actions[DialogButtonType.Negative] = new DialogButtonAttributes()
            {
                Title = Catalog.GetString("Settings"),
                Activated = (object sender, DialogButtonEventArgs e) => View.ShowAutoSyncSettings()
            };

            DialogManager.Show(string.Empty, message, actions, true);
        }
        
        /// <summary>
        /// Both buttons apply the new quality: "Replace all" first wipes and resyncs existing
        /// downloads, "No" keeps current downloads and affects only future ones.
        /// </summary>
        private void ConfirmOfflineQualityChange(StreamQuality quality)
        {         
            IDictionary<DialogButtonType, DialogButtonAttributes> actions = new Dictionary<DialogButtonType, DialogButtonAttributes>(2);
            actions[DialogButtonType.Positive] = new DialogButtonAttributes()
            {
                Title = Catalog.GetString("Replace all"),
                Activated = delegate { ResyncDownloads(); OnOfflineQualityChanged (quality); }
            };
            actions[DialogButtonType.Negative] = new DialogButtonAttributes()
            {
                Title = Catalog.GetString("No"),
                Activated = delegate { OnOfflineQualityChanged (quality); }
            };
            
            // The kbps figure in the message is (int)quality, the enum's numeric value, not a
            // bitrate looked up from ClientDefaultSettings.
            DialogManager.Show (string.Empty, Catalog.Format (Catalog.GetString ("All future downloads will be downloaded at {0} kbps. Do you also want to remove all your current downloads and replace them with songs using this selection?",
                "{0} is the bit rate in kilobits per second"), (int)quality), actions, true);
        }
        
        /// <summary>
        /// Stores the quality, then refreshes the quality rows and re-pushes the auto-sync setting.
        /// </summary>
        private void OnOfflineQualityChanged (StreamQuality quality)
        {
            Session.OfflineStreamQuality = quality;
            UpdateNetworkSettings ();
            UpdateSyncSettings ();
        }
        
        /// <summary>
        /// Account type text: with no upsell it is the unlimited string, with an upsell its
        /// AccountTypeMessage, and for a Plus subscriber the select string replaces either. An
        /// upsell also shows the subscribe button with its Action and headers; without one the
        /// button is hidden and an end date, if any, becomes a days-remaining text.
        /// </summary>
        private void UpdateSubscriptionInfo ()
        {            
            var upsell = SubscriptionUpsell.GetUpsellForUser(Session.CurrentUser, true);
            
            // Set account type message
            string subscription_time_message = string.Empty;
            string account_type_message = upsell == null ? 
                    SelbevioCatalog.UnlimitedSubTypeString :
                    upsell.AccountTypeMessage;
            
            if (Session.CurrentUser != null && Session.CurrentUser.IsPlusSubscriber) {
                account_type_message = SelbevioCatalog.SelectSubTypeString;
            }
                  
            // Upsell isn't necessarily nil; it could be e.g. student upsell
            if (upsell != null) {
                View.SetSubscribeButtonVisible(true);
                View.SetSubscribeButtonTitle(upsell.Action);
                
                // Show trial upsell and unlimited message, you get to come back and try again message for people who aren't eligible
                View.SetSubscriptionHeaders(upsell.Title, upsell.Message);
                
            } else {
                View.SetSubscribeButtonVisible(false);
                
                // Show trial days remaining
                if (Session.CurrentUser.HasEndDate) {
                    subscription_time_message = SelbevioCatalog.GetCompDaysRemainingString(Session.CurrentUser.EndDate);
                }
            }
            View.SetAccountType(account_type_message, subscription_time_message);
            // Downloads are shown only for a signed-in user who is not IsFreeRadio, and the
            // auto-sync state is then pushed again to view and sync controller.
            View.SetDownloadsSectionVisible (Session.CurrentUser != null && !Session.CurrentUser.IsFreeRadio);
            UpdateSyncSettings ();
        }

        /// <summary>
        /// All five controls follow IsSelbevioServiceAccessible together, so going offline hides
        /// streaming, download-quality and reset rows and disables subscribe and gift card.
        /// </summary>
        private void UpdateNetworkStatus ()
        {
            bool is_connected = Session.IsSelbevioServiceAccessible;

            View.SetSubscribeButtonEnabled (is_connected);
            View.SetGiftCardButtonEnabled (is_connected);
            View.SetStreamingSectionVisible (is_connected);
            View.SetDownloadsQualityVisible (is_connected);
            View.SetResetDownloadsVisible (is_connected);
        }

        /// <summary>
        /// Each quality is shown with a bitrate taken from ClientDefaultSettings when loaded;
        /// otherwise the enum's own integer value is used as the bitrate.
        /// </summary>
        private void UpdateNetworkSettings ()
        {
            if (Session.ClientDefaultSettings != null) {
                View.SetWifiStreamQuality (Session.WifiStreamQuality, Session.ClientDefaultSettings.GetBitrateForStreamQuality (Session.WifiStreamQuality));
                View.SetCellularStreamQuality (Session.CellularStreamQuality, Session.ClientDefaultSettings.GetBitrateForStreamQuality (Session.CellularStreamQuality));
                View.SetOfflineStreamQuality (Session.OfflineStreamQuality, Session.ClientDefaultSettings.GetBitrateForStreamQuality (Session.OfflineStreamQuality));

            } else {
                View.SetWifiStreamQuality (Session.WifiStreamQuality, (int) Session.WifiStreamQuality);
                View.SetCellularStreamQuality (Session.CellularStreamQuality, (int) Session.CellularStreamQuality);
                View.SetOfflineStreamQuality (Session.OfflineStreamQuality, (int) Session.OfflineStreamQuality);
            }

            // Ends with UpdateNetworkStatus, so every quality refresh also re-applies the
            // connection-dependent visibility.
            UpdateNetworkStatus ();
        }

        /// <summary>
        /// Besides the view, this pushes the value into the sync controller's AutoSync, so code
        /// that changes EnableAutoSyncing and skips this method leaves syncing behind the setting.
        /// </summary>
        private void UpdateSyncSettings ()
        {
            View.SetAutoSyncStatus (Session.EnableAutoSyncing);
            Session.OfflineSync.SyncEngine.Controller.AutoSync = Session.EnableAutoSyncing;
        }

        private void UpdateAdvancedSettings ()
        {
            // With no signed-in user the advanced section is reported as absent.
            View.SetHasAdvancedSettings (Session.CurrentUser == null ? 
                false : Session.CurrentUser.HasAdvancedSettings);
        }

        private void UpdateStreamingOptions ()
        {
            IList<KeyValuePair<StreamQuality, int>> available_stream_qualities = new List<KeyValuePair<StreamQuality, int>> ();
            // Defaults used only when ClientDefaultSettings is null: High for Wi-Fi and offline,
            // Low for cellular, and no asterisk quality.
            StreamQuality mobile_wifi = StreamQuality.High;
            StreamQuality mobile_cellular = StreamQuality.Low;
            StreamQuality mobile_offline = StreamQuality.High;
            StreamQuality premium_quality = StreamQuality.VeryHigh;
            StreamQuality asterisk_quality = StreamQuality.Unknown;
            
            if (Session.ClientDefaultSettings != null) {
                var settings = Session.ClientDefaultSettings;
                available_stream_qualities = settings.OrderedAvailableBitrates;
                mobile_wifi = settings.RecommendedBitrateMobileWifi;
                mobile_cellular = settings.RecommendedBitrateMobileCellular;
                mobile_offline = settings.RecommendedBitrateMobileOffline;
                premium_quality = settings.PremiumBitrate;
                asterisk_quality = settings.AsteriskQuality;
            } else {
                // Users with both HasUseAac and HasMobileAacSettings get four options in ascending
                // order, VeryLow 64, Low 96, High 192, VeryHigh 320, with VeryHigh as premium;
                // everyone else gets Low 96 and High 192 and a premium of Unknown.
                bool is_test_group = Session.CurrentUser != null 
                    && Session.CurrentUser.HasUseAac
                    && Session.CurrentUser.HasMobileAacSettings;
                
                if (is_test_group) {
                    available_stream_qualities.Add (new KeyValuePair<StreamQuality, int> (StreamQuality.VeryLow, 64));
                }
                available_stream_qualities.Add (new KeyValuePair<StreamQuality, int> (StreamQuality.Low, 96));
                available_stream_qualities.Add (new KeyValuePair<StreamQuality, int> (StreamQuality.High, 192));
                if (is_test_group) {
                    available_stream_qualities.Add (new KeyValuePair<StreamQuality, int> (StreamQuality.VeryHigh, 320));
                    premium_quality = StreamQuality.VeryHigh;
                } else {
                    premium_quality = StreamQuality.Unknown;
                }
            }

            // Premium quality is offered to unlimited or Plus users; OnSubscriptionChanged later
            // overrides this while a trial is active.
            View.SetPremiumStreamQualityAvailable (Session.CurrentUser.HasUnlimited || Session.CurrentUser.IsPlusSubscriber);
            View.SetAvailableStreamQualityOptions (available_stream_qualities,
                mobile_wifi, mobile_cellular, mobile_offline, premium_quality, asterisk_quality);
        }

        private void UpdateTrialStreamingQuality ()
        {
            // Called only from OnSubscriptionChanged after IsInTrial was found true, so in
            // practice both flags are set to true.
            View.SetPremiumStreamQualityAvailable (Session.CurrentUser.IsInTrial);
            View.SetInTrialQuality (Session.CurrentUser.IsInTrial);
        }

        private void view_UserActivated (object sender, EventArgs args)
        {
            // Navigates to the signed-in user's own page by passing the user object as the target.
            NavigationManager.Navigate (Session.CurrentUser);
        }
    }
}
