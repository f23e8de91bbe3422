/*
 * Ties the shared session base to Android for two processes, the UI (front) process and the
 * player-service (background) process, and chooses behaviour per process through
 * IsInBackgroundProcess. The constructor sets up the message bus, settings store, a lazily opened
 * object database and broadcast receivers; InitializeSession then starts network monitoring,
 * extends the web-service User-Agent, binds the front process to the player service and sends
 * tracking data off the main thread. Network state goes from the ConnectionChangeReceiver through
 * UpdateNetworkStatus into the base class. Deauthentication goes out as a broadcast and ends the
 * background process.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Android.Content;
using Android.Database;
using Android.Gms.Ads.Identifier;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Hyena;
using Hyena.Json;
using Hyena.Net;
using MobileAppTracking;
using Syroza;
using Syroza.Crypto;
using Syroza.Settings;
using Syroza.Android.Collections;
using Syroza.Selbevio;
using Syroza.Selbevio.Connect;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Local;
using Syroza.Selbevio.Local.Sqlite;
using Syroza.Selbevio.MobileCarrier.Subscription;
using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.Player;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Views;
using Syroza.Selbevio.Util;
using Syroza.Android.UI.Drawables;
using Selbevio.Android.Ipc;
using Selbevio.Android.Local;
using Selbevio.Android.MobileCarrier.Subscription;
using Syroza.Selbevio.Ipc;
using Selbevio.Android.Services;
using Selbevio.Android.Util;

namespace Selbevio.Android
{
    /// <summary>
    /// Android implementation of the session. Most factory overrides return null or a plain variant
    /// in the background process, so objects needing the UI (collections, offline sync,
    /// subscription monitoring) exist only in the front process.
    /// </summary>
    class AndroidSession : SessionImplementationBase
    {
        private const string TAG = "AndroidSession";
        /// <summary>
        /// Broadcast by the front process on a full deauthentication. The partial variant below and
        /// the two backend variants follow the same pattern; the backend ones are sent from the
        /// background process.
        /// </summary>
        public const string ActionFullDeauth = "com.selbevio.android.ui.session.FullDeauth";
        public const string ActionPartialDeauth = "com.selbevio.android.ui.session.PartialDeauth";
        public const string ActionPlayerServiceCmd = "com.selbevio.android.ui.playerservice.command";
        public const string ActionSaveSetting = "com.selbevio.android.ui.settings.save";
        /// <summary>
        /// Permission that a sender of ActionSaveSetting must hold, because the front process
        /// registers its SaveSettingReceiver with it.
        /// </summary>
        public const string PermissionSaveSetting = "com.selbevio.android.ui.permission.SAVE_SETTING";
        public const string ActionBackendFullDeauth = "com.selbevio.android.ui.session.backend.FullDeauth";
        public const string ActionBackendPartialDeauth = "com.selbevio.android.ui.session.backend.PartialDeauth";
        /// <summary>
        /// Intent extra holding the DeauthenticationReason, cast to int, on every deauth broadcast.
        /// </summary>
        public const string DEAUTH_REASON_EXTRA = "deauthReasonExtra";

        /// <summary>
        /// Receives connectivity broadcasts after StartConnectionMonitoring registers it, and
        /// passes them to UpdateNetworkStatus.
        /// </summary>
        private ConnectionChangeReceiver change_receiver;

        private readonly Context context;
        /// <summary>
        /// Lazy, so the SQLite database opens on first use by CreateObjectModels,
        /// CreateOfflineAudioDatabase or CreateCollectionForUser. All three share the same
        /// instance.
        /// </summary>
        private readonly Lazy<IObjectDatabase> object_database;

        /// <summary>
        /// Pending 60-second check scheduled when the app goes to the background, and cancelled if
        /// it comes back first.
        /// </summary>
        private ICancelable deregister_pubsub_listener_future;

        private bool is_application_foreground;

        private const string DEVICE_ID_KEY = "generated_deviceid";

        /// <summary>
        /// Set off the main thread in InitializeSession. It stays null if the lookup throws, and
        /// AdvertisingId and AdvertisingEnabled handle that case.
        /// </summary>
        private AdvertisingIdClient.Info ad_info;
        private AndroidSettings settings;
        private AndroidMessageBus message_bus;
        private ConnectivityManager connectivity_manager;

        /// <summary>
        /// 32-byte ciphertext that OAuthClientSecret decrypts on every read.
        /// </summary>
        private readonly byte[] encrypted_secret = new byte[32];
        // using MAY's 4.3 uri since Syroza is for MAY only
        private static readonly global::Android.Net.Uri AttributionIdContentUri = global::Android.Net.Uri.Parse ("content://com.facebook.katana.provider.AttributionIdProvider");
        /// <summary>
        /// Single column read from the attribution content provider by MobileCookie.
        /// </summary>
        private const string AttributionIdColumnName = "aid";

        /// <summary>
        /// The order matters: IsInBackgroundProcess is read both for the message bus and for the
        /// receiver registration, so Application.Instance must already know which process this is.
        /// </summary>
        public AndroidSession (Context context)
        {
            this.context = context;
            // Only the background process listens for incoming bus connections. The front process
            // connects outward through BindToBackendPlayer.
            message_bus = new AndroidMessageBus () {
                ListenToConnections = IsInBackgroundProcess,
            };
            settings = new AndroidSettings (context, false);

            object_database = new Lazy<IObjectDatabase> (() => new SqliteObjectDatabase (this, false));

            change_receiver = new ConnectionChangeReceiver (this);
            
            // Only the front process accepts setting-save broadcasts. They are written straight
            // into this session's AndroidSettings.
            if (!IsInBackgroundProcess) {
                // Register the broadcast receiver for changing settings
                var cf = new IntentFilter (AndroidSession.ActionSaveSetting);
                Application.Instance.RegisterReceiver (new SaveSettingReceiver (settings), cf, AndroidSession.PermissionSaveSetting, null);
            }

            ShouldMigrateSettings = false;
        }

        public override string LocalhostServerBaseUri {
            get {
                // 10.0.2.2:8000 is the address of your host box from the emulator
                return "10.0.2.2:8000";
            }
        }

        /// <summary>
        /// Calls the base initialization first, then starts network monitoring so the base class
        /// gets an initial connection state before anything below uses the network.
        /// </summary>
        public override void InitializeSession ()
        {
            base.InitializeSession ();

            StartConnectionMonitoring ();

            // Add the Android version to the User-Agent, so we can see if non-Selbevio clients are
            // sending garbage or simply not updating their app. Android 2.1 is 7, 2.2 is 8, 2.3 is 9, 3.0 is 11, 3.1 is 12
            var systemVersionString = new StringBuilder ();
            // Builds a suffix such as "; Android/4.4; DN=X1", where each device field appears only
            // if valid_property accepts it. The suffix is appended to the existing User-Agent, not
            // substituted for it.
            systemVersionString.AppendFormat ("; Android/{0}", SystemVersion);
            if (valid_property (() => Build.Manufacturer)) {
                systemVersionString.AppendFormat ("; DM={0}", Build.Manufacturer); 
            }
            if (valid_property (() => Build.Model)) {
                systemVersionString.AppendFormat ("; DN={0}", Build.Model);
            }
            if (valid_property (() => Build.Brand)) {
                systemVersionString.AppendFormat ("; DC={0}", Build.Brand);
            }
            if (valid_property (() => Build.Fingerprint)) {
                systemVersionString.AppendFormat ("; DF={0}", Build.Fingerprint);
            }
            if (valid_property (() => Build.Hardware)) {
                systemVersionString.AppendFormat ("; DH={0}", Build.Hardware);
            }

            // Null-checked because this runs after base.InitializeSession and the web service may
            // not exist at this point.
            if (OAuth2WebService != null) {
                OAuth2WebService.UserAgent += systemVersionString;
            }

            if (!IsInBackgroundProcess) {
                // Rebinds to the player service on each status change, because BindToBackendPlayer
                // only binds once the status is Ready.
                SessionStatusChanged += OnSessionStatusChanged;

                // The first bind attempt runs on a pool thread. If the session is not Ready yet,
                // nothing happens until a status change retries it.
                ThreadAssist.SpawnThreadPool (BindToBackendPlayer);
                
                // The connect implementation may be registered later, so the handler is attached
                // when it becomes ready. Device availability changes then re-evaluate the pub/sub
                // connection.
                ImplementationContainer <IConnectSession>.ImplementationReady += () => {
                    ImplementationContainer <IConnectSession>.Implementation.DeviceAvailabilityChanged += audienceAdded => UpdatePubSubConnection ();
                };
            }

            // Added in both processes. OnDeauthenticated decides per process whether to navigate
            // or to kill the process.
            Deauthenticated += (sender, e) => OnDeauthenticated (e.Reason, e.FullDeauth);

            // The following initialization is expected to be long running and thus not suitable for the UI thread
            ThreadAssist.InvokeOffMainThread (() => {
                // Must run before any MobileAppTracker.Instance call below.
                MobileAppTracker.Init (context.ApplicationContext, "YOUR_MAT_ADVERTISER_ID", "YOUR_MAT_CONVERSION_KEY");
                try {
                    // Failures only get logged: ad_info stays null, which AdvertisingEnabled
                    // treats as tracking allowed.
                    ad_info = AdvertisingIdClient.GetAdvertisingIdInfo (context);
                    if (ad_info != null) {
                        MobileAppTracker.Instance.SetGoogleAdvertisingId (ad_info.Id, ad_info.IsLimitAdTrackingEnabled);
                    }
                } catch (Exception ex) {
                    Log.Error (TAG, ex, "Couldn't retrieve advertising info!");
                }
                // An existing signed-in user is reported to tracking by object key before
                // MeasureSession, so the session is attributed to that user.
                if (Session.CurrentUser != null) {
                    Session.Metrics.SetMobileAppTrackingUserId (Session.CurrentUser.ObjectKey.ToString ());
                    MobileAppTracker.Instance.ExistingUser = true;
                }
                MobileAppTracker.Instance.MeasureSession ();
                SendSegmentLaunchedEvents ();
                SendLoginReportingEvent ();
            });
        }

        /// <summary>
        /// Casting forces a pub/sub connection even when the base rules would not connect.
        /// </summary>
        protected override bool ShouldConnectPubSub {
            get {
                bool is_casting = ImplementationContainer<IConnectSession>.Implementation != null && ImplementationContainer<IConnectSession>.Implementation.IsCasting;
                return is_casting || base.ShouldConnectPubSub;
            }
        }

        /// <summary>
        /// The mirror of ShouldConnectPubSub: while casting, the connection is never dropped,
        /// whatever the base rules say.
        /// </summary>
        protected override bool ShouldDisconnectPubSub {
            get {
                if (ImplementationContainer <IConnectSession>.Implementation != null && ImplementationContainer<IConnectSession>.Implementation.IsCasting) {
                    return false;
                }
                return base.ShouldDisconnectPubSub;
            }
        }

        /// <summary>
        /// True only for a getter that returns a non-empty string other than "unknown", the value
        /// Android's Build fields hold when unset. Any exception thrown by the getter counts as
        /// invalid.
        /// </summary>
        static readonly Func<Func<string>, bool> valid_property = x => {
            try {
                string value = x ();
                return !string.IsNullOrEmpty (value) && value != "unknown";
            } catch {
                return false; 
            }
        };

        /// <summary>
        /// Sends the phone language as Accept-Language. With language "pt" and variant "BR" (2
        /// letters) the result is "pt_BR". A 5-letter variant such as "POSIX" is dropped, giving
        /// "pt". An empty language falls back to "en".
        /// </summary>
        protected override void ConfigureWebService ()
        {
            base.ConfigureWebService ();

            Java.Util.Locale phoneLocale = Java.Util.Locale.Default;
            string acceptLangString = phoneLocale.Language;
            if (String.IsNullOrEmpty (acceptLangString)) {
                // Just in case?
                acceptLangString = "en";
            } else {
                string variant = phoneLocale.Variant;
                if (!String.IsNullOrEmpty (variant) && variant.Length == 2) {
                    acceptLangString = String.Format ("{0}_{1}", acceptLangString, variant);
                }
            }
            OAuth2WebService.AcceptLanguage = acceptLangString;
        }
        
        #region SessionImplementationBase
        /// <summary>
        /// The stored Custom choice falls back to External while CustomStoragePath is empty, so
        /// callers never get Custom without a path to use.
        /// </summary>
        public Selbevio.Android.Local.AndroidStorage StorageLocation {
            get {
                Selbevio.Android.Local.AndroidStorage location = Syroza.Services.Settings.Get<Selbevio.Android.Local.AndroidStorage> ("AndroidStorageLocation", AndroidStorage.External);
                if (location == AndroidStorage.Custom && String.IsNullOrEmpty (CustomStoragePath)) {
                    location = AndroidStorage.External;
                }
                return location;
            }
            set {
                Syroza.Services.Settings.Set<AndroidStorage> ("AndroidStorageLocation", value);
            }
        }
        
        public string CustomStoragePath {
            get {
                return Syroza.Services.Settings.Get<string> ("AndroidStoragePath");
            }
            set {
                Syroza.Services.Settings.Set<string> ("AndroidStoragePath", value);
            }
        }
        
        /// <summary>
        /// The setter acts only on a real change. Coming to the foreground cancels any pending
        /// background check and updates pub/sub at once. Going to the background defers the update
        /// by 60 seconds on the main thread, so a quick return keeps the connection.
        /// </summary>
        public override bool IsApplicationForeground {
            get {
                return is_application_foreground;
            }
            set {
                if (is_application_foreground != value) {
                    is_application_foreground = value;
                    if (is_application_foreground) {
                        if (deregister_pubsub_listener_future != null) {
                            deregister_pubsub_listener_future.Cancel ();
                        }
                        UpdatePubSubConnection ();
                    } else {
                        // wait 60s then deregister if still in the background
                        deregister_pubsub_listener_future = Future.ScheduleOnce (TimeSpan.FromSeconds (60), UpdatePubSubConnection, ThreadAssist.ProxyToMain);
                    }
                }
            }
        }

        public override string AppId {
            get {
                // Internally, "Android" is a legacy identifier for the direct download app
                return "Android";
            }
        }

        public override string AppVersion {
            get {
                return Application.Instance.AppVersion;
            }
        }

        public override string AppBrand {
            get {
                return "Selbevio";
            }
        }
        
        public override string AppIdentifier {
            get {
                return global::Android.App.Application.Context.PackageName;
            }
        }

        public override string CurrentLanguage {
            get {
                return Java.Util.Locale.Default.Language;
            }
        }
        
        /// <summary>
        /// Falls back to the literal "Unknown!" when Build.Model is empty or "unknown".
        /// </summary>
        public override string SystemModel {
            get {
                if (valid_property (() => Build.Model)) return Build.Model;
                return "Unknown!";
            }
        }
        
        public override string SystemVersion {
            get {
                return Build.VERSION.Release;
            }
        }

        /// <summary>
        /// Builds a fresh JSON object on each read. Build fields are added only when valid.
        /// </summary>
        public override JsonObject SystemExtendedInfo {
            get {
                JsonObject json = new JsonObject ();
                if (valid_property (() => Build.Manufacturer)) json.Add ("manufacturer", Build.Manufacturer);
                if (valid_property (() => Build.Display)) json.Add ("display", Build.Display);
                if (valid_property (() => Build.Product)) json.Add ("product", Build.Product);
                if (valid_property (() => Build.Device)) json.Add ("device", Build.Device);
                if (valid_property (() => Build.Brand)) json.Add ("brand", Build.Brand);
                if (valid_property (() => Build.Fingerprint)) json.Add ("fingerprint", Build.Fingerprint);
                if (valid_property (() => Build.Hardware)) json.Add ("hardware", Build.Hardware);
                
                // Playback capability flags are optional. If either throws, the error is logged
                // and the object goes out without them.
                try {
                    json.Add ("androidHasMediaDecoder", DeviceHelper.HasMediaDecoder);
                    json.Add ("androidNativePlayback", DeviceHelper.UseNativePlayback);
                } catch (Exception ex) {
                    Log.Error (TAG, ex, "Could not get playback system information!");
                }
                
                // Adds the stored background user agent only when it is non-empty.
                string ua = Syroza.Services.Settings.Get<string> ("background.useragent");
                if (!String.IsNullOrEmpty (ua)) {
                    json.Add ("useragent", ua);
                }
                
                return json;
            }   
        }

        public override SelbevioDeviceType DeviceType {
            get {
                return SelbevioDeviceType.Android;
            }
        }
        
        /// <summary>
        /// Starts from the base value and replaces it with the provider's attribution id when the
        /// provider returns at least one row. A null cursor or an empty result keeps the base
        /// value. The cursor is closed in both non-null cases.
        /// </summary>
        public override string MobileCookie {
            get {
                string cookie = base.MobileCookie;
                
                string[] projection = { AttributionIdColumnName };
                ICursor cursor = context.ContentResolver.Query (AttributionIdContentUri, projection, null, null, null);
                if (cursor != null) {
                    if (cursor.MoveToFirst ()) {
                        cookie = cursor.GetString (cursor.GetColumnIndex (AttributionIdColumnName));
                    }
                    cursor.Close ();
                }
                
                return cookie;
            }
        }
        
        public override bool IsTablet {
            get {
                return DeviceHelper.IsTablet;
            }
        }
        
        /// <summary>
        /// The id is generated only in the front process and persisted to shared settings. The
        /// background process returns an empty string without storing anything, so its next read
        /// checks settings again.
        /// </summary>
        private string GenerateDeviceId ()
        {
            if (IsInBackgroundProcess) {
                Log.Error(TAG, "No device ID in BG process. FG should generate this.");
                return string.Empty;
            }
            var id = Guid.NewGuid ().ToString ();
            Syroza.Services.Settings [DEVICE_ID_KEY] = id;
            return id;
        }


        /// <summary>
        /// Returns the stored id if present and non-empty. Otherwise it generates one through
        /// GenerateDeviceId, which also stores it, so later reads return the same value.
        /// </summary>
        public override string DeviceId {
            get {
                string id;

                if (Syroza.Services.Settings.TryGetValue (DEVICE_ID_KEY, out id) && !string.IsNullOrEmpty (id)) {
                    return id;
                } else {
                    Log.Info (TAG, "No device ID in settings, generating new ID");
                    return GenerateDeviceId ();
                }
            }
            set {
                Syroza.Services.Settings [DEVICE_ID_KEY] = value;
            }
        }

        public override string AdvertisingId {
            get {
                return ad_info != null ? ad_info.Id : null;
            }
        }

        /// <summary>
        /// For example, no ad info gives true, ad info with limit tracking on gives false, and
        /// limit tracking off gives true.
        /// </summary>
        public override bool AdvertisingEnabled {
            get {
                // true if the id isn't enabled *or* if it is and limit tracking isn't enabled
                return ad_info == null || !ad_info.IsLimitAdTrackingEnabled;
            }
        }

        protected override string OAuthClientId {
            get {
                return "YOUR_OAUTH_CLIENT_ID";
            }
        }

        /// <summary>
        /// Decrypts encrypted_secret with CryptoHelper.AES_KEY on every read and decodes the bytes
        /// as UTF-8. Nothing is cached.
        /// </summary>
        protected override string OAuthClientSecret {
            get {
                byte[] data = CryptoHelper.Decrypt (CryptoHelper.AES_KEY, encrypted_secret);
                UTF8Encoding encoder = new UTF8Encoding ();
                return encoder.GetString (data);
            }
        }

        /// <summary>
        /// Free-radio users always get Normal, whatever is stored. Everyone else gets the stored
        /// mode.
        /// </summary>
        public override AudioPlaybackMode PlaybackMode {
            get {
                if (CurrentUser != null && CurrentUser.IsFreeRadio) {
                    return AudioPlaybackMode.Normal;
                }
                return Syroza.Services.Settings.Get<AudioPlaybackMode> ("PlaybackModeKey");
            }
            // Gapless is stored only when native playback is in use. Gapless without native
            // playback is stored as Normal, and any other value is also stored as Normal.
            set {
                Syroza.Services.Settings.Set<AudioPlaybackMode> ("PlaybackModeKey",
                                value == AudioPlaybackMode.Gapless && DeviceHelper.UseNativePlayback ? value : AudioPlaybackMode.Normal);
            }
        }

        public override bool HasBackgroundProcess {
            get { return true; }
        }

        /// <summary>
        /// Decides which process this session runs in. Much of the class branches on this value.
        /// </summary>
        public override bool IsInBackgroundProcess {
            get { return Application.Instance.IsPlayerService; }
        }

        protected override ISettings Settings {
            get {
                return settings;
            }
        }

        public override IMessageBus MessageBus {
            get { return message_bus; }
        }

        /// <summary>
        /// Binds only when the bus is not yet connected and the session is Ready. This makes
        /// repeated calls from status changes harmless once connected. AutoCreate starts
        /// PlayerService if it isn't running.
        /// </summary>
        private void BindToBackendPlayer () {
            if (!MessageBus.IsConnected && CurrentSessionStatus == SessionStatus.Ready) {
                context.BindService (new Intent (context, typeof (PlayerService)),
                                     message_bus.ConnectionManager, Bind.AutoCreate);
            }
        }

        protected void OnSessionStatusChanged (object sender, SessionStatusArgs args) {
            BindToBackendPlayer ();
        }

        public Messenger InboundMessenger {
            get { return message_bus.InboundMessenger; }
        }

        public NetworkInfo NetworkInfo { get; private set; }

        /// <summary>
        /// Reads the current network state and reports it as initialized before registering the
        /// receiver, so the base class has a state before the first change arrives.
        /// </summary>
        private void StartConnectionMonitoring () {
            connectivity_manager = (ConnectivityManager) context.GetSystemService (Context.ConnectivityService);

            var intent_filter = new IntentFilter ("android.net.conn.CONNECTIVITY_CHANGE");
            intent_filter.AddAction ("android.net.conn.BACKGROUND_DATA_SETTING_CHANGED");
            
            UpdateNetworkStatus ();
            OnConnectionStatusInitialized ();

            Application.Instance.RegisterReceiver (change_receiver, intent_filter);
        }

        /// <summary>
        /// A null or unavailable ActiveNetworkInfo is reported as no connection. Otherwise the
        /// connection counts as available, and the second flag is true only for Wi-Fi.
        /// </summary>
        protected void UpdateNetworkStatus () {

            NetworkInfo = connectivity_manager.ActiveNetworkInfo;

            if (NetworkInfo != null && NetworkInfo.IsAvailable) {

                Log.Info (TAG, "Network available: {0}", NetworkInfo.TypeName);

                // Android's "Mobile" type is probably what we call 2G/3G
                SetNetworkConnectionAvailability (true, NetworkInfo.Type == ConnectivityType.Wifi);
            } else {

                Log.Info (TAG, "Network unavailable");

                SetNetworkConnectionAvailability (false, false);
            }
        }

        public override bool CanSyncWhilePlaying {
            get { return DeviceHelper.DeviceSupportsSyncWhilePlaying; }
        }

        /// <summary>
        /// Supplies a plain SelbevioOAuth2Service. User-Agent and Accept-Language are added later
        /// by InitializeSession and ConfigureWebService.
        /// </summary>
        protected override SelbevioOAuth2Service CreateWebService () {

            return new SelbevioOAuth2Service ();
        }
        
        /// <summary>
        /// Indexes into OfflineStoreImageSizes: Player is element 0, Grid 1, List 2.
        /// </summary>
        public enum OfflineStoreImageSizeTypes {
            Player = 0,
            Grid,
            List
        }
        
        private int[] offline_store_image_sizes;
        /// <summary>
        /// Computed once and cached. The player size is the shorter screen side (for a 1080x1920
        /// display, 1080). Grid and list sizes come from dimension resources.
        /// </summary>
        public int[] OfflineStoreImageSizes {
            get {
                if (offline_store_image_sizes == null) {
                    // Use the screen width/height for player images
                    var windowManager = context.GetSystemService (Context.WindowService).JavaCast<IWindowManager> ();
                    var size = Math.Min (windowManager.DefaultDisplay.Width, windowManager.DefaultDisplay.Height);
                    // Use a special grid size
                    var grid_size = context.Resources.GetDimensionPixelSize (Resource.Dimension.OfflineStoreGridImageDimension);
                    var list_size = context.Resources.GetDimensionPixelSize (Resource.Dimension.PreferencesImageSize);
                    offline_store_image_sizes = new [] { size, grid_size, list_size };
                }

                return offline_store_image_sizes;
            }
        }

        /// <summary>
        /// A third of the process memory limit goes to images, and half of that to the model cache.
        /// For example, a 96 MB limit gives a 32 MB total and a 16 MB model cache. On newer systems
        /// the reusing cache also caps large bitmaps at the full 32 MB.
        /// </summary>
        protected override Images CreateImages () {

            var application_process = ApplicationProcess.Current;

            var total_cache_size_in_bytes = application_process.MemoryUsageLimit / 3;

            // Limit the model-attached cache to half of the total cache size.
            var model_cache_size_in_bytes = total_cache_size_in_bytes / 2;

            IDictionary<System.Uri, SelfDisposingBitmapDrawable> model_cache = null;
            if (DeviceHelper.IsGingerbreadOrLower) {
                model_cache = new BitmapDrawableCache (total_cache_size_in_bytes, model_cache_size_in_bytes, false);
            } else {
	            // Maximum byte size for large bitmaps
	            long large_bitmap_size_in_bytes =  (long) total_cache_size_in_bytes; 
                model_cache = new ReuseBitmapDrawableCache (total_cache_size_in_bytes, model_cache_size_in_bytes, large_bitmap_size_in_bytes, false);
            }

            return new Images (context, model_cache, OfflineStoreImageSizes);
        }
        #endregion

        /// <summary>
        /// Empty override: calling it on this session sends nothing. Launch events go out through
        /// SendSegmentLaunchedEvents in InitializeSession.
        /// </summary>
        protected override void SendLaunchedEvents ()
        {
        }

        protected override IObjectModels CreateObjectModels () {
            return new ObjectModels (object_database.Value);
        }

        /// <summary>
        /// Uses the shared object database through an `as` cast, so the result is null if that
        /// database does not implement IOfflineAudioDatabase.
        /// </summary>
        protected override IOfflineAudioDatabase CreateOfflineAudioDatabase () {
            return object_database.Value as IOfflineAudioDatabase;
        }

        /// <summary>
        /// Collections exist only in the front process. The background process gets null.
        /// </summary>
        public override Collection CreateCollectionForUser (User user) {
            if (IsInBackgroundProcess) {
                return null;
            } else {
                return new Collection ((ICollectionKeyDatabase) object_database.Value, user);
            }
        }
        
        /// <summary>
        /// The background process gets the platform-neutral OfflineAudio, and the front process
        /// gets the Android variant.
        /// </summary>
        protected override IOfflineAudio CreateOfflineAudio () {
            if (IsInBackgroundProcess) {
                return new OfflineAudio ();
            } else {
                return new AndroidOfflineAudio ();
            }
        }

        /// <summary>
        /// Offline sync runs only in the front process and is built on the OfflineAudio the base
        /// class created.
        /// </summary>
        protected override OfflineSync CreateOfflineSync () {
            if (IsInBackgroundProcess) {
                return null;
            } else {
                return new AndroidOfflineSync (OfflineAudio);
            }
        }

        protected override IMetrics CreateMetrics () {
            return new AndroidMetrics ();
        }

        /// <summary>
        /// Subscription monitoring exists only in the front process. Both subscription changes and
        /// nag events run the same check with the Android subscription button handler.
        /// </summary>
        protected override SubscriptionMonitor CreateSubscriptionMonitor () {
            if (IsInBackgroundProcess) {
                return null;
            }
            
            Action subscribe_handler = AndroidSubscriptionHelper.OnSubscriptionButtonActivated;
            SubscriptionMonitor monitor = new SubscriptionMonitor ();

            monitor.SubscriptionChangedEvent += (o, e) => SubscriptionHelper.CheckSubscription (subscribe_handler);
            monitor.SubscriptionNagEvent += (o, e) => SubscriptionHelper.CheckSubscription (subscribe_handler);

            return monitor;
        }
            
        /// <summary>
        /// Picks the broadcast action by process and by full versus partial deauth, and always
        /// sends it with the reason as an int extra. The front process first navigates to the intro
        /// view as the top view.
        /// </summary>
        private void OnDeauthenticated (DeauthenticationReason reason, bool fullDeauthenticate) {

            // It's probably a bad idea to go off & do things on 'WebService' thread.
            Log.Error (TAG, "OnDeauthenticated");

            if (context == null) {
                return;
            }

            string action = null;

            // Go back to the front page if we're in the front app
            if (!IsInBackgroundProcess) {
                // Send notification that we've been deauthenticated.
                action = fullDeauthenticate ? AndroidSession.ActionFullDeauth : AndroidSession.ActionPartialDeauth;

                Dictionary <string, string> extras = new Dictionary <string, string> (1);
                extras.Add (NavigationManager.EXTRAS_TOP_VIEW, Boolean.TrueString);
                NavigationManager.Navigate (typeof (IIntroView), extras);
            }
            else {
                action = fullDeauthenticate ? AndroidSession.ActionBackendFullDeauth : AndroidSession.ActionBackendPartialDeauth;
            }

            Log.Error (TAG, "Sending broadcast!");
            var intent = new Intent (action);
            intent.PutExtra (DEAUTH_REASON_EXTRA, (int) reason);
            // The broadcast has to go out before the background process kills itself below, or
            // nobody would learn of the deauth.
            context.SendBroadcast (intent);

            // If we're in the background, we need to die now.
            if (IsInBackgroundProcess) {
                Log.Error (TAG, "Commiting Seppuku!");
                global::Android.OS.Process.KillProcess (global::Android.OS.Process.MyPid ());
            }
        }

        public override bool SupportsTelusBilling {
            get {
                return true;
            }
        }

        public override void ExitApplication () {
            Kill (true, true);
        }

        /// <summary>
        /// Kills every process listed by the activity manager except the current one, then
        /// optionally the current one. The self-kill comes last, since it ends the loop's own
        /// process.
        /// </summary>
        public static void Kill (Boolean killOthers, Boolean killSelf) {
            if (killOthers) {
                global::Android.App.ActivityManager am = (global::Android.App.ActivityManager) Application.Instance.GetSystemService (Context.ActivityService);
                foreach (global::Android.App.ActivityManager.RunningAppProcessInfo process in am.RunningAppProcesses) {
                    if (process.Pid != global::Android.OS.Process.MyPid ()) {
                        global::Android.OS.Process.KillProcess (process.Pid);
                    }
                }
            }
            
            if (killSelf) {
                global::Android.OS.Process.KillProcess (global::Android.OS.Process.MyPid ());
            }
        }

        /// <summary>
        /// Clears the base credentials first, then closes any active SDK session and clears its
        /// token data.
        /// </summary>
        public override void ClearFacebookCredentials () {
            base.ClearFacebookCredentials ();

            if (Xamarin.Facebook.Session.ActiveSession != null) {
                Xamarin.Facebook.Session.ActiveSession.CloseAndClearTokenInformation ();
            }
        }

        #region Connection Monitoring

        private class ConnectionChangeReceiver : BroadcastReceiver {

            private AndroidSession android_session;

            /// <summary>
            /// Constructor the Android runtime uses to wrap an existing Java object. It leaves
            /// android_session null, which OnReceive checks for.
            /// </summary>
            public ConnectionChangeReceiver (System.IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer) : base (handle, transfer) { }

            public ConnectionChangeReceiver (AndroidSession androidSession) {
                android_session = androidSession;
            }

            /// <summary>
            /// Only the connectivity-change action triggers a network status update.
            /// </summary>
            public override void OnReceive (Context context, Intent intent) {

                if (android_session == null) {
                    return;
                }

                switch (intent.Action) {
                    case "android.net.conn.CONNECTIVITY_CHANGE":
                        android_session.UpdateNetworkStatus ();
                        break;
                }
            }
        }
        #endregion

        #region Setting Save
        
        private class SaveSettingReceiver : BroadcastReceiver {
            
            private ISettings settings;
            
            /// <summary>
            /// Runtime wrapping constructor. It leaves settings null, so OnReceive then does
            /// nothing.
            /// </summary>
            public SaveSettingReceiver (System.IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer) : base (handle, transfer) { }
            
            public SaveSettingReceiver (ISettings settings) {
                this.settings = settings;
            }
            
            /// <summary>
            /// Writes a setting only when both settingName and settingValue extras are present. The
            /// value is stored as a string.
            /// </summary>
            public override void OnReceive (Context context, Intent intent) {
                
                if (settings == null) {
                    return;
                }
                
                switch (intent.Action) {  
                case ActionSaveSetting:
                    if (intent.HasExtra ("settingName") && intent.HasExtra ("settingValue")) {
                        settings [intent.GetStringExtra ("settingName")] = intent.GetStringExtra ("settingValue");
                    }
                    break;
                }
            }
        }
        #endregion

        /// <summary>
        /// Passes ShowBillingFailureNotification as the callback the billing service runs when it
        /// decides to show the notification.
        /// </summary>
        protected override IBillingNotificationService CreateBillingNotificationService () {
            Action show_notification = ShowBillingFailureNotification;
            return new BillingNotificationService (this, Metrics, new ClockService (), show_notification);
        }
        
        /// <summary>
        /// Builds a non-cancelable three-button dialog. Positive opens the web subscription flow,
        /// Negative dismisses the notice for now, and Neutral dismisses it permanently through the
        /// billing notification service.
        /// </summary>
        private void ShowBillingFailureNotification () {
            DialogButtonAttributes dialog_update = new DialogButtonAttributes { 
                Title = Vernacular.Catalog.GetString ("Update now"), 
                Activated = (a, b) => { NavigateToWebAccountSubscription (); }
            };
            
            DialogButtonAttributes dialog_remind = new DialogButtonAttributes { 
                Title = Vernacular.Catalog.GetString ("Remind me later"), 
                Activated = (a, b) => BillingNotificationService.NotificationDismissedTemporarily ()
            };
            
            DialogButtonAttributes dialog_dontremind = new DialogButtonAttributes { 
                Title = Vernacular.Catalog.GetString ("Don't remind me again"), 
                Activated = (a, b) => BillingNotificationService.NotificationDismissedPermanently ()
            };
            
            Dictionary<DialogButtonType, DialogButtonAttributes> buttons = new Dictionary<DialogButtonType,DialogButtonAttributes> ();
            buttons.Add (DialogButtonType.Positive, dialog_update);
            buttons.Add (DialogButtonType.Negative, dialog_remind);
            buttons.Add (DialogButtonType.Neutral, dialog_dontremind);

            DialogManager.Show (Vernacular.Catalog.GetString ("Please update your payment information"), 
                                Vernacular.Catalog.GetString ("There is an issue with your payment method, and we were unable to bill your account. To continue enjoying [product_name], please update your payment information on the [product_name] website."), 
                                buttons, false);
        }
        
        /// <summary>
        /// Records the click in metrics before opening the subscription flow.
        /// </summary>
        private void NavigateToWebAccountSubscription () {
            Metrics.SendSegmentEvent (SegmentIOEventType.BillingNotificationUpdateClicked);
            AndroidSubscriptionHelper.OnSubscriptionButtonActivated ();
        }
    }
}
