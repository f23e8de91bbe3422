/*
 * Holds the app-wide user session. It builds the web service and the offline, metrics and
 * notification parts, keeps preferences in settings, and tracks authentication, network and
 * maintenance state, keeping PubSub and other processes in step with them. Platform subclasses
 * supply the abstract factories and device facts, and InitializeSession must run first because it
 * creates the web service and every monitor the rest of the class reads. Most state lives in
 * Services.Settings, with a few cached fields (current user, manual-offline flag, pricing) that
 * are dropped when another process reports a settings change over the message bus. Authentication
 * runs from the web service's status events, through user loading and device key registration,
 * into UpdateSessionStatus, which raises session events and re-evaluates PubSub.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Globalization;
using Hyena;
using Hyena.Json;
using Hyena.Net;
using Hyena.Net.OAuth;
using Syroza;
using Syroza.Crypto;
using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Ipc;
using Syroza.Selbevio.Ipc.Messages;
using Syroza.Selbevio.Local;
using Syroza.Selbevio.Local.Sqlite;
using Syroza.Selbevio.Local.Sync;
using Syroza.Selbevio.Localization;
using Syroza.Selbevio.MobileCarrier.Subscription;
using Syroza.Settings;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.Player;
using Syroza.Selbevio.Player.AudioFx;
using Syroza.Selbevio.Reporting;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Views;
using Syroza.Selbevio.Util;
using Util;

namespace Syroza.Selbevio
{
    public abstract class SessionImplementationBase : IUserService
	{
	    /// <summary>
	    /// Log tag, and also the stem of the IPC sender name ("Session.FG" or "Session.BG") that
	    /// lets a process skip its own bus messages.
	    /// </summary>
	    private const string TAG = "Session";

		/// <summary>
		/// Reads as true when missing and is written false by InitializeSession, so IsFirstRun is
		/// true only for the launch that finds it unset, including the first launch after a
		/// settings Clear.
		/// </summary>
		const string IS_FIRST_RUN = "IsFirstRun";
		/// <summary>
		/// One-shot setting: it defaults to true and is cleared the first time
		/// UpdateForceUserToHome finds a phone user with a music feed.
		/// </summary>
		const string FORCE_USER_TO_HOME = "ForceUserToHome";
        /// <summary>
        /// Settings key holding the pricing dictionary as a JSON object of objects, keyed like the
        /// dictionary.
        /// </summary>
        const string PRODUCT_PRICING_SETTINGS_KEY = "PRODUCT_PRICING";

        /// <summary>
        /// Field names inside each cached pricing entry; StorePricingInfoInCache and
        /// GetPricingInfoFromCache must use the same four.
        /// </summary>
        const string PRICING_INFO_ID = "id";
        const string PRICING_INFO_NAME = "name";
        const string PRICING_INFO_PRICE = "price";
        const string PRICING_INFO_STANDARD_PRICE = "standardPrice";

        /// <summary>
        /// 86,400,000 ms, given to ServicePointManager at the end of InitializeSession so
        /// persistent HTTP connections may stay idle for a day.
        /// </summary>
        const int MAX_SERVICE_POINT_IDLE_TIME = 24 * 60 * 60 * 1000;  // 24 hours in milliseconds.

        private const int become_master_timeout_rand_max = 15;
      
        /// <summary>
        /// Filled lazily from the settings cache by the PricingInfo getter; null until read or set.
        /// </summary>
        private Dictionary<String, ProductPricing> pricing_info;

        public abstract IMessageBus MessageBus { get; }
        protected abstract SelbevioOAuth2Service CreateWebService ();
        protected abstract IObjectModels CreateObjectModels ();
        protected abstract Images CreateImages ();
        protected abstract SubscriptionMonitor CreateSubscriptionMonitor ();
        protected abstract IOfflineAudio CreateOfflineAudio ();
        protected abstract OfflineSync CreateOfflineSync ();
        protected abstract IOfflineAudioDatabase CreateOfflineAudioDatabase ();
        protected abstract IMetrics CreateMetrics ();
        public abstract Collection CreateCollectionForUser (User user);
        public abstract string AppId { get; }
        public abstract string AppVersion { get; }
        public abstract string AppIdentifier { get; }
        public abstract string SystemModel { get; }
        public abstract string SystemVersion { get; }
        public abstract SelbevioDeviceType DeviceType { get; }
        public abstract string DeviceId { get; set; }
        protected abstract string OAuthClientId { get; }
        protected abstract string OAuthClientSecret { get; }
        public abstract bool AdvertisingEnabled { get; }
        public abstract bool IsTablet { get; }
        protected abstract ISettings Settings { get; }
        public abstract void ExitApplication ();
        protected abstract IBillingNotificationService CreateBillingNotificationService ();

        /// <summary>
        /// These stream quality defaults apply until UpdateClientDefaultSettings replaces them with
        /// server recommendations; they are only the fallback passed to Settings.Get, so a stored
        /// user choice takes precedence.
        /// </summary>
        public SessionImplementationBase ()
		{
            // Per-instance id, logged at initialization to tell session instances apart.
            Guid = Guid.NewGuid();
            WifiStreamQualityDefault = StreamQuality.High;
            CellularStreamQualityDefault = StreamQuality.Low;
            OfflineStreamQualityDefault = StreamQuality.High;
        }

        public Guid Guid { get; private set; }

        /// <summary>
        /// A read falls back to the settings cache whenever the field is null; a write updates both
        /// the field and the cache, so assigning null stores an object with no entries, and the
        /// next read builds an empty dictionary from it.
        /// </summary>
        public Dictionary<String, ProductPricing> PricingInfo
        {
            get {
                if(pricing_info == null)
                {
                    pricing_info = GetPricingInfoFromCache();
                }

                return pricing_info;
            }
            set
            {
                pricing_info = value;
                StorePricingInfoInCache(value);
            }
        }

        /// <summary>
        /// Writes each entry as {id, name, price, standardPrice} under its dictionary key,
        /// replacing whatever was cached; a null dictionary writes an object with no entries.
        /// </summary>
        private void StorePricingInfoInCache(Dictionary<String, ProductPricing> newValue)
        {
            JsonObject chunkPricing = new JsonObject();

            if(newValue != null)
                foreach (var pricing in newValue)
                {
                    var newPricing = pricing.Value;

                    var pricingInfo = new JsonObject();
                    pricingInfo.Add(PRICING_INFO_ID, newPricing.Id);
                    pricingInfo.Add(PRICING_INFO_NAME, newPricing.Name);
                    pricingInfo.Add(PRICING_INFO_PRICE, newPricing.Price);
                    pricingInfo.Add(PRICING_INFO_STANDARD_PRICE, newPricing.StandardPrice);

                    chunkPricing.Add(pricing.Key, pricingInfo);
                }

            Services.Settings.Set (PRODUCT_PRICING_SETTINGS_KEY, chunkPricing.ToString());
        }

        /// <summary>
        /// Returns null when the key is absent or the text does not parse; entries whose value
        /// isn't a JSON object are skipped, and missing fields come back as null strings.
        /// </summary>
        private Dictionary<String, ProductPricing> GetPricingInfoFromCache()
        {
            String pricingJson;
            if (!Services.Settings.TryGetValue<string>(PRODUCT_PRICING_SETTINGS_KEY, out pricingJson))
                return null;

            var json = JsonObject.FromString(pricingJson);

            if (json == null)
                return null;

            Dictionary<String, ProductPricing> outputDictionary = new Dictionary<String, ProductPricing>();
            if(json != null)
                foreach(var content in json)
                {
                    var chunk = content.Value as JsonObject;

                    if (chunk != null)
                    {
                        var newValue = new ProductPricing();

                        newValue.Id = chunk.GetValueOrDefault<String>(PRICING_INFO_ID);
                        newValue.Name = chunk.GetValueOrDefault<String>(PRICING_INFO_NAME);
                        newValue.Price = chunk.GetValueOrDefault<String>(PRICING_INFO_PRICE);
                        newValue.StandardPrice = chunk.GetValueOrDefault<String>(PRICING_INFO_STANDARD_PRICE);

                        outputDictionary.Add(content.Key, newValue);
                    }
                }

            return outputDictionary;
        }

        /// <summary>
        /// Subscribed in InitializeSession and removed only after a non-empty price list arrives,
        /// so each connection status change retries the fetch until one succeeds.
        /// </summary>
        private void session_SetupPricing_ConnectionStatusChanged (object sender, ConnectionStatusArgs e)
        {
            UpdatePricingInfo();
        }

        /// <summary>
        /// Gets the price and iap info from server.
        /// </summary>
        /// <param name="checkForTakeovers">If set to <c>true</c> check for takeovers.</param>
        public void UpdatePricingInfo(bool checkForTakeovers = false)
        {
            // Offline or signed-out calls skip the server; with checkForTakeovers they go straight
            // to the takeover check, which then works with whatever prices are cached.
            if (Session.IsNetworkConnectionAvailable && Session.IsAuthenticated)
                SelbevioServices.WebService.GetPriceAndIapInfo (delegate(SelbevioResult<Dictionary<String, ProductPricing>> pricingInfo)
                {
                    // An empty or failed result leaves the cached prices and the retry
                    // subscription in place, and no takeover check runs for this call.
                    if(pricingInfo.Result != null && pricingInfo.Result.Count > 0)
                    {
                        Session.PricingInfo = pricingInfo.Result;
                        Session.ConnectionStatusChanged -= session_SetupPricing_ConnectionStatusChanged;

                        if(checkForTakeovers)
                            CheckForStartupTakeoversWithPrices();
                    }
                });
            else
                if (checkForTakeovers)
                    CheckForStartupTakeoversWithPrices();
        }

        /// <summary>
        /// Checks for startup takeovers with prices.
        /// </summary>
        private void CheckForStartupTakeoversWithPrices ()
        {
            // Not logged in
            if (Session.CurrentUser == null)
                return;

            // If the user didn't see the SELBEVIO select takeover cancel in app message on a previous application visit, show it now.
            if (Session.ClientDefaultSettings != null
                && Session.ClientDefaultSettings.IsPlusAvailable
                && Session.ShouldShowSelbevioSelectTakeover
                && !Session.ShouldShowTrialExpiredModal) // Bail if we are showing the expired dialog.
            {
                // At most one takeover is shown, in this priority: the select takeover (held back
                // while the trial-expired modal is pending), then the trial-ended upsell, then the
                // auto-trial notice.
                NavigationManager.Navigate (typeof (ISelbevioSelectTakeoverView));
            }
            else if (Session.CurrentUser.HasExpiredTrialMessage)
            {
                SubscriptionHelper.ShowTrialEndedUpsell ();
            }
            else if (Session.ShouldShowAutoTrialStartMessage)
            {
                SubscriptionMonitor.ShowAutoTrialStartedMessage ();
            }
        }

        /// <summary>
        /// These are set once by InitializeSession; ClientDefaultSettingsMonitor is created only in
        /// the foreground process.
        /// </summary>
        public ClientDefaultSettingsMonitor ClientDefaultSettingsMonitor { get; private set; }
        public SubscriptionMonitor SubscriptionMonitor { get; private set; }
        public RequestCacheMonitor RequestCacheMonitor { get; private set; }
        public virtual IObjectModels ObjectModels { get; private set; }
        public virtual IImages Images { get; private set; }
        /// <summary>
        /// Write-only fallbacks for the stream quality getters below, seeded by the constructor and
        /// replaced by UpdateClientDefaultSettings.
        /// </summary>
        public StreamQuality WifiStreamQualityDefault { private get; set; }
        public StreamQuality CellularStreamQualityDefault { private get; set; }
        public StreamQuality OfflineStreamQualityDefault { private get; set; }
        public IOfflineAudio OfflineAudio { get; private set; }
        public OfflineSync OfflineSync { get; private set; }
        public IOfflineAudioDatabase OfflineAudioDatabase { get; private set; }
        public IMetrics Metrics { get; private set; }
        public NotificationMonitor NotificationMonitor { get; private set; }
        protected SelbevioOAuth2Service OAuth2WebService { get; set; }

        /// <summary>
        /// Start at these values, are overwritten from settings in InitializeSession, and are
        /// overwritten again from server defaults by UpdateClientDefaultSettings, which also stores
        /// them.
        /// </summary>
        public int SelectDownloadLimits = 25;
        public int FirstDayDailyDownloadLimit = 50;
        public int StandardDailyDownloadLimit = 25;

        /// <summary>
        /// Hook for subclasses to add launch events; the base sends only the Segment launch events.
        /// InitializeSession calls it once, in the foreground process only.
        /// </summary>
        protected virtual void SendLaunchedEvents ()
        {
            SendSegmentLaunchedEvents ();
        }

        protected void SendLoginReportingEvent ()
        {
            // Reports only from a foreground, signed-in process with an advertising id and a live
            // connection; when the connection is down at Ready, OnSessionStatusChanged defers this
            // call until it returns.
            if (IsInBackgroundProcess || AdvertisingId == null || !OAuth2WebService.IsConnectionAvailable || !IsAuthenticated)
            {
                return;
            }

            var eventData = new JsonObject {
                { "advertiserId", AdvertisingId },
                { "idfv", IDFV },
                { "mobileCookie", MobileCookie },
                { "deviceId", DeviceId },
                { "appVersion", AppVersion },
                { "adTrackingEnabled", AdvertisingEnabled },
            };

            // Published with a callback that ignores the result, so a failed publish is neither
            // logged nor retried.
            var kafkaEvent = new KafkaEvent (KafkaEventType.FBAttributed, eventData);
            kafkaEvent.Publish (success => { });
        }

        protected void SendSegmentLaunchedEvents ()
        {
            // Identify runs before the events so that they are attributed to the signed-in user.
            if (Session.IsAuthenticated)
            {
                Metrics.IdentifySegmentUser (Session.CurrentUser);
            }

            var properties = new Dictionary<string, object> ();
            // IsFirstRun is set earlier in InitializeSession, so firstLaunch is sent only on the
            // launch that found the first-run setting unset.
            if (IsFirstRun)
            {
                properties.Add ("firstLaunch", true);
            }

            // Both events carry the same property dictionary.
            Metrics.SendSegmentEvent (SegmentIOEventType.OpenedApp, properties, null);
            Metrics.SendSegmentEvent (SegmentIOEventType.AppLaunched, properties, null);
        }

        /// <summary>
        /// Virtual factories with plain defaults; InitializeSession calls each one once.
        /// </summary>
        protected virtual IDatabaseTrimMonitor CreateDatabaseTrimMonitor ()
        {
            return new DatabaseTrimMonitor ();
        }

        protected virtual RequestCacheMonitor CreateRequestCacheMonitor ()
        {
            return new RequestCacheMonitor ();
        }

        protected virtual NotificationMonitor CreateNotificationMonitor ()
        {
            return new NotificationMonitor ();
        }

        /// <summary>
        /// A foreground process sends as "Session.FG" and a background one as "Session.BG";
        /// OnIPCMessageAvailable drops messages carrying its own name so a process never reacts to
        /// its own broadcasts.
        /// </summary>
        private string IpcMessageSenderName
        {
            get { return TAG + (IsInBackgroundProcess ? ".BG" : ".FG"); }
        }

        protected virtual void ConfigureWebService ()
        {
            // Credentials are built even when there is no web service; in that case they are
            // dropped after the stored authorization string is loaded into them.
            var credentials = new OAuth2Credentials () {
                ClientId = OAuthClientId,
                ClientSecret = OAuthClientSecret,
                Scope = "trusted"
            };

            // Keeps the securely stored authorization string in step with the credentials; the
            // comparison skips the write, and with it a settings broadcast to other processes,
            // when nothing changed.
            credentials.Changed += (o, e) => {
                string stored = OAuthAuthorizationString;
                string current = credentials.GetAuthorizationString ();
                if (stored != current)
                {
                    OAuthAuthorizationString = current;
                }
            };
            // Restores the last saved authorization, so a device that was signed in starts
            // authorized without a new login.
            credentials.SetAuthorizationString (OAuthAuthorizationString);

            if (OAuth2WebService == null)
            {
                return;
            }

            OAuth2WebService.Credentials = credentials;
            // Example: AppId "x" and AppVersion "2.0" give the user agent "Selbevio.Net; x/2.0".
            OAuth2WebService.UserAgent = String.Format ("Selbevio.Net; {0}/{1}", AppId, AppVersion);
            OAuth2WebService.AcceptLanguage = CurrentLanguage;
            // These handlers tie service events to session status, connection status and the
            // invalid-device sign-out flow.
            OAuth2WebService.AuthenticationStatusChanged += OnServiceAuthenticationStatusChanged;
            OAuth2WebService.MaintenanceModeChanged += OnSelbevioServiceMaintenanceModeChanged;
            OAuth2WebService.InvalidDeviceIdDetected += OnSelbevioServiceInvalidDeviceIdDetected;
        }

        /// <summary>
        /// Order matters: settings migrate before anything reads them, the web service and
        /// SelbevioServices exist before ConfigureWebService, and the offline objects are created
        /// before the foreground and background decisions further down, since IsInBackgroundProcess
        /// is derived from OfflineSync.
        /// </summary>
        public virtual void InitializeSession ()
        {
            // Migrate settings from prior app versions.
            if (ShouldMigrateSettings) 
            {
                MigrateSettings ();
            }

            // Both statuses start Uninitialized; the first UpdateSessionStatus moves them on.
            CurrentSessionStatus = SessionStatus.Uninitialized;
            PreviousSessionStatus = SessionStatus.Uninitialized;

            OAuth2WebService = CreateWebService ();

            // Private server setup
            SelbevioServices.Implementation = new SelbevioServices (Settings, OAuth2WebService, CreateDatabaseTrimMonitor());
            // From here on every settings change is checked for a manual-offline toggle and
            // relayed to other processes.
            Services.Settings.PropertyChanged += OnSettingsPropertyChanged;  // Listen away, my brother.

            ConfigureWebService ();
            if (String.IsNullOrEmpty (DeviceId))
            {
                Hyena.Log.Wtf(TAG, "DeviceId was empty");
            }

            // Check for first run.
            if (Services.Settings.Get (IS_FIRST_RUN, true))
            {
                IsFirstRun = true;
                Services.Settings.Set (IS_FIRST_RUN, false);
            }

            // Runs here for a user restored from settings; OnOAuthAuthenticationComplete runs it
            // again after a fresh login.
            UpdateForceUserToHome ();

            Hyena.Log.Info(TAG, "Session initializing. Version {0}, Device ID {1} ({2})",
                           AppVersion, DeviceId, Guid);

            MaintenanceModeMonitor = CreateMaintenanceModeMonitor ();

            ObjectModels = CreateObjectModels ();

            Images = CreateImages ();
            SubscriptionMonitor = CreateSubscriptionMonitor ();

            RequestCacheMonitor = CreateRequestCacheMonitor ();
            OfflineAudioDatabase = CreateOfflineAudioDatabase ();
            OfflineAudio = CreateOfflineAudio ();
            // Until this assignment OfflineSync is null and IsInBackgroundProcess reads true; if
            // the subclass returns null here, the session behaves as the background process from
            // now on.
            OfflineSync = CreateOfflineSync ();

            NotificationMonitor = CreateNotificationMonitor ();

            // Retries pricing on each connection change until UpdatePricingInfo gets a non-empty
            // result and unsubscribes.
            Session.ConnectionStatusChanged += session_SetupPricing_ConnectionStatusChanged;

            // The foreground gets the client-defaults monitor, real metrics and the launch events;
            // the background process gets BackgroundMetrics and sends no launch events.
            if (!IsInBackgroundProcess)
            {
                ClientDefaultSettingsMonitor = new ClientDefaultSettingsMonitor ();
                Metrics = CreateMetrics ();
                SendLaunchedEvents ();
            }
            else
            {
                Metrics = new BackgroundMetrics ();
            }

            if (OAuth2WebService != null)
            {
                // Seeds the service's status from the restored credentials, so its later status
                // events start from the right state.
                OAuth2WebService.SetAuthenticationStatus (IsAuthenticated ? AuthenticationStatus.Authenticated : AuthenticationStatus.NotAuthenticated);
            }

            if (!IsInBackgroundProcess)
            {
                // Player hooks can only be attached once the player frontend has an
                // implementation; a device that has never reported (timestamp 0) sends its info as
                // soon as that happens.
                SelbevioPlayerFrontend.ImplementationReady += () => {
                    SelbevioPlayerFrontend.MasterPlayerChanged += OnMasterPlayerChanged;
                    SelbevioPlayerFrontend.PlayerStateDataChanged += (o, e) => 
                    {
                        // Every player state change asks for a device update; UpdateDeviceInfo
                        // limits this to one request per 24 hours.
                        UpdateDeviceInfo();
                    };
                    if (LastDeviceUpdateTimestamp == 0 && IsAuthenticated) 
                    {
                        UpdateDeviceInfo();
                    }
                };
            }

            // Connects at startup only when already signed in, reachable and in the foreground;
            // later changes go through UpdatePubSubConnection.
            if (ShouldConnectPubSub)
            {
                StartListeningToPubSub ();
            }

			// Setting, library, model and client-default changes from other processes arrive
			// through this handler.
			MessageBus.MessagesAvailable += OnIPCMessageAvailable;

		    FileStorageProvider.UnauthorizedAccess += ShowUnauthorizedDialog;
            // Restores the download limits last stored by UpdateClientDefaultSettings.
            Settings.TryGetValue ("plus_download_limits", out SelectDownloadLimits);
            Settings.TryGetValue ("first_day_daily_download_limits", out FirstDayDailyDownloadLimit);
            Settings.TryGetValue ("standard_daily_download_limits", out StandardDailyDownloadLimit);


            // Created after the session state above because ReloadCurrentUser calls it on each
            // successful reload.
            BillingNotificationService = CreateBillingNotificationService();

            // Set an appropriate idle timeout for persistent connections.
            ServicePointManager.MaxServicePointIdleTime = MAX_SERVICE_POINT_IDLE_TIME;
            Log.Info(TAG, "Session is initialized.");
		}

        #region Settings and properties that depend on settings

        /// <summary>
        /// True only for the session that first found the first-run setting missing.
        /// </summary>
        public bool IsFirstRun { get; private set; }

		/// <summary>
		/// Set by UpdateForceUserToHome; stays false unless its one-shot check applied in this
		/// session.
		/// </summary>
		public bool ForceUserToHome { get; private set; }

		public virtual string AppBrand { get { return "Selbevio"; } }

		public virtual string IDFV
		{
			get { return string.Empty; } // no IDFVs on Android
		}

		public virtual JsonObject SystemExtendedInfo
		{
			get { return null; }
		}

		public virtual string CurrentLanguage
		{
			get { return CultureInfo.CurrentCulture.TwoLetterISOLanguageName; }
		}

		/// <summary>
		/// Defaults to DeviceId; SendLoginReportingEvent skips reporting when this is null.
		/// </summary>
		public virtual string AdvertisingId { get { return DeviceId; } }
		public virtual string MobileCookie { get { return string.Empty; } }

		/// <summary>
		/// Subclasses set this before InitializeSession to make it run MigrateSettings.
		/// </summary>
		protected bool ShouldMigrateSettings { get; set; }

		const int SETTINGS_VERSION = 1;

		/// <summary>
		/// Reads the stored version (0 when missing) and writes the new version only when the
		/// migration reports success, so a failed migration runs again on the next launch.
		/// </summary>
		private void MigrateSettings()
		{
			int version = Services.Settings.Get("SettingsVersion", 0);
			if (version != SETTINGS_VERSION)
			{
				Hyena.Log.Info(TAG, "Migrating settings from version {0} to {1}", version, SETTINGS_VERSION);
				if (MigrateSettings(version, SETTINGS_VERSION))
				{
					Services.Settings["SettingsVersion"] = SETTINGS_VERSION;
				}
			}
		}

		/// <summary>
		/// Returns true when done; overrides can return false to leave the stored version
		/// unchanged. Example: from version 0, "email" and "password" move to "Email" and
		/// "Password", and the old OAuth token keys are deleted.
		/// </summary>
		protected virtual bool MigrateSettings(int oldVersion, int newVersion)
		{
			// Old Android beta version mgirate
			if (oldVersion < 1)
			{
				object value;
				// Move new settings values to new keys
				if (Services.Settings.TryGetValue("email", out value))
				{
					Services.Settings.Remove("email");
					Services.Settings["Email"] = value;
				}
				if (Services.Settings.TryGetValue("password", out value))
				{
					Services.Settings.Remove("password");
					Services.Settings["Password"] = value;
				}

				// Delete various old settings
				Services.Settings.Remove("oauth_token");
				Services.Settings.Remove("oauth_token_secret");
			}
			return true;
		}

		/// <summary>
		/// Relays user-driven changes to other processes; changes raised by a cache invalidation
		/// after an incoming message are not sent again, which keeps two processes from echoing the
		/// same change back and forth.
		/// </summary>
		private void OnSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				// Toggling manual offline changes SelbevioServiceAccessible, so the connection
				// status and the PubSub state are recomputed.
				case "ManualOffline":
					UpdateConnectionStatus();
					break;
			}
			var args = e as SettingChangedEventArgs;
			if (args == null || !args.FromCacheInvalidation)
			{
				// User pref changed, send to other processes
                // Guard this logic so it's only applicable when there's a BG process.
                if (HasBackgroundProcess)
                {
                    // Only the setting name travels; receivers reload settings from storage.
                    MessageBus.Send (new SettingChangedMessage (IpcMessageSenderName) { SettingName = e.PropertyName });
                }
			}
		}

        public bool OverrideToFreeRadio
		{
            get { return Services.Settings.Get("freeRadioTestOverride", false); }
			set
			{
                Services.Settings.Set("freeRadioTestOverride", value);
			}
		}

        public bool IsDebugOverlayVisible
		{
            get { return Services.Settings.Get("IsDebugOverlayVisible", true); }
			set
			{
                Services.Settings.Set("IsDebugOverlayVisible", value);
			}
		}

		public virtual bool UseDevServer
		{
			get { return Services.Settings.Get("UseDevServer", false); }
			set
			{
                Services.Settings.Set("UseDevServer", value);
			}
		}

		public virtual string LocalDevServerBaseUri
		{
			get { return Services.Settings.Get("LocalDevServerBaseUri", (string)null); }
			set
			{
                Services.Settings.Set("LocalDevServerBaseUri", value);
			}
		}
        public virtual string LocalhostServerBaseUri
		{
			get { return "selbevio.localhost:8000"; }
		}

		/// <summary>
		/// The user's stored choice, or else the server-recommended or constructor default.
		/// </summary>
		public StreamQuality WifiStreamQuality
		{
            get { return Services.Settings.Get ("WifiStreamQuality", WifiStreamQualityDefault); }
			set
			{
                Services.Settings.Set ("WifiStreamQuality", value);
			}
		}

		public StreamQuality CellularStreamQuality
		{
            get { return Services.Settings.Get ("CellularStreamQuality", CellularStreamQualityDefault); }
			set
			{
                Services.Settings.Set ("CellularStreamQuality", value);
			}
		}

		public StreamQuality OfflineStreamQuality
		{
            get { return Services.Settings.Get ("OfflineStreamQuality", OfflineStreamQualityDefault); }
			set
			{
                Services.Settings.Set ("OfflineStreamQuality", value);
			}
		}

		/// <summary>
		/// Wi-Fi quality when Wi-Fi is available, otherwise cellular quality; offline quality is
		/// not considered here.
		/// </summary>
		public StreamQuality PreferedStreamQuality
		{
			get { return IsWifiConnectionAvailable ? WifiStreamQuality : CellularStreamQuality; }
		}

		public virtual AutoSyncSetting EnableAutoSyncing
		{
			get {
				const AutoSyncSetting default_setting = AutoSyncSetting.WifiOnly;
                return Services.Settings.Get("EnableAutoSyncing", default_setting);
            }
			set
			{
                Services.Settings.Set("EnableAutoSyncing", value);
			}
		}

		public virtual AudioPlaybackMode PlaybackMode
		{
            get { return Services.Settings.Get("PlaybackModeKey", AudioPlaybackMode.Normal); }
			set
			{
                Services.Settings.Set("PlaybackModeKey", value);
			}
		}

		public long LastSyncTimestamp
		{
			get { return Services.Settings.Get("LastSyncTimestamp", 0L); }
			set { Services.Settings["LastSyncTimestamp"] = value; }
		}

		public long LastSyncCheckTimestamp
		{
			get { return Services.Settings.Get("LastSyncCheckTimestamp", 0L); }
			set { Services.Settings["LastSyncCheckTimestamp"] = value; }
		}

        /// <summary>
        /// Seconds since the Unix epoch of the last confirmed device update; 0 means never, which
        /// triggers an update as soon as the player is ready.
        /// </summary>
        private long LastDeviceUpdateTimestamp
        {
            get { return Services.Settings.Get ("LastDeviceUpdateTimestamp", 0L); }
            set { Services.Settings ["LastDeviceUpdateTimestamp"] = value; }
        }

		public virtual string Email
		{
			get { return Services.Settings.Get("Email", (string)null); }
			set { Services.Settings["Email"] = value; }
		}

		/// <summary>
		/// Kept in the settings' secure storage, unlike Email.
		/// </summary>
		public virtual string Password
		{
			get { return Services.Settings.SecureGetString ("Password", null); }
			set { Services.Settings.SecureSet ("Password", value); }
		}

		/// <summary>
		/// Saved on every service auth-status change and on credential changes; other processes
		/// pick it up through the setting-changed message for this name.
		/// </summary>
		protected string OAuthAuthorizationString
		{
			get { return Services.Settings.SecureGetString ("OAuthAuthorizationString", null); }
			private set { Services.Settings.SecureSet ("OAuthAuthorizationString", value); }
		}

		/// <summary>
		/// Device key bytes; null until CreateUserKey registers one, and IsAuthenticated is false
		/// while it is null.
		/// </summary>
		public byte[] UserKey
		{
			get { return Services.Settings.SecureGetBytes (SETTINGS_USERKEY); }
			private set { Services.Settings.SecureSet (SETTINGS_USERKEY, value); }
		}

		public virtual bool CanSyncWhilePlaying { get { return false; } }

		public ScopeAction CollectionScopeState
		{
            get { return Services.Settings.Get("CollectionScopeState", ScopeAction.AllSongs); }
			set { Services.Settings["CollectionScopeState"] = value; }
		}

		public ScopeAction FavoritesScopeState
		{
            get { return Services.Settings.Get("FavoritesScopeState", ScopeAction.Overview); }
			set { Services.Settings["FavoritesScopeState"] = value; }
		}

		public ScopeAction DownloadsScopeState
		{
            get { return Services.Settings.Get("DownloadsScopeState", ScopeAction.Overview); }
			set { Services.Settings["DownloadsScopeState"] = value; }
		}

		public ScopeAction CollectionSortState
		{
            get { return Services.Settings.Get("CollectionSortState", ScopeAction.SortByArtist); }
			set { Services.Settings["CollectionSortState"] = value; }
		}

		public ScopeAction PlaylistsScopeState
		{
			get { return Services.Settings.Get("PlaylistsScopeState", ScopeAction.Owned); }
			set { Services.Settings["PlaylistsScopeState"] = value; }
		}

        public ScopeAction TopChartsScopeState
        {
			get { return Services.Settings.Get("TopChartsScopeState", ScopeAction.Albums); }
            set { Services.Settings["TopChartsScopeState"] = value; }
        }

        public ScopeAction NewReleasesScopeState
        {
			get { return Services.Settings.Get("NewReleasesScopeState", ScopeAction.Overview); }
            set { Services.Settings["NewReleasesScopeState"] = value; }
        }

        public ScopeAction StationsScopeState
        {
			get { return Services.Settings.Get("StationsScopeState", ScopeAction.StationsYourStations); }
            set { Services.Settings["StationsScopeState"] = value; }
        }

        /// <summary>
        /// The default depends on the user: non-free-radio users start on top radio, everyone else,
        /// including when there is no user, on all new.
        /// </summary>
        public ScopeAction PopularScopeState
        {
			get { return Services.Settings.Get("PopularScopeState", (CurrentUser != null && !CurrentUser.IsFreeRadio) ? ScopeAction.StationsTopRadio : ScopeAction.AllNew); }
            set { Services.Settings["PopularScopeState"] = value; }
        }

        public FollowScope PopularFollowScopeState
        {
            // Users who follow someone start on followees, others on followers.
            get { return Services.Settings.Get("PopularFollowScopeState", (CurrentUser != null && CurrentUser.FollowingCount > 0) ? FollowScope.Followees : FollowScope.Followers); }
            set { Services.Settings["PopularFollowScopeState"] = value; }
        }

        public ScopeAction ActivityScopeState
        {
			get { return Services.Settings.Get("ActivityScopeState", ScopeAction.You); }
            set { Services.Settings["ActivityScopeState"] = value; }
        }

		public ScopeAction SyncedScopeState
		{
			get { return Services.Settings.Get("SyncedScopeState", ScopeAction.Overview); }
			set { Services.Settings["SyncedScopeState"] = value; }
		}

        public int PlayerOpenCount
        {
            get { return Services.Settings.Get ("PlayerOpenCount", 0); }
            set { Services.Settings ["PlayerOpenCount"] = value; }
        }

        public bool HasSeenFreeRadioStationTakeoverMessage
        {
            get { return Services.Settings.Get ("HasSeenFreeRadioStationTakeoverMessage", false); }
            set { Services.Settings ["HasSeenFreeRadioStationTakeoverMessage"] = value;}
        }

        public bool ShowRemainingTrackTime
        {
            get { return Services.Settings.Get ("ShowRemainingTrackTime", false); }
            set { Services.Settings["ShowRemainingTrackTime"] = value; }
        }

        public bool HasSeenWebPrompt
        {
            get { return Services.Settings.Get ("HasSeenWebPrompt", false); }
            set { Services.Settings["HasSeenWebPrompt"] = value; }
        }

        public DateTime ShowWebPromptDateTime
        {
			get { return Services.Settings.Get ("ShowWebPromptDateTime", default(DateTime)); }
            set { Services.Settings["ShowWebPromptDateTime"] = value; }
        }
    
        /// <summary>
        /// Serializes the user with ObjectModelSerializer into a byte array under "CurrentUser";
        /// the CurrentUser getter reverses this.
        /// </summary>
        private void PersistCurrentUser(User user)
        {
            var data = new MemoryStream();
            using (var writer = new BinaryWriter(data))
            {
                new ObjectModelSerializer().Serialize(user, writer);
                Services.Settings["CurrentUser"] = data.ToArray();
            }
        }

        /// <summary>
        /// Cache of the deserialized user; InvalidateCurrentUser clears it so the next read takes
        /// the copy another process wrote to settings.
        /// </summary>
        private User current_user;
        public virtual User CurrentUser
        {
            get
            {
                // A cached user is returned as is; only an empty cache triggers deserialization,
                // and a missing setting yields null without caching anything.
                var user = current_user;
                if (user != null)
                {
                    return user;
                }

                object data;
                
                if (Services.Settings.TryGetValue<object>("CurrentUser", out data))
                {
                    using (var reader = new BinaryReader(new MemoryStream((byte[])data)))
                    {
                        reader.BaseStream.Position = 0;
                        user = new ObjectModelSerializer().Deserialize(reader) as User;
                        current_user = user;
                    }
                }

                return user;
            }
            // Main thread only; null removes the stored user, and any other value is serialized
            // straight away.
            private set
            {
                ThreadAssist.AssertInMainThread();

                current_user = value;
                if (current_user == null)
                {
                    Services.Settings.Remove("CurrentUser");
                }
                else
                {
                    PersistCurrentUser(value);
                }
            }
        }
        
        /// <summary>
        /// Changes the cached user in place and stores it again so the new terms version survives a
        /// restart.
        /// </summary>
        public void UpdateTermsOfService (int newTOS)
        {
            ThreadAssist.AssertInMainThread();

            var user = CurrentUser;
            if (user != null)
            {
                user.AcceptedTos = newTOS;
                PersistCurrentUser (user);
            }
        }

        private ClientDefaultSettings client_default_settings;
        public ClientDefaultSettings ClientDefaultSettings
        {
            get { return client_default_settings; }
        }

        /// <summary>
        /// Main thread only. Replaces the stream-quality fallbacks, copies and stores the three
        /// download limits so the next InitializeSession restores them, then raises
        /// ClientDefaultSettingsChanged with a null sender.
        /// </summary>
        public void UpdateClientDefaultSettings(ClientDefaultSettings settings)
        {
            ThreadAssist.AssertInMainThread();

            client_default_settings = settings;
            WifiStreamQualityDefault = settings.RecommendedBitrateMobileWifi;
            CellularStreamQualityDefault = settings.RecommendedBitrateMobileCellular;
            OfflineStreamQualityDefault = settings.RecommendedBitrateMobileOffline;

            SelectDownloadLimits = settings.SelectDownloadLimits;
            FirstDayDailyDownloadLimit = settings.FirstDayDailyDownloadLimit;
            StandardDailyDownloadLimit = settings.StandardDailyDownloadLimit;

            Settings.Set ("plus_download_limits", SelectDownloadLimits);
            Settings.Set ("first_day_daily_download_limits", FirstDayDailyDownloadLimit);
            Settings.Set ("standard_daily_download_limits", StandardDailyDownloadLimit);

            var handler = ClientDefaultSettingsChanged;
            if (handler != null) 
            {
                handler(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The Should* properties below read flags from the user's prefs; each is false when there
        /// is no user or no prefs.
        /// </summary>
        public bool ShouldOnboardUser
        {
            get { 
                return CurrentUser != null &&
                    CurrentUser.UserPrefs != null &&
                    CurrentUser.UserPrefs.ShowSelbevioOnboarding; 
            }
        }

        public bool ShouldShowHeavyRotationBanner
        {
            get {
                return CurrentUser != null &&
                    CurrentUser.UserPrefs != null &&
                    CurrentUser.UserPrefs.ShowHeavyRotationBanner;
            }
        }

        /// <summary>
        /// True when the user's takeover equals either of the two select takeover values held by
        /// Session.
        /// </summary>
        public virtual bool ShouldShowSelbevioSelectTakeover
        {
            get {
                return CurrentUser != null &&
                    CurrentUser.MobileTakeover != null &&
                    ( CurrentUser.MobileTakeover == Session.SelbevioSelectMobileTakeover
                     || CurrentUser.MobileTakeover == Session.SelbevioSelectNegativeOptionMobileTakeover );
            }
        }

        public bool ShouldShowFavoritesBanner
        {
            get {
                return CurrentUser != null &&
                    CurrentUser.UserPrefs != null &&
                    CurrentUser.UserPrefs.ShowFavoritesBanner;
            }
        }

        public bool ShouldShowDownloadsBanner
        {
            get
            {
                return CurrentUser != null &&
                    CurrentUser.UserPrefs != null &&
                    CurrentUser.UserPrefs.ShowDownloadsBanner;
            }
        }

        /// <summary>
        /// True if either the server prefs or the local setting asks for it; the local copy keeps
        /// the screen pending even when prefs are missing.
        /// </summary>
        public bool ShouldShowInitialArtistSelection
        {
            get 
            {
                bool fromPrefs = CurrentUser != null &&
                    CurrentUser.UserPrefs != null &&
                    CurrentUser.UserPrefs.ShowInitialArtistSelection;
                bool fromSettings = false;
                Settings.TryGetValue (UserPrefs.ShowInitialArtistSelectionKey, out fromSettings);
                return fromPrefs || fromSettings;
            }
        }

        public bool ShouldShowTrialExpiredModal
        {
            get 
            {
                return CurrentUser != null &&
                    CurrentUser.UserPrefs != null &&
                    CurrentUser.UserPrefs.ShowTrialExpiredMessage;
            }
        }

        public bool ShouldShowAutoTrialStartMessage
        {
            get
            {
                return CurrentUser != null &&
                       CurrentUser.UserPrefs != null &&
                       CurrentUser.UserPrefs.ShowAutoTrialStartMessage;
            }
        }

        public bool ShouldShowNewOnboarding
        {
            get { 
                return CurrentUser != null &&
                    CurrentUser.UserPrefs != null &&
                    CurrentUser.CanShowNewOnboardingScreen &&
                    Session.IsSelbevioServiceAccessible; //platform FSM is not functioning well with the network connection off
            }
        }

        public bool ShouldShowLongPressTutorial
        {
            get
            {
                return CurrentUser != null &&
                       CurrentUser.UserPrefs != null &&
                       CurrentUser.CanShowLongPressTutorial &&
                       !CurrentUser.UserPrefs.HasSeenLongPressTutorial &&
                       Session.IsSelbevioServiceAccessible;
            }
        }

        /// <summary>
        /// Each of the three select limit messages needs a plus subscriber who hasn't seen that
        /// message yet and a reachable service.
        /// </summary>
        public bool ShouldShowSelectPreLimitMessage
        {
            get
            {
                return CurrentUser != null &&
                       CurrentUser.UserPrefs != null &&
                       CurrentUser.IsPlusSubscriber && 
                       !CurrentUser.UserPrefs.HasSeenSelectPreLimitMessage &&
                       Session.IsSelbevioServiceAccessible;
            }
        }

        public bool ShouldShowSelectLimitMessage
        {
            get
            {
                return CurrentUser != null &&
                       CurrentUser.UserPrefs != null &&
                       CurrentUser.IsPlusSubscriber && 
                       !CurrentUser.UserPrefs.HasSeenSelectLimitMessage &&
                       Session.IsSelbevioServiceAccessible;
            }
        }

        public bool ShouldShowSelectExceedsLimitMessage
        {
            get
            {
                return CurrentUser != null &&
                       CurrentUser.UserPrefs != null &&
                       CurrentUser.IsPlusSubscriber && 
                       !CurrentUser.UserPrefs.HasSeenSelectExceedsLimitMessage &&
                       Session.IsSelbevioServiceAccessible;
            }
        }

        /// <summary>
        /// Updates the user preference on the server.
        /// </summary>
        public void UpdateUserPref (string key, object value)
        {
            // The in-memory prefs change even when offline, so readers see the change at once; the
            // server copy is updated only when the service is reachable, and an offline change is
            // logged, not queued.
            ThreadAssist.AssertInMainThread();

            var user = CurrentUser;
            if (user != null && user.UserPrefs != null)
            {
                user.UserPrefs [key] = value;
            }
            if (Session.IsSelbevioServiceAccessible)
            {
                var service = SelbevioServices.WebService;

                // Sends a one-key JSON object; a failure is only logged and the local change is
                // kept.
                service.SaveUserPref (
                    new SelbevioResultCallback<bool>(delegate(SelbevioResult<bool> result) 
                                 {
                    if (result == null || !result.Success)
                    {
                        Hyena.Log.Warning (TAG, "Error updating user pref {0}", key);
                    }
                }),
                    new JsonObject () { { key, value } });
            }
            else
            {
                Hyena.Log.Warning (TAG, "Could not update user pref {0}, service not accessible", key);
            }
        }

        /// <summary>
        /// Works like UpdateUserPref for several keys at once, sent to the server as a single JSON
        /// object.
        /// </summary>
        public void UpdateUserPrefs (IDictionary<string, object> keyValues)
        {   
            ThreadAssist.AssertInMainThread ();

            var user = CurrentUser;
            if (user != null && user.UserPrefs != null) 
            {
                foreach (var keyvalue in keyValues) 
                {
                    user.UserPrefs[keyvalue.Key] = keyvalue.Value;
                }
            }

            var data = new JsonObject (keyValues);

            if (Session.IsSelbevioServiceAccessible) {
                var service = SelbevioServices.WebService;
                service.SaveUserPref (
                        new SelbevioResultCallback<bool>((SelbevioResult<bool> result) => {
                        if (result == null || !result.Success) {
                            Hyena.Log.Warning (TAG, "Error updating user prefs: {0}", data);
                        }
                        }),
                        data);
            }
            else {
                Hyena.Log.Warning (TAG, "Could not update user prefs {0}, service not accessible", data);
            }

        }

        /// <summary>
        /// Update the user start screen status on the server.
        /// </summary>
        public void UpdateShowSelbevioOnboarding(bool newValue)
        {
            UpdateUserPref (UserPrefs.ShowSelbevioOnboardingKey, newValue);
        }

        public void UpdateShowHeavyRotationBanner(bool newValue)
        {
            UpdateUserPref (UserPrefs.ShowHeavyRotationBannerKey, newValue);
        }

        /// <summary>
        /// Appends to the user's existing list, or a new one, and sends the whole list; the same
        /// takeover can be appended more than once.
        /// </summary>
        public void UpdateTakeoversSeen(string takeover)
        {
            if (CurrentUser != null && takeover != null) {
                var takeoversSeen = CurrentUser.UserPrefs.TakeoversSeen ?? new List<string>();
                takeoversSeen.Add (takeover);
                UpdateUserPref (UserPrefs.TakeoversSeenKey, takeoversSeen);
            }
        }

        public void UpdateShowFavoritesBanner(bool newValue)
        {
            UpdateUserPref (UserPrefs.ShowFavoritesBannerKey, newValue);
        }

        public void UpdateShowDownloadsBanner(bool newValue)
        {
            UpdateUserPref (UserPrefs.ShowDownloadsBannerKey, newValue);
        }

        /// <summary>
        /// Also writes the local setting, which ShouldShowInitialArtistSelection combines with the
        /// server pref.
        /// </summary>
        public void UpdateShowInitialArtistSelection(bool newValue)
        {
            UpdateUserPref (UserPrefs.ShowInitialArtistSelectionKey, newValue);
            this.Settings[UserPrefs.ShowInitialArtistSelectionKey] = newValue;
        }

        /// <summary>
        /// Kept on this device: the one-time user migration screen has been shown.
        /// </summary>
        public void UpdateHaveShownUserMigration(bool newValue)
        {
            this.Settings["HaveShownUserMigration"] = newValue;
        }

        public void UpdateShowExpiredTrialModal(bool newValue)
        {
            UpdateUserPref (UserPrefs.ShowExpiredTrialMessageKey, newValue);
        }

        public void UpdateShowAutoTrialStartMessage(bool newValue)
        {
            UpdateUserPref (UserPrefs.ShowAutoTrialStartMessageKey, newValue);
        }

        public void UpdateHasSeenLongPressTutorial(bool newValue)
        {
            UpdateUserPref (UserPrefs.HasSeenLongPressTutorialKey, newValue);
        }

        public void UpdateHasSeenSelectPreLimitMessage(bool newValue)
        {
            UpdateUserPref (UserPrefs.HasSeenSelectPreLimitMessageKey, newValue);
        }

        public void UpdateHasSeenSelectLimitMessage(bool newValue)
        {
            UpdateUserPref (UserPrefs.HasSeenSelectLimitMessageKey, newValue);
        }

        public void UpdateHasSeenSelectExceedsLimitMessage(bool newValue)
        {
            UpdateUserPref (UserPrefs.HasSeenSelectExceedsLimitMessageKey, newValue);
        }

        /// <summary>
        /// Any taste-profile radio key other than ObjectKey.Empty counts.
        /// </summary>
        public bool SupportsPersonalizedRadio
        {
            get
            {
                var user = CurrentUser;
                return user != null && user.TasteProfileRadioKey != ObjectKey.Empty;
            }
        }

        /// <summary>
        /// When there is no user, action buttons are shown.
        /// </summary>
        public virtual bool ShowActionButtons
        {
            get
            {
                var user = CurrentUser;
                return user == null || user.ShowActionButtons;
            }
        }

        private void InvalidateCurrentUser()
        {
            current_user = null;
        }               

        /// <summary>
        /// Stored as a JSON array of {AudioFxType, Capabilities} objects. Reading skips entries
        /// without a type; a null capabilities value is left out on write and comes back as null on
        /// read.
        /// </summary>
        public IDictionary<AudioFxType, JsonObject> AvailableAudioFx
		{
			get
			{
				var data = new Dictionary<AudioFxType, JsonObject>();
				string text;
				if (Services.Settings.TryGetValue("AvailableAudioFx", out text))
				{
					var json = JsonArray.FromString(text);
	                if (json != null)
	                {
	                    foreach (var fx in json.Cast<JsonObject>())
	                    {
	                        int fx_type;
	                        if (fx.TryGetValue("AudioFxType", out fx_type))
	                        {
	                            // The stored integer is cast back to the enum, so stored values
	                            // must match AudioFxType's numbering.
	                            var type = (AudioFxType)fx_type;
	                            data.Add(type, fx.GetValueOrDefault<JsonObject>("Capabilities"));
	                        }
	                    }
	                }
				}
				return data;
			}
			set
			{
                var json = new JsonArray();
                foreach (var key in value.Keys)
                {
                    var j = new JsonObject();
                    j.Add("AudioFxType", key);
                    if (value[key] != null)
                    {
                        j.Add("Capabilities", value[key]);
                    }
                    json.Add(j);
                }
                string data = json.ToString();
                Services.Settings["AvailableAudioFx"] = data;
			}
		}

		#endregion

		#region Selbevio Session

        public virtual event EventHandler<SessionStatusArgs> SessionStatusChanged;
		public event EventHandler<SessionStatusArgs> Authenticated;
        public event EventHandler<DeauthenticatedEventArgs> Deauthenticated;
        public event EventHandler<EventArgs<bool>> AutomotiveConnectionStatusChanged;
        public event EventHandler<EventArgs> ClientDefaultSettingsChanged;

		public virtual SessionStatus PreviousSessionStatus { get; private set; }
		public virtual SessionStatus CurrentSessionStatus { get; private set; }

        public DeauthenticationReason LastDeauthenticationReason
        {
            get { return Services.Settings.Get("LastDeauthenticationReason", DeauthenticationReason.None); }
            set { Services.Settings["LastDeauthenticationReason"] = value; }
        }

		/// <summary>
		/// Marks the current status as the previous one and clears the stored deauthentication
		/// reason and the service's previous auth state.
		/// </summary>
		public virtual void ClearPreviousSessionState()
		{
			PreviousSessionStatus = CurrentSessionStatus;
            LastDeauthenticationReason = DeauthenticationReason.None;
			OAuth2WebService.ClearPreviousAuthenticationState();
		}

		/// <summary>
		/// Statuses are updated before listeners run on the main thread. Reaching Ready sends the
		/// login reporting event now or, if the service has no connection, once a connection
		/// appears.
		/// </summary>
		protected virtual void OnSessionStatusChanged(SessionStatus oldStatus, SessionStatus newStatus)
		{
			PreviousSessionStatus = oldStatus;
			CurrentSessionStatus = newStatus;

			ThreadAssist.ProxyToMainIfNotNull(SessionStatusChanged, handler => handler(this, new SessionStatusArgs() { OldStatus = oldStatus, NewStatus = newStatus }));

			if (newStatus == SessionStatus.Ready)
			{
				if(OAuth2WebService.IsConnectionAvailable)
					SendLoginReportingEvent();
				else
				{
					// The handler removes itself when a connection appears, so the deferred report
					// is sent then.
					OAuth2WebService.ConnectionAvailabilityChanged += OnAuth2WebServiceConnectionBecameAvailable;
				}
			}
		}

		/// <summary>
		/// Needs a registered user key, a web service with authorized credentials, and a current
		/// user; a disagreement with the service's own status is only logged.
		/// </summary>
		public virtual bool IsAuthenticated
		{
			get {
				bool is_auth = UserKey != null &&
					OAuth2WebService != null &&
					OAuth2WebService.Credentials != null &&
					OAuth2WebService.Credentials.IsAuthorized &&
					CurrentUser != null;
				if (is_auth && OAuth2WebService.CurrentAuthenticationStatus != Hyena.Net.AuthenticationStatus.Authenticated)
				{
					Hyena.Log.Warning (TAG, "IsAuthenticated changed: {0}->{1}. Look here if you find auth update problems.",
						OAuth2WebService.CurrentAuthenticationStatus, Hyena.Net.AuthenticationStatus.Authenticated);
				}
				return is_auth;
			}
		}

		/// <summary>
		/// When offline, login can't reach the server: the service is told Authenticated if stored
		/// credentials already satisfy IsAuthenticated, otherwise NotAuthenticated, and the caller
		/// stops. Returns true only when the service is accessible.
		/// </summary>
		private bool PrepareAuthenticate()
		{
			if (!IsSelbevioServiceAccessible)
			{
				if (IsAuthenticated)
				{
					Hyena.Log.Info (TAG, "Found existing server auth cookie, setting Session LoggedIn even though Session is offline");
					OAuth2WebService.SetAuthenticationStatus(AuthenticationStatus.Authenticated);
				}
				else
				{
					Hyena.Log.Warning (TAG, "Can't login when session is offline and no existing auth cookie");
					OAuth2WebService.SetAuthenticationStatus(AuthenticationStatus.NotAuthenticated);
				}
				return false;
			}
			return true;
		}

        /// <summary>
        /// The login result arrives later through OnServiceAuthenticationStatusChanged.
        /// </summary>
        public void Authenticate (AuthenticationMethod method, String token)
        {
            Log.Info(TAG, "Attempting to authenticate with {0} token", method);
            if (!PrepareAuthenticate ()) {
                return;
            }
            OAuth2WebService.Authenticate(method, token);
        }

		public void Authenticate(string email, string password)
		{
			if (!PrepareAuthenticate())
			{
				return;
			}

			// If logging in with a different username, nuke old user data
			if (!string.IsNullOrEmpty(Email) && !string.IsNullOrEmpty(Password) && Email != email)
			{
				// Data is wiped only when a fully stored login exists for a different email; a
				// first login or a same-email login keeps settings and files. File clearing runs
				// on the thread pool.
				Hyena.Log.Warning (TAG, "New user login!");
				// Wipe user and settings since the credentials are different
				CurrentUser = null;
				Services.Settings.Clear();
				ThreadAssist.SpawnThreadPool(FileStorage.ClearAll);
			}

			// Stored before the server answers, so a failed login still replaces the stored
			// credentials.
			this.Email = email;
			this.Password = password;
			OAuth2WebService.Authenticate(email, password);
		}

        /// <summary>
        /// The whole body runs on the main thread, which the CurrentUser setter requires. The
        /// callback runs last, after the Deauthenticated event has been posted.
        /// </summary>
        public void Deauthenticate (DeauthenticationReason reason, bool fullDeauthenticate = false, Action callback = null)
		{
            ThreadAssist.ProxyToMain (delegate () 
			{
                if (!IsInBackgroundProcess) {
                    if (OfflineSync != null)
                    {
                        OfflineSync.SyncEngine.Controller.SetManualSyncMode (false);
                    }
                    if (SelbevioPlayerFrontend.HasImplementation)
                    {
                        SelbevioPlayerFrontend.Stop ();
                    }
                }

                // A user sign-out is logged briefly; any other reason also logs a dump of selected
                // settings, with the authorization string shown only as empty or redacted.
                if (reason == DeauthenticationReason.UserDeauthenticated) {
                    Hyena.Log.Info (TAG, "Deauthenticating due to user signout");
                }
                else {
                    var user = CurrentUser;
                    var userKey = user == null ? ObjectKey.Empty : user.ObjectKey;
                    var userDisplayName = user == null ? null : user.DisplayName;

                    var data = new Dictionary<string, object> {
                        {"IsManuallyOfflineAndCanGoOnline", IsManuallyOfflineAndCanGoOnline},
                        {"CurrentUserDisplayName", userDisplayName},
                        {"Email", Email},
                        {"OAuthAuthorizationString", String.IsNullOrEmpty (OAuthAuthorizationString) ? "<empty>" : "<redacted>"},
                        {"LastDeviceUpdateTimestamp", LastDeviceUpdateTimestamp},
                        {"LastCheckForUpdates", LastDeviceUpdateTimestamp},
                        {"CurrentUser", userKey},
                        {"LastSyncCheckTimestamp", LastSyncCheckTimestamp},
                        {"EnableAutoSyncing", EnableAutoSyncing},
                        {"WifiStreamQuality", WifiStreamQuality},
                        {"CellularStreamQuality", CellularStreamQuality},
                        {"OfflineStreamQuality", OfflineStreamQuality},
                        {"LastDeauthenticationReason", LastDeauthenticationReason},
                    };

                    var dataString = new StringBuilder("Settings Dump:\n");
                    foreach (var getter in data) {
                        dataString.AppendFormat("Key: {0} Value:{1}", getter.Key, getter.Value).AppendLine();
                    }
                    Hyena.Log.Info (TAG, dataString.ToString());
                    Hyena.Log.Warning (TAG, "User is being deauthed! User: {0}, Reason: {1}, Full Deauthenticate: {2}", userKey, reason, fullDeauthenticate);
                }

                // Per-user state goes back to defaults; the zero device timestamp makes the next
                // signed-in session report device info at once.
                CurrentUser = null;
                LastDeauthenticationReason = reason;
                IsManuallyOffline = false;

                LastSyncTimestamp = 0;
                LastDeviceUpdateTimestamp = 0;
                CollectionScopeState = ScopeAction.AllSongs;
                CollectionSortState = ScopeAction.SortByArtist;
                PlaylistsScopeState = ScopeAction.Owned;

                if (fullDeauthenticate) {
                    // DeviceId is read before Clear and written back after it, so the device keeps
                    // its identity through a full sign-out.
                    string device = DeviceId;
                    Services.Settings.Clear ();
                    DeviceId = device;

                    FileStorage.ClearAll ();
                }

                OAuth2WebService.Deauthenticate();

                ClearFacebookCredentials();

                ThreadAssist.ProxyToMainIfNotNull (Deauthenticated, handler => handler (this, new DeauthenticatedEventArgs() { Reason = reason, FullDeauth = fullDeauthenticate }));

                if (callback != null) {
                    callback ();
                }
            });
        }

		/// <summary>
		/// The authorization string is saved on every transition. Only Authenticating to
		/// Authenticated starts loading the user; any other transition just recomputes the session
		/// status.
		/// </summary>
		private void OnServiceAuthenticationStatusChanged(object sender, AuthenticationStatusChangedArgs e)
		{
			OAuthAuthorizationString = OAuth2WebService.Credentials.GetAuthorizationString();

			if (e.OldStatus == AuthenticationStatus.Authenticating && e.NewStatus == AuthenticationStatus.Authenticated)
			{
				OnOAuthAuthenticationComplete();
			}
			else
			{
				UpdateSessionStatus();
			}
		}

		/// <summary>
		/// Detaches itself at the first available connection, so the login event is sent once.
		/// </summary>
		private void OnAuth2WebServiceConnectionBecameAvailable(object sender, ConnectionAvailablityChangedEventArgs e)
		{
			if(e.IsConnectionAvailable)
			{
				OAuth2WebService.ConnectionAvailabilityChanged -= OnAuth2WebServiceConnectionBecameAvailable;
				SendLoginReportingEvent();
			}
		}

        /// <summary>
        /// Loads the user with the extra fields from GetCurrentUserExtras, then either finishes at
        /// once with the existing user key or registers a new key; UpdateSessionStatus runs on
        /// every path, failures included.
        /// </summary>
        protected virtual void OnOAuthAuthenticationComplete ()
		{
			// OAuth2WebService.Credentials is invalid if this happens, for now
			if (!OAuth2WebService.Credentials.IsAuthorized)
			{
				UpdateSessionStatus();
				return;
			}

			OAuth2WebService.GetCurrentUser(delegate(SelbevioResult<User> response)
			{
				if (!response.Success || response.Result == null)
				{
					Hyena.Log.Warning (TAG, response.Exception, "Failed to get the authenticated user from GetCurrentUser call");
					UpdateSessionStatus();
					return;
				}

				// Set first because the setter stores the user and each later step reads
				// CurrentUser.
				CurrentUser = response.Result;
				Metrics.SetMobileAppTrackingUserId (CurrentUser.ObjectKey.ToString());

				UpdateForceUserToHome();

				Hyena.Log.Info (TAG, "Loaded CurrentUser: {0} ({1})", CurrentUser.Name, CurrentUser.ObjectKey);

				NotificationMonitor.UpdateNotificationCountUI();

                if (LastDeauthenticationReason != DeauthenticationReason.None) {
                    Hyena.Log.Info (TAG, "User was previously Deauthenticated for reason: {0}", LastDeauthenticationReason);
                }

				// With an existing key the method returns here, so the registration event,
				// artist-selection flag, playlist subscription and pricing refresh below run only
				// when a new key is being registered.
				if (UserKey != null)
				{
					Hyena.Log.Info(TAG, "Existing user key found, authentication is complete");
					UpdateSessionStatus();
					return;
				}
				else
				{
					CreateUserKey(
						delegate(bool success)
						{
							// Status is recomputed whether or not registration succeeded; on
							// failure UserKey stays null and IsAuthenticated stays false.
							UpdateSessionStatus();
						}
					);
				}

				if (!IsInBackgroundProcess && ShouldOnboardUser)
				{
					Log.Info(TAG, "Detected new user, sending event.");
					Metrics.Registered();
				}

				if (!IsInBackgroundProcess && ShouldShowInitialArtistSelection)
				{
					this.Settings [UserPrefs.ShowInitialArtistSelectionKey] = true;
				}

				CurrentUser.Playlists.SubscribeToPlaylistChanges();

				// Do not check for takeovers in the main login route.
				// Show takeover flow in appropriate places.
				UpdatePricingInfo(false);

            }, Hyena.StringExtensions.Join (GetCurrentUserExtras (), ","), false);
		}

        /// <summary>
        /// Joined with commas and passed with each GetCurrentUser call in this class; overrides may
        /// add or drop fields.
        /// </summary>
        protected virtual IEnumerable<string> GetCurrentUserExtras ()
        {
            return new string[] {
                "acceptedTOS", "prefs", "email", "artistAccountArtists", "features", "streamRegion",
                "streamingAccess", "mobileTrialLength", "canGetNegativeOptionTrial", "tasteProfileKey",
                "reviewCount", "futureTimelineInfo", "expiredTrialMessage", "tasteProfileRadioUnlock",
                "followingCount", "productAccess", "subscriptionInfo", "subscriptionInfo.paymentProfile",
                "mobileTakeover", "limitedDownloadsKey", "activeDevices", "selbevioUnreadNotificationsCount", "birthday"
            };
        }

        /// <summary>
        /// When authenticated: Ready, the deauthentication reason is cleared, and Authenticated is
        /// raised with the statuses as they stood before this update. Otherwise the service's
        /// Authenticating state maps to Authenticating and anything else to NotAuthenticated.
        /// PubSub is re-evaluated before listeners hear the change.
        /// </summary>
        protected virtual void UpdateSessionStatus ()
        {
            SessionStatus next_state;

            if (IsAuthenticated) {
                next_state = SessionStatus.Ready;
                LastDeauthenticationReason = DeauthenticationReason.None;
                ThreadAssist.ProxyToMainIfNotNull (Authenticated, action => action (this, new SessionStatusArgs() {OldStatus = PreviousSessionStatus, NewStatus = CurrentSessionStatus}));
            }
            else {
                next_state = OAuth2WebService.CurrentAuthenticationStatus == AuthenticationStatus.Authenticating
                    ? SessionStatus.Authenticating
                    : SessionStatus.NotAuthenticated;
            }

            UpdatePubSubConnection ();
            OnSessionStatusChanged (CurrentSessionStatus, next_state);
        }

		/// <summary>
		/// On failure only an error is logged and the callback is not invoked. On success the user
		/// is replaced, the email is filled from the username if empty, the device re-registers
		/// when needed, and pricing with takeover checks and the billing notice follow.
		/// </summary>
		public void ReloadCurrentUser(Action<User> callback, bool ignoreMaintenanceMode = false)
        {
			OAuth2WebService.GetCurrentUser(delegate(SelbevioResult<User> response)
			{
				if (!response.Success || response.Result == null)
				{
					Hyena.Log.Error (TAG, response.Exception, "Failed to reload current user");
					return;
				}

				CurrentUser = response.Result; // Valid user, update settings
				if (String.IsNullOrEmpty (Session.Email))
				{
					Session.Email = CurrentUser.Username;
				}
				NotificationMonitor.UpdateNotificationCountUI();
				CurrentUser.Playlists.SubscribeToPlaylistChanges();

				if (ShouldReRegisterDeviceId (Session.DeviceId))
				{
					Hyena.Log.Info (TAG, "Need to re-register device");
                    // When a positive device limit is already known, offline audio is cleared now;
                    // otherwise the clearing waits for client defaults that carry one.
                    if (ClientDefaultSettings != null && ClientDefaultSettings.DeviceLimit > 0)
                    {
                        ClearOfflineAudio ();
                    }
                    else
                    {
                        ClientDefaultSettingsChanged += OnClientDefaultSettingsChanged;
                    }

					CreateUserKey (delegate (bool success) 
					{
						if (!success)
						{
							Hyena.Log.Error (TAG, "Unable to create new user key when device was unregistered");
						}
						else
						{
							Hyena.Log.Info (TAG, "Re-registered successfully");
						}

						// The callback receives the user whether or not key creation succeeded.
						if (callback != null)
						{
							callback(CurrentUser);
						}
					});
				}
				else if (callback != null)
				{
					callback (CurrentUser);
				}

				//Check for any takeovers that might have been missed or are new
				UpdatePricingInfo(true);

                this.BillingNotificationService.ShowNotificationIfBillingFailure();

			}, Hyena.StringExtensions.Join (GetCurrentUserExtras (), ","), ignoreMaintenanceMode);
        }

        /// <summary>
        /// Stays subscribed until defaults with a positive device limit arrive, and clears offline
        /// audio only if the device still needs to re-register at that point.
        /// </summary>
        private void OnClientDefaultSettingsChanged(object o, EventArgs eventArgs)
        {
            if (ClientDefaultSettings == null) 
            {
                return;
            }
            
            if (ClientDefaultSettings.DeviceLimit > 0) 
            {
                ClientDefaultSettingsChanged -= OnClientDefaultSettingsChanged;
            }

            if (Session.DeviceId != null && ShouldReRegisterDeviceId (Session.DeviceId)) 
            {
                ClearOfflineAudio ();
            }
        }

        /// <summary>
        /// Clears downloads and shows the device-limit dialog.
        /// </summary>
        private void ClearOfflineAudio()
        {
            Session.OfflineAudio.Clear();
            DialogManager.Show (string.Empty, SelbevioCatalog.GetDeviceLimitDialog (ClientDefaultSettings.DeviceLimit), true);
        }

        /// <summary>
        /// Example: with limit 3 and active devices [a, b, c], device "d" must re-register and "b"
        /// need not; with only two devices listed nothing re-registers. A user not yet loaded
        /// counts as needing it, and an empty device list does not.
        /// </summary>
        private bool ShouldReRegisterDeviceId (string deviceId)
        {
            // User hasn't been unpacked yet
            if (Session.CurrentUser == null)
            {
                return true;
            }

            // User has not registered any devices
            if (Session.CurrentUser.ActiveDevices == null || Session.CurrentUser.ActiveDevices.Length == 0)
            {
                return false;
            }

            // The user hasn't exceed the device limit
            if (ClientDefaultSettings != null && Session.CurrentUser.ActiveDevices.Length < ClientDefaultSettings.DeviceLimit)
            {
                return false;
            }

            // Look for the device ID in the user's list of devices
            // Returns -1 if the device ID is not found - this means a device was removed from Selbevio's site
            return Array.IndexOf (Session.CurrentUser.ActiveDevices, deviceId) == -1;
        }

		/// <summary>
		/// Goes offline first and shows progress; after 500 ms it clears file storage off the main
		/// thread, then runs a full deauthentication whose callback exits the application.
		/// </summary>
		public void SignOutCurrentUser(DeauthenticationReason reason)
		{
            IsManuallyOffline = true;

			DialogManager.ShowProgress(Vernacular.Catalog.GetString("Signing out..."));

			Future.ScheduleOnce(TimeSpan.FromMilliseconds(500), delegate
            {
				ThreadAssist.AssertNotInMainThread();
				FileStorage.ClearAll ();
				ThreadAssist.ProxyToMain(delegate
                {
					Deauthenticate(reason, true, ExitApplication);
				});
			});
		}
		#endregion

		#region Device Info

        /// <summary>
        /// Skipped when signed out, in the background or offline. Example: with the last update 10
        /// hours ago and no force, nothing is sent; at 25 hours a request goes out. The saved
        /// timestamp is the time the request started, written only after the server confirms.
        /// </summary>
        protected void UpdateDeviceInfo(bool force = false)
        {
			if (!IsAuthenticated || IsInBackgroundProcess || !IsSelbevioServiceAccessible)
			{
				return;
			}

            DateTime last_update = DateTimeExtensions.FromSecondsSinceEpoch (LastDeviceUpdateTimestamp);
            DateTime now = DateTime.UtcNow;
            TimeSpan diff = now - last_update;
            if (!force && diff < TimeSpan.FromHours (24))
			{
				return;
			}

            OAuth2WebService.UpdateDevice(delegate(SelbevioResult<bool> response)
			{
				if (response.Success && response.Result)
				{
                    LastDeviceUpdateTimestamp = DateTimeExtensions.ToSecondsSinceEpoch (now);
				}
			});  
        }

        protected void UpdateForceUserToHome()
        {
            // Applies at most once: when a phone user with a music feed is first seen,
            // ForceUserToHome is set from their landing page and the setting is cleared.
            if(Services.Settings.Get(FORCE_USER_TO_HOME, true) && !IsTablet && CurrentUser != null && CurrentUser.HasMusicFeed)
            {
				ForceUserToHome = !CurrentUser.LandingPageIsBrowse;
                Services.Settings.Set(FORCE_USER_TO_HOME, false);
            }
        }

        /// <summary>
        /// Empty hook for platforms with a Facebook login; Deauthenticate calls it on every
        /// sign-out.
        /// </summary>
        public virtual void ClearFacebookCredentials()
        {

        }

		#endregion

		#region Connection monitoring

        public virtual event EventHandler<ConnectionStatusArgs> ConnectionStatusChanged;
		public bool IsConnectionStatusInitialized { get; private set; }
		public event EventHandler ConnectionStatusInitialized;
		public ConnectionStatus PreviousConnectionStatus { get; private set; }
		public ConnectionStatus CurrentConnectionStatus { get; private set; }

		/// <summary>
		/// Example: online over Wi-Fi, no maintenance and not manually offline gives
		/// NetworkConnectionAvailable, WifiConnectionAvailable and SelbevioServiceAccessible;
		/// turning on manual offline replaces SelbevioServiceAccessible with ManuallyOffline.
		/// </summary>
		private ConnectionStatus GetCurrentConnectionStatus()
		{
			var status = ConnectionStatus.None;
			if (IsNetworkConnectionAvailable)
			{
				status |= ConnectionStatus.NetworkConnectionAvailable;
			}
			if (IsWifiConnectionAvailable)
			{
				status |= ConnectionStatus.WifiConnectionAvailable;
			}
			if (SelbevioServiceMaintenanceMode.Type != MaintenanceModeType.None)
			{
				status |= ConnectionStatus.SelbevioServiceMaintenanceMode;
			}
			if (IsManuallyOffline)
			{
				status |= ConnectionStatus.ManuallyOffline;
			}
			if (IsSelbevioServiceAccessible)
			{
                status |= ConnectionStatus.SelbevioServiceAccessible;
			}
			return status;
		}

		/// <summary>
		/// Raised on the main thread with the pair recorded by UpdateConnectionStatus.
		/// </summary>
		protected virtual void OnConnectionStatusChanged()
		{
			ThreadAssist.ProxyToMainIfNotNull(ConnectionStatusChanged, handler => handler(this, new ConnectionStatusArgs(this.PreviousConnectionStatus, this.CurrentConnectionStatus)));
		}

		/// <summary>
		/// Takes effect once per session; until it runs, UpdateConnectionStatus does nothing, so
		/// availability reported earlier only counts from here.
		/// </summary>
		protected void OnConnectionStatusInitialized()
		{
			ThreadAssist.ProxyToMain(delegate()
			{
				if (!IsConnectionStatusInitialized)
				{
					IsConnectionStatusInitialized = true;
					if (ConnectionStatusInitialized != null)
					{
						ConnectionStatusInitialized(this, EventArgs.Empty);
					}
					UpdateConnectionStatus();
				}
			});
		}

		/// <summary>
		/// Each call pushes network availability to the web service and re-evaluates PubSub, but
		/// ConnectionStatusChanged is raised only when the flag set differs from the previous one.
		/// </summary>
		private void UpdateConnectionStatus()
		{
			if (!IsConnectionStatusInitialized)
			{
				return;
			}
			PreviousConnectionStatus = CurrentConnectionStatus;
			CurrentConnectionStatus = GetCurrentConnectionStatus();

			OAuth2WebService.IsConnectionAvailable = IsNetworkConnectionAvailable;
            UpdatePubSubConnection();

			if (PreviousConnectionStatus != CurrentConnectionStatus)
			{
				Hyena.Log.Info(TAG, "Connection Status Changed: [{0}] -> [{1}]", PreviousConnectionStatus, CurrentConnectionStatus);
				OnConnectionStatusChanged();
			}
		}

		/// <summary>
		/// Clears maintenance mode and manual offline, so the service counts as accessible again
		/// whenever the network is up.
		/// </summary>
		public virtual void ForceConnectionAccessible()
		{
			if (Session.SelbevioServiceMaintenanceMode.Type != MaintenanceModeType.None)
			{
				SelbevioServices.WebService.ResetMaintenanceMode();
			}
			if (Session.IsManuallyOffline)
			{
				Session.IsManuallyOffline = false;
			}
		}

		/// <summary>
		/// Needs a network connection, manual offline off and no maintenance mode.
		/// </summary>
		public virtual bool IsSelbevioServiceAccessible
		{
            get { return IsNetworkConnectionAvailable && !IsManuallyOffline && SelbevioServiceMaintenanceMode.Type == MaintenanceModeType.None; }
		}

        private bool is_network_connection_available;
        private bool is_wifi_connection_available;

		/// <summary>
		/// A null argument leaves that flag untouched. Returns whether either flag changed, and
		/// only then recomputes the connection status; for example, (true, null) after (false,
		/// false) changes the network flag only.
		/// </summary>
		protected bool SetNetworkConnectionAvailability(bool? networkAvailable, bool? wifiAvailable=null)
		{
			bool changed = false;
			if (networkAvailable != null &&
                (is_network_connection_available != networkAvailable || networkAvailable == null))
			{
				is_network_connection_available = networkAvailable.Value;
				changed = true;
			}
			if (wifiAvailable != null &&
                (is_wifi_connection_available != wifiAvailable || wifiAvailable == null))
			{
                is_wifi_connection_available = wifiAvailable.Value;
				changed = true;
			}
			if (changed)
			{
				UpdateConnectionStatus();
			}
			return changed;
		}

		public bool IsNetworkConnectionAvailable { get { return is_network_connection_available; } }
		public virtual bool IsWifiConnectionAvailable { get { return is_wifi_connection_available; } }

        /// <summary>
        /// Lazy copy of the ManualOffline setting; reset to null when another process changes
        /// settings, so the next read reloads it.
        /// </summary>
        private Nullable<bool> is_manually_offline = null;
		public bool IsManuallyOffline
		{
			get
            {
                if (is_manually_offline == null) {
                    is_manually_offline = Services.Settings.Get ("ManualOffline", false);
                }
				return is_manually_offline.Value;
			}
			set
			{
                // The setting is written only on a real change, which avoids a needless settings
                // broadcast.
                if (is_manually_offline == null || is_manually_offline.Value != value)
				{
                    is_manually_offline = value;
                    Services.Settings["ManualOffline"] = value;
				}
			}
		}

		/// <summary>
		/// True when the user's offline choice is the only thing keeping the service unreachable.
		/// </summary>
		public bool IsManuallyOfflineAndCanGoOnline
		{
			get { return IsManuallyOffline && IsNetworkConnectionAvailable && SelbevioServiceMaintenanceMode.Type == MaintenanceModeType.None; }
		}

        /// <summary>
        /// The background process gets no maintenance monitor.
        /// </summary>
        protected virtual MaintenanceModeMonitor CreateMaintenanceModeMonitor ()
        {
            return IsInBackgroundProcess ? null : new MaintenanceModeMonitor ();
        }

        /// <summary>
        /// MaintenanceMode.Empty before the web service exists.
        /// </summary>
        public virtual MaintenanceMode SelbevioServiceMaintenanceMode
		{
			get { return OAuth2WebService == null ? MaintenanceMode.Empty : OAuth2WebService.MaintenanceMode; }
		}

		protected MaintenanceModeMonitor MaintenanceModeMonitor;
		/// <summary>
		/// Non-null while a maintenance refresh schedule exists; it blocks a second schedule and is
		/// cancelled once maintenance ends.
		/// </summary>
		Future maintenance_mode_refresh_future;

		private void OnSelbevioServiceMaintenanceModeChanged(object o, EventArgs e)
		{
			// Connection status is recomputed first, so SelbevioServiceAccessible already reflects
			// the new maintenance state before the refresh is scheduled.
			UpdateConnectionStatus();

			if (SelbevioServiceMaintenanceMode.Type == MaintenanceModeType.None)
			{
				if (maintenance_mode_refresh_future != null)
				{
					maintenance_mode_refresh_future.Cancel();
					maintenance_mode_refresh_future = null;
				}
				return;
			}
			if (maintenance_mode_refresh_future != null)
			{
				return;
			}

            // Backoff bounds: the first check comes after about 1 minute, and waits are capped
            // near 60 minutes.
            TimeSpan min_refresh_time = TimeSpan.FromMinutes (1);
            TimeSpan max_refresh_time = TimeSpan.FromMinutes (60);
			long minJitter = TimeSpan.FromSeconds(100).Ticks;
            TimeSpan refresh_time = min_refresh_time;

			DateTime now = DateTime.UtcNow;
			Random rand = new Random ();
			// Adds a random extra of up to 100 seconds plus a third of the span. Example: 60
			// minutes becomes something between 60 and about 81.7 minutes.
			Func<TimeSpan, TimeSpan> jitter = (timeSpan) => {
				return TimeSpan.FromTicks((long)(rand.NextDouble() * (minJitter + (timeSpan.Ticks / 3))) + timeSpan.Ticks);
			};

			// Example: 60 seconds gives a minimum of 90 s and a range of 30 s, so the next wait
			// falls between 90 and 120 s. Once twice the span reaches 60 minutes, the jittered
			// 60-minute cap is used instead.
			Func<TimeSpan, TimeSpan> nextSpan = (timeSpan) => {
				// backoff by x1.5 with +/-25% random jitter
				long min = (long)(timeSpan.Ticks * 1.5);
				long range = (timeSpan.Ticks * 2) - min;
				if (min + range >= max_refresh_time.Ticks)
				{
					return jitter(max_refresh_time);
				}
	            return TimeSpan.FromTicks((long)(rand.NextDouble() * range) + min);
			};

	        // With a known completion more than a minute away, the first check waits about until
	        // then, capped at 60 minutes; otherwise it starts from the 1-minute backoff.
	        if (SelbevioServiceMaintenanceMode.ExpectedCompletion > now + min_refresh_time)
	        {
				if (SelbevioServiceMaintenanceMode.ExpectedCompletion > now + max_refresh_time)
				{
					refresh_time = jitter(max_refresh_time);
				}
				else
				{
					refresh_time = jitter(SelbevioServiceMaintenanceMode.ExpectedCompletion - now);
				}
	        }
			else
			{
				refresh_time = nextSpan(refresh_time);
			}

            Hyena.Log.Info(TAG, "Will refresh user in {0}", refresh_time);
            // Each run reloads the user with ignoreMaintenanceMode set to true, then returns the
            // next backed-off span to the scheduler.
            maintenance_mode_refresh_future = Future.Schedule<object>(refresh_time, delegate(Future<object> future)
			{
                Hyena.Log.Info(TAG, "Trying to reload current user to check for maintenance mode");

				ReloadCurrentUser(null, true);
			
				refresh_time = nextSpan(refresh_time);
				Hyena.Log.Info(TAG, "Will refresh user in {0}", refresh_time);
				return refresh_time;
			});
		}

        /// <summary>
        /// Handled as lost authentication: the app goes manually offline, and the foreground
        /// process asks the user to sign out, with OK running a full sign-out.
        /// </summary>
        protected virtual void OnSelbevioServiceInvalidDeviceIdDetected (object o, EventArgs e)
        {
            ThreadAssist.ProxyToMain(() => {
                Hyena.Log.Wtf(TAG, "Server response code for Invalid Device Id");

                IsManuallyOffline = true;

                if (!IsInBackgroundProcess) {
                    var button = new DialogButtonAttributes() {
                        Title = SelbevioCatalog.Ok,
                        Activated = (object activatedObject, DialogButtonEventArgs args) => {
                                SignOutCurrentUser (DeauthenticationReason.InvalidCredentials);
                        }
                    };

                    var buttons = new Dictionary<DialogButtonType, DialogButtonAttributes> (1);
                    buttons [DialogButtonType.Positive] = button;

                    DialogManager.Show (Vernacular.Catalog.GetString ("Sign Out Required"), Vernacular.Catalog.GetString ("You're no longer properly authenticated.  Please sign in again and re-sync your music."), buttons, true);
                }
            });
        }

        bool is_application_foreground;
		/// <summary>
		/// PubSub is re-evaluated only when the value actually changes.
		/// </summary>
		public virtual bool IsApplicationForeground {
			get { return is_application_foreground; }
			set 
            { 
                if (is_application_foreground != value) {
                    is_application_foreground = value;
                    UpdatePubSubConnection ();
                }
            }
		}

        /// <summary>
        /// Example: with a background process present, only the foreground one manages PubSub; it
        /// connects when signed in, reachable and in the foreground, and disconnects on going
        /// offline or to the background.
        /// </summary>
        protected virtual bool ShouldConnectPubSub {
			get { return IsManagingPubSub && IsSelbevioServiceAccessible && IsAuthenticated && IsApplicationForeground; }
		}

        protected virtual bool ShouldDisconnectPubSub {
			get {
                if (!IsManagingPubSub) {
                    return false;
                }
                return !IsSelbevioServiceAccessible || !IsApplicationForeground;
            }
		}
		
		public virtual bool HasBackgroundProcess { get { return false; } }

		/// <summary>
		/// A process without OfflineSync counts as the background process.
		/// </summary>
		public virtual bool IsInBackgroundProcess { get { return OfflineSync == null; } }

		public virtual bool SupportsTelusBilling { get { return false; } }

		/// <summary>
		/// The downloads error dialog is shown at most once per session instance.
		/// </summary>
		bool unauthorized_access_dialog_shown = false;

		private void ShowUnauthorizedDialog(object sender, EventArgs args) {
			if (!unauthorized_access_dialog_shown)
			{
                var button = new DialogButtonAttributes () {
                    Title = SelbevioCatalog.Ok
                };
                var buttons = new Dictionary<DialogButtonType, DialogButtonAttributes> (1);
                buttons [DialogButtonType.Positive] = button;

                DialogManager.Show (
                    Vernacular.Catalog.GetString ("Unable to play downloaded music"),
                    Vernacular.Catalog.GetString ("There was an error accessing your downloaded music. Please sign out and log back in, then re-download to your device."),
                    buttons, true);
				unauthorized_access_dialog_shown = true;
			}
		}
		#endregion

		/// <summary>
		/// Settings key under which UserKey's bytes are kept in secure storage.
		/// </summary>
		public const string SETTINGS_USERKEY = "eb1486870b7a2adff926a6c2a9401e2e95f6064a26525d4b5eb3ccd4160eee93";

		/// <summary>
		/// Needs a user; without one it logs and returns without calling back. The old key is
		/// cleared first, so the session is unauthenticated until registration succeeds; on success
		/// the new key is stored, the callback runs, and a forced device update follows.
		/// </summary>
		private void CreateUserKey(Action<bool> callback)
		{
			if (CurrentUser == null)
			{
				Hyena.Log.Error (TAG, "CurrentUser is null; cannot create user key");
				return;
			}

			UserKey = null;

			byte[] new_user_key = CryptoHelper.MakeKey();
            Hyena.Log.Info(TAG, "Registering new user key for user '{0}'", CurrentUser.ObjectKey);
            OAuth2WebService.RegisterDevice(delegate(SelbevioResult<bool> result)
			{
				if (!result.Success)
				{
					Hyena.Log.Error (TAG, result.Exception, "Failed to register user key");
					if (callback != null)
					{
						callback(false);
					}
					return;
				}

                Hyena.Log.Info(TAG, "User key successfully registered");
				UserKey = new_user_key;
				if (callback != null)
				{
					callback(true);
				}

				UpdateDeviceInfo(true);
			}, CurrentUser, new_user_key);
		}

		/// <summary>
		/// Blocks the calling thread on a ManualResetEvent until the asynchronous registration
		/// answers, then returns the success flag it reported.
		/// </summary>
		private bool CreateUserKey()
		{
			bool result = false;
			var wait = new ManualResetEvent (false);
            CreateUserKey(delegate(bool success)
			{
				result = success;
				wait.Set();
			});
			wait.WaitOne();
			return result;
		}

		#region IPSession PubSub

        /// <summary>
        /// True when there is no background process, or when this is the foreground one.
        /// </summary>
        public bool IsManagingPubSub { get { return !HasBackgroundProcess || !IsInBackgroundProcess; } }

		/// <summary>
		/// On connect, subscribes to the five session topics; on disconnect, forgets the known
		/// clients.
		/// </summary>
		private void OnPubSubStateChanged(PubSubState oldState, PubSubState newState)
		{
			if (newState == PubSubState.Connected)
			{
				var pubsub_connection = PubSubConnection.Instance;
				string[] topics = new string[]{ pubsub_connection.PresenceTopic, pubsub_connection.UserTopic, pubsub_connection.PlayerTopic, pubsub_connection.PlaylistsTopic, pubsub_connection.UserFieldsTopic };
				foreach (var topic in topics)
				{
					pubsub_connection.SubscribeToTopic(topic);
				}
			}
			else if (newState == PubSubState.Disconnected)
			{
				present_clients.Clear();
			}
		}

		protected void UpdatePubSubConnection()
		{
			if (!ThreadAssist.InMainThread)
			{
				ThreadAssist.ProxyToMain(UpdatePubSubConnection);
				return;
			}

			if (ShouldConnectPubSub)
			{
                StartListeningToPubSub ();         
			}
			else if (ShouldDisconnectPubSub)
			{
				StopListeningToPubSub();
			}
		}

		/// <summary>
		/// Handlers are attached only when RegisterListener returns true and removed only when
		/// DeregisterListener does, which keeps the two paired.
		/// </summary>
		private void StartListeningToPubSub()
		{
            if (PubSubConnection.Instance.RegisterListener (TAG, this)) {
                PubSubConnection.Instance.PubSubStateChanged += OnPubSubStateChanged;
                PubSubConnection.Instance.MessageReceived += OnPubSubMessageReceived;

            }
        }

        private void StopListeningToPubSub()
        {
            if (PubSubConnection.Instance.DeregisterListener (TAG)) {
                PubSubConnection.Instance.PubSubStateChanged -= OnPubSubStateChanged;
                PubSubConnection.Instance.MessageReceived -= OnPubSubMessageReceived;
            }
        }

		/// <summary>
		/// Presence, user, playlists and user-fields messages are dispatched; messages on any other
		/// topic, including the player topic subscribed on connect, are not handled here.
		/// </summary>
		private void OnPubSubMessageReceived(string topic, JsonObject message)
		{
			if (topic == PubSubConnection.Instance.PresenceTopic)
			{
				HandlePubSubPresenceTopic(message);
			}
			else if (topic == PubSubConnection.Instance.UserTopic)
			{
				HandlePubSubUserTopic(message);
			}
			else if (topic == PubSubConnection.Instance.PlaylistsTopic)
			{
				HandlePubSubPlaylistsTopic(message);
			}
			else if (topic == PubSubConnection.Instance.UserFieldsTopic)
			{
				HandleUserFieldsTopic(message);
			}
		}

        /// <summary>
        /// Capabilities of other connected clients, keyed by connection id; filled from presence
        /// messages, emptied on disconnect and read by GetPubSubClientCapability.
        /// </summary>
        private IDictionary<string, JsonObject> present_clients = new Dictionary<string, JsonObject>();

		private void HandlePubSubPresenceTopic(JsonObject message)
		{
			string type = message.GetValueOrDefault<string>("event");
			switch (type)
			{
			case "join":
				{
					break;
				}
			case "part":
				{
					break;
				}
			// A join is recorded only for a new id that has capabilities. A part for a known id
			// removes it, and if that client held the master player (matched by player name while
			// mastering is elsewhere), MasterPlayerDisconnected is raised first.
			case "connectionJoin":
			case "connectionPart":
				{
					var caps = message.GetValueOrDefault<JsonObject>("caps");
					var connect_id = message.GetValueOrDefault<string>("id");
					if (type == "connectionJoin" && !present_clients.ContainsKey(connect_id) && caps != null)
					{
						present_clients[connect_id] = caps;
					}
					else if (type == "connectionPart" && present_clients.ContainsKey(connect_id))
					{
						// If a client had the master version, and it goes out, mark ourselves as master.
						if (SelbevioPlayerFrontend.MasterStatus == MasterStatus.Elsewhere)
						{
							string playerName = null;
							var player = present_clients[connect_id].GetValueOrDefault<JsonObject>("player");
							if (player != null)
							{
								player.TryGetValue<string>("name", out playerName);
							}
							if (!String.IsNullOrEmpty(playerName) && SelbevioPlayerFrontend.MasterPlayerName == playerName)
							{
								Hyena.Log.Info (TAG, "Master player: {0} has disconnected", playerName);
								OnMasterPlayerDisconnected();
							}
						}

						present_clients.Remove(connect_id);
					}
					break;
				}
			}
		}

		private void HandlePubSubUserTopic(JsonObject message)
		{
			string type = message.GetValueOrDefault<string>("event");
			switch (type)
			{
			// Forces a collection refresh when the library changed elsewhere.
			case "libraryChanged":
				if(CurrentUser != null && CurrentUser.Collection!=null)
					CurrentUser.Collection.RefreshIfNeeded(true);
				break;
			case "changed":
				HandlePubsubChangedMessage(message);
				break;
			}
		}

		/// <summary>
		/// Events without a key are dropped; added and removed keys go to the user's playlist list.
		/// </summary>
		private void HandlePubSubPlaylistsTopic(JsonObject message)
		{
            var user = CurrentUser;
            if (user == null) {
                return;
            }

			string type = message.GetValueOrDefault<string>("event");
			string selbevio_key = message.GetValueOrDefault<string>("key");
			if (String.IsNullOrEmpty(selbevio_key))
			{
				return;
			}
			var key = new ObjectKey(selbevio_key);

            switch (type)
			{
			case "added":
				user.Playlists.HandleAdded(key);
				break;
			case "removed":
				user.Playlists.HandleRemoved(key);
				break;
			}
		}

		/// <summary>
		/// Fields missing from the message keep the user's current values through
		/// GetValueOrFallback.
		/// </summary>
		private void HandleUserFieldsTopic(JsonObject message)
		{
			string type = message.GetValueOrDefault<string>("event");
			if (type == "changed")
			{
				var fields = message.GetValueOrDefault<JsonObject>("fields");
				if (fields != null)
				{
					CurrentUser.FollowingCount = fields.GetValueOrFallback<long>(CurrentUser.FollowingCount, "followingCount");
					CurrentUser.FollowerCount = fields.GetValueOrFallback<long>(CurrentUser.FollowerCount, "followerCount");
					CurrentUser.ReviewCount = fields.GetValueOrFallback<int>(CurrentUser.ReviewCount, "reviewCount");
					CurrentUser.LibraryVersion = fields.GetValueOrFallback<long>(CurrentUser.LibraryVersion, "libraryVersion");
				}
			}
		}

		/// <summary>
		/// Only messages that carry fields are used; they may update the unread notification count
		/// and, through prefs, whether a Facebook token is present.
		/// </summary>
		private void HandlePubsubChangedMessage(JsonObject message)
		{
			var fields = message.GetValueOrDefault<JsonObject>("fields");
			if (fields == null)
			{
				// Don't act on other updates
				return;
			}

			int undesc_not_count;
			if (fields.TryGetValue<int>("selbevioUnreadNotificationsCount", out undesc_not_count))
			{
				CurrentUser.UnreadNotificationsCount = undesc_not_count;
			}

			var prefs = fields.GetValueOrDefault<JsonObject>("prefs");
			if (prefs != null)
			{
				var user = CurrentUser;
				string fb_token;
				if (prefs.TryGetValue<string>("facebook_token", out fb_token) && user != null)
				{
					user.HasFacebook = !string.IsNullOrEmpty(fb_token);
				}
			}
		}

		#endregion

		#region IPBackgroundSession PubSub
		/// <summary>
		/// Foreground only: a master player elsewhere switches the frontend to the remote
		/// implementation, otherwise to the local one.
		/// </summary>
		private void OnMasterPlayerChanged(object sender, EventArgs args)
		{
			if (!IsInBackgroundProcess)
			{
                var implementation_type = PlayerImplementationType.Local;
                if (SelbevioPlayerFrontend.MasterStatus == MasterStatus.Elsewhere)
                {
                    implementation_type = PlayerImplementationType.Remote;
                }
                SelbevioPlayerFrontend.ChangeActiveImplementation (implementation_type);
			}
		}

		public event EventHandler MasterPlayerDisconnected;
		private void OnMasterPlayerDisconnected()
		{
			var handler = MasterPlayerDisconnected;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Looks up player.canVolume on the client whose player name matches the master's; false
		/// when no client matches.
		/// </summary>
		public bool IsActivePlayerVolumeControllable
        {
            get { return Session.GetPubSubClientCapability<bool>("player.canVolume", MasterPlayerCapabilityFilter); }
		}

		public bool IsActivePlayerRemoteControllable
        {
            get { return Session.GetPubSubClientCapability<bool>("player.canRemote", MasterPlayerCapabilityFilter); }
		}

		private bool MasterPlayerCapabilityFilter(JsonObject o)
		{
			var player = o.GetValueOrDefault<JsonObject>("player");
			if (player != null && SelbevioPlayerFrontend.MasterPlayerName == player.GetValueOrDefault<string>("name"))
			{
				return true;
			}
			return false;
		}

        /// <summary>
        /// Splits the dotted path and walks it in the first present client that passes the filter;
        /// only that client is consulted. Example: "player.canVolume" reads
        /// caps["player"]["canVolume"]; a missing key or a value of another type gives default(T).
        /// </summary>
        public T GetPubSubClientCapability<T>(string capability, Func<JsonObject, bool> filter)
        {
            if (capability == null) {
                Log.Warning (TAG, "GetPubSubClientCapability called with null capability?");
                return default (T);
            }

            string[] caps = capability.Split('.');

            foreach (var kvp in present_clients) {
                if (kvp.Value == null) {
                    continue;
                }
                if (filter != null && !filter(kvp.Value)) {
                    continue;
                }
                return GetPubSubClientCapabilityWithSplit<T>(new Queue<string>(caps), kvp.Value);
            }
			return default(T);
        }

        /// <summary>
        /// Descends while the current value is a non-empty JSON object; otherwise returns the value
        /// if it is a T, or default(T).
        /// </summary>
        private T GetPubSubClientCapabilityWithSplit<T>(Queue<string> caps, JsonObject data)
        {
            string cap = caps.Dequeue();
            if (data.ContainsKey(cap)) {
                object value = data[cap];
                JsonObject next = value as JsonObject;
                if (next != null && next.Count > 0) {
                    return GetPubSubClientCapabilityWithSplit<T>(caps, next);
                }
                return value is T ? (T)value : default(T);
            }
            return default(T);
        }

		#endregion

        #region IPCSession

        /// <summary>
        /// Main thread only. Messages from this process are skipped, flags are gathered across the
        /// batch so caches reload once, and a failing message is logged without stopping the rest.
        /// </summary>
        private void OnIPCMessageAvailable(object sender, MessagesAvailableEventArgs e)
        {
            ThreadAssist.AssertInMainThread ();

            bool reload_config = false;
            bool user_library_changed = false;
            bool temp_authauth = false;

            foreach (Message message in e) {
                try {
                    if (message.Sender == IpcMessageSenderName) {
                        continue;
                    }

                    if (message is SettingChangedMessage) {
                        var msg = (SettingChangedMessage)message;
                        reload_config = true;
                        if (msg.SettingName == "OAuthAuthorizationString") {
                            temp_authauth = true;
                        }
                    } else if (message is LibraryChangedMessage) {
                        user_library_changed = true;
                    } else if (message is InvalidateModelMessage) {
                        Session.ObjectModels.InvalidateModel (((InvalidateModelMessage)message).Key);
                    } else if (message is ClientDefaultSettingsChangedMessage) {
                        var clientDefaultSettingsJsonString = ((ClientDefaultSettingsChangedMessage)message).JsonString;
                        var clientDefaultSettingsJson = JsonObject.FromString (clientDefaultSettingsJsonString);
                        var clientDefaultSettingsJsonObject = clientDefaultSettingsJson.GetValueOrDefault<JsonObject>("Settings");
                        // Rebuilds client defaults from the JSON under "Settings" and applies them
                        // as if they had come from the server in this process.
                        var clientDefaultSettingsObject = new ClientDefaultSettings (clientDefaultSettingsJsonObject);
                        if (clientDefaultSettingsObject != null) {
                            UpdateClientDefaultSettings (clientDefaultSettingsObject);
                        }
                    }
                } catch (Exception error) {
                    Hyena.Log.Error (TAG, error, "Unhandled exception for message '{0}'", message);
                }
            }

            if (user_library_changed) {
                CurrentUser.Collection.RefreshIfNeeded(true);
            }

            // Drops the cached settings, manual-offline flag and current user so they are read
            // again from storage, then recomputes the connection status.
            if (reload_config) {
                Services.Settings.InvalidateCache();
                is_manually_offline = null;
                InvalidateCurrentUser();
                UpdateConnectionStatus();
            }

            // Runs after the reload, so the credentials take the authorization string the other
            // process just wrote.
            if (temp_authauth && OAuth2WebService != null && OAuth2WebService.Credentials != null) {
                OAuth2WebService.Credentials.SetAuthorizationString(OAuthAuthorizationString);
            }
        }

        #endregion

        #region Migration State
        public event EventHandler MigrationStateChanged;

        protected virtual void OnMigrationStateChanged(bool isMigrating)
        {
            ThreadAssist.ProxyToMainAlways(() => {
                Log.Info(TAG, "OnMigrationStateChanged");
                var handler = MigrationStateChanged;
                if (handler != null) {
                    handler(this, EventArgs.Empty);
                }
            });
        }

        /// <summary>
        /// True while any migration id is outstanding.
        /// </summary>
        public virtual bool IsMigrating {
            get {
                lock (active_migrations) {
                    return active_migrations.Count > 0;
                }
            }
        }

        private HashSet<Guid> active_migrations = new HashSet<Guid>();

        /// <summary>
        /// Hands out a fresh id; the first outstanding migration raises MigrationStateChanged.
        /// </summary>
        public Guid StartMigration()
        {
            lock (active_migrations) {
                var migrationId = Guid.NewGuid();
                active_migrations.Add(migrationId);
                Log.Info(TAG, "StartMigration: {0} (total count = {1})", migrationId, active_migrations.Count);
                if (active_migrations.Count == 1) {
                    OnMigrationStateChanged(true);
                }
                return migrationId;
            }
        }

        /// <summary>
        /// Returns false for an unknown or already finished id; removing the last outstanding id
        /// raises MigrationStateChanged again.
        /// </summary>
        public bool FinishMigration(Guid migrationId) {
            lock (active_migrations) {
                if (!active_migrations.Remove(migrationId)) {
                    Log.Warning(TAG, "FinishMigration: invalid migration ID '{0}'", migrationId);
                    return false;
                }
                if (active_migrations.Count == 0) {
                    OnMigrationStateChanged(false);
                }
                Log.Info(TAG, "FinishMigration: {0} (total count = {1})", migrationId, active_migrations.Count);
                return true;
            }
        }

        #endregion

        #region Test Helpers For Automation

        /// <summary>
        /// Raises AutomotiveConnectionStatusChanged directly, with a null sender.
        /// </summary>
        public void SetAutomotiveConnectionStatusChanged(bool connectionState)
        {
            var callback = AutomotiveConnectionStatusChanged;
            var args = new EventArgs<bool>(connectionState);

            if (callback != null)
            {
                callback(null, args);
            }
        }

        #endregion

        #region billing notification
        public IBillingNotificationService BillingNotificationService { get; set; }
        #endregion

        /// <summary>
        /// Decodes the link, extracts the five UTM parameters and sends UTMAttributed only when at
        /// least one has a value; a link without any UTM parameters sends nothing.
        /// </summary>
        public void SendSmartlinkUTM (string url)
        {
            var parameters = UrlExtensions.ParseParameters (UrlExtensions.Decode (url),
                new string[] { "utm_campaign", "utm_source", "utm_medium", "utm_content", "utm_term" });

            if (parameters.Values.Any (value => value != null))
            {
                Session.Metrics.SendSegmentEvent (SegmentIOEventType.UTMAttributed, parameters, null);
            }
        }
	}
}
