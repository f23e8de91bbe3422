/*
 * Exposes one process-wide session object through static members. The program installs a
 * SessionImplementationBase once through Implementation, and nearly every property, method and
 * event here forwards straight to that instance. Installing it runs InitializeSession and then
 * notifies ImplementationReady subscribers on the main thread; subscribers who arrive later are
 * called at once through the same main-thread proxy. Members that dereference the field directly
 * throw NullReferenceException if used before an implementation is installed, while
 * CreateCollectionForUser returns null instead. Event add and remove accessors store handlers on
 * the implementation itself, so they must run after installation, and ResetForUnitTests clears the
 * instance so tests can install another.
 */
using System;
using System.Collections.Generic;
using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Local;
using Syroza.Selbevio.Player;
using Hyena;
using Hyena.Json;
using Hyena.Net.OAuth;
using Syroza.Selbevio.Local.Sync;
using Syroza.Selbevio.Ipc;
using Syroza.Selbevio.Ipc.Messages;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.Player.AudioFx;
using Util;

namespace Syroza.Selbevio
{
  /// <summary>
  /// Holds no state of its own beyond the installed instance and the ready callbacks. Every other
  /// value is read and written through to the implementation at call time.
  /// </summary>
  public static class Session
  {
    /// <summary>
    /// Set once by the Implementation setter and cleared only by ResetForUnitTests. Each forwarding
    /// member reads this field when it is called, so none keeps a value from an earlier instance.
    /// </summary>
    private static SessionImplementationBase implementation;
    /// <summary>
    /// Public identifiers for two takeovers, declared static readonly rather than const, so other
    /// assemblies read the value at run time instead of copying it in at compile time.
    /// </summary>
    public static readonly string SelbevioSelectMobileTakeover = "selbevio_select";
    public static readonly string SelbevioSelectNegativeOptionMobileTakeover = "selbevio_select_negative_option";
    /// <summary>
    /// Multicast delegate of ImplementationReady subscribers. It lives on this class rather than on
    /// the implementation, so handlers can be added before any implementation exists, and
    /// ResetForUnitTests does not clear it.
    /// </summary>
    private static Action implementation_ready;
    /// <summary>
    /// Late subscribers are still notified: when an implementation is already installed, adding a
    /// handler both stores it and posts one call to the main thread. Code that subscribes after
    /// startup therefore does not wait for an event that has already fired.
    /// </summary>
    public static event Action ImplementationReady {
      add {
        implementation_ready += value;
        if (Implementation != null) {
          ThreadAssist.ProxyToMain (value);
        }
      }
      remove {
        implementation_ready -= value;
      }
    }

    public static SessionImplementationBase Implementation {
      get { return implementation; }
      // Order matters here: the field is assigned before InitializeSession runs, so code inside
      // InitializeSession that reaches back through Session's static members already sees the new
      // instance. A second install throws InvalidOperationException, and the field stays set even
      // if InitializeSession throws. Passing null stores null and then fails at the
      // InitializeSession call.
      set {
        if (implementation != null)
          throw new InvalidOperationException ("Session SetImplementation called with a session already in place");
        implementation = value;
        implementation.InitializeSession ();
        // Notification is posted to the main thread rather than run inline, so the setter returns
        // before any handler runs. When nobody has subscribed yet, nothing is posted, and later
        // subscribers are served by the add accessor instead.
        if (implementation_ready != null) {
          ThreadAssist.ProxyToMain (() => {
            // The delegate is read again inside the posted lambda, so handlers removed between
            // posting and execution are not called, and handlers added in that gap are. The local
            // copy keeps the null check and the call on the same value.
            var handler = implementation_ready;
            if (handler != null) {
              handler ();
            }
          });
        }
      }
    }

    /// <summary>
    /// Like most members below, this dereferences the field directly and throws
    /// NullReferenceException when no implementation has been installed.
    /// </summary>
    public static IMessageBus MessageBus {
      get { return implementation.MessageBus; }

    }

    public static ClientDefaultSettingsMonitor ClientDefaultSettingsMonitor {
      get {
        return implementation.ClientDefaultSettingsMonitor;
      }
    }

    public static SubscriptionMonitor SubscriptionMonitor {
      get {
        return implementation.SubscriptionMonitor;
      }
    }

    public static IObjectModels ObjectModels {
      get { return implementation.ObjectModels; }
    }

    public static IImages Images {
      get { return implementation.Images; }
    }

    public static OfflineSync OfflineSync {
      get { return implementation.OfflineSync; }
    }

    public static IOfflineAudio OfflineAudio {
      get { return implementation.OfflineAudio; }
    }

    public static IMetrics Metrics {
      get { return implementation.Metrics; }
    }

    public static NotificationMonitor NotificationMonitor {
      get { return implementation.NotificationMonitor; }
    }

    public static bool IsApplicationForeground
    {
      get { return implementation.IsApplicationForeground; }
      set { implementation.IsApplicationForeground = value; }
    }

    public static bool HasBackgroundProcess {
      get { return implementation.HasBackgroundProcess; }
    }

    public static bool IsInBackgroundProcess {
      get { return implementation.IsInBackgroundProcess; }
    }

    /// <summary>
    /// This is the only member here that tolerates a missing implementation. Before installation it
    /// returns null instead of throwing, so callers must handle a null collection.
    /// </summary>
    public static Data.Collection CreateCollectionForUser(User user)
    {
      return implementation == null ? null : implementation.CreateCollectionForUser(user);
    }

    public static bool IsFirstRun {
      get { return implementation.IsFirstRun; }
    }

    public static bool ForceUserToHome {
      get { return implementation.ForceUserToHome; }
    }

    public static String AppId {
      get { return implementation.AppId; }
    }

    public static String AppVersion {
      get { return implementation.AppVersion; }
    }

    public static string AppIdentifier {
      get { return implementation.AppIdentifier; }
    }

    public static string AppBrand {
      get { return implementation.AppBrand; }
    }

    public static String IDFV {
      get { return implementation.IDFV; }
    }

    public static String SystemModel {
      get { return implementation.SystemModel; }
    }

    public static String SystemVersion {
      get { return implementation.SystemVersion; }
    }

    public static JsonObject SystemExtendedInfo {
      get { return implementation.SystemExtendedInfo; }
    }

    public static SelbevioDeviceType DeviceType {
      get { return implementation.DeviceType; }
    }

    public static String DeviceId {
      get { return implementation.DeviceId; }
      set { implementation.DeviceId = value; }
    }

    public static String CurrentLanguage {
      get { return implementation.CurrentLanguage; }
    }

    public static String AdvertisingId {
      get { return implementation.AdvertisingId; }
    }

    public static Boolean AdvertisingEnabled {
      get { return implementation.AdvertisingEnabled; }
    }

    public static Boolean IsTablet {
      get { return implementation.IsTablet; }
    }

    public static Dictionary<string, ProductPricing> PricingInfo {
      get { return implementation.PricingInfo; }
      set { implementation.PricingInfo = value; }
    }

    /// <summary>
    /// Turning the override on also clears HasSeenFreeRadioStationTakeoverMessage, so the free
    /// radio takeover counts as unseen again. Setting false leaves that flag as it was. The flag is
    /// written after the override, through the same implementation.
    /// </summary>
    public static bool OverrideToFreeRadio {
      get { return implementation.OverrideToFreeRadio; }
      set {
        implementation.OverrideToFreeRadio = value;
        if (value) {
          HasSeenFreeRadioStationTakeoverMessage = false;
        }
      }
    }

    public static IDictionary <AudioFxType, JsonObject> AvailableAudioFx {
      get { return implementation.AvailableAudioFx; }
      set { implementation.AvailableAudioFx = value; }
    }

    /// <summary>
    /// Debug and server settings: the overlay flag, the dev-server flag and the local dev base URI
    /// can be set here, while LocalhostServerBaseUri below is read-only.
    /// </summary>
    public static Boolean IsDebugOverlayVisible {
      get { return implementation.IsDebugOverlayVisible; }
      set { implementation.IsDebugOverlayVisible = value; }
    }

    public static bool UseDevServer
    {
      get { return implementation.UseDevServer; }
      set { implementation.UseDevServer = value; }
    }

    public static String LocalDevServerBaseUri {
      get { return implementation.LocalDevServerBaseUri; }
      set { implementation.LocalDevServerBaseUri = value; }
    }

    public static String LocalhostServerBaseUri {
      get { return implementation.LocalhostServerBaseUri; }
    }

    /// <summary>
    /// These three write-only Default setters write the same implementation properties as
    /// WifiStreamQuality, CellularStreamQuality and OfflineStreamQuality below. Setting a default
    /// therefore overwrites the current choice too, and no separate default can be read back.
    /// </summary>
    public static StreamQuality WifiStreamQualityDefault {
      set { implementation.WifiStreamQuality = value; }
    }

    public static StreamQuality CellularStreamQualityDefault {
      set { implementation.CellularStreamQuality = value; }
    }

    public static StreamQuality OfflineStreamQualityDefault {
      set { implementation.OfflineStreamQuality = value; }
    }

    public static StreamQuality WifiStreamQuality {
      get { return implementation.WifiStreamQuality; }
      set { implementation.WifiStreamQuality = value; }
    }

    public static StreamQuality CellularStreamQuality {
      get { return implementation.CellularStreamQuality; }
      set { implementation.CellularStreamQuality = value; }
    }

    public static StreamQuality OfflineStreamQuality {
      get { return implementation.OfflineStreamQuality; }
      set { implementation.OfflineStreamQuality = value; }
    }

    public static StreamQuality PreferedStreamQuality {
      get { return implementation.PreferedStreamQuality; }
    }

    public static AutoSyncSetting EnableAutoSyncing {
      get { return implementation.EnableAutoSyncing; }
      set { implementation.EnableAutoSyncing = value; }
    }

    public static AudioPlaybackMode PlaybackMode {
      get { return implementation.PlaybackMode; }
      set { implementation.PlaybackMode = value; }
    }

    public static String Email {
      get { return implementation.Email; }
      set { implementation.Email = value; }
    }

    public static User CurrentUser {
      get { return implementation.CurrentUser; }
    }

    /// <summary>
    /// No check is made on newTOS here; the int is forwarded exactly as given.
    /// </summary>
    public static void UpdateTermsOfService(int newTOS)
    {
      implementation.UpdateTermsOfService(newTOS);
    }

    /// <summary>
    /// Handlers are attached to the current implementation's event rather than kept here.
    /// Subscribing before installation therefore throws, and after ResetForUnitTests the handlers
    /// stay with the old instance. The same holds for the other forwarded events below.
    /// </summary>
    public static event EventHandler<EventArgs> ClientDefaultSettingsChanged {
      add {
        implementation.ClientDefaultSettingsChanged += value;
      }
      remove {
        implementation.ClientDefaultSettingsChanged -= value;
      }
    }

    public static ClientDefaultSettings ClientDefaultSettings {
      get { return implementation.ClientDefaultSettings; }
    }

    public static void UpdateClientDefaultSettings(ClientDefaultSettings settings)
    {
      implementation.UpdateClientDefaultSettings(settings);
    }

    // user settings:
    public static Boolean ShouldOnboardUser {
      get { return implementation.ShouldOnboardUser; }
    }

    public static void UpdateShowSelbevioOnboarding(Boolean show)
    {
      implementation.UpdateShowSelbevioOnboarding(show);
    }

    public static Boolean ShouldShowHeavyRotationBanner {
      get { return implementation.ShouldShowHeavyRotationBanner; }
    }

    public static Boolean ShouldShowFavoritesBanner {
      get { return implementation.ShouldShowFavoritesBanner; }
    }

    public static Boolean ShouldShowDownloadsBanner {
      get { return implementation.ShouldShowDownloadsBanner; }
    }

    public static void UpdateShowHeavyRotationBanner(Boolean show)
    {
      implementation.UpdateShowHeavyRotationBanner(show);
    }

    /// <summary>
    /// The key is forwarded as given; this class does not check it against the two takeover
    /// constants declared above.
    /// </summary>
    public static void UpdateTakeoversSeen(string takeover)
    {
      implementation.UpdateTakeoversSeen(takeover);
    }

    public static void UpdateShowFavoritesBanner(Boolean show)
    {
      implementation.UpdateShowFavoritesBanner(show);
    }

    public static void UpdateShowDownloadsBanner(Boolean show)
    {
      implementation.UpdateShowDownloadsBanner(show);
    }

    public static Boolean ShouldShowInitialArtistSelection {
      get { return implementation.ShouldShowInitialArtistSelection; }
    }

    public static void UpdateShowInitialArtistSelection(Boolean show)
    {
      implementation.UpdateShowInitialArtistSelection(show);
    }

    public static void UpdateHaveShownUserMigration(bool shown)
    {
      implementation.UpdateHaveShownUserMigration(shown);
    }

    public static Boolean ShouldShowTrialExpiredModal {
      get { return implementation.ShouldShowTrialExpiredModal; }
    }

    /// <summary>
    /// The names differ: this public UpdateShowTrialExpiredModal forwards to the implementation's
    /// UpdateShowExpiredTrialModal, so a search for one name will not find the other.
    /// </summary>
    public static void UpdateShowTrialExpiredModal(Boolean show)
    {
      implementation.UpdateShowExpiredTrialModal(show);
    }

    public static Boolean ShouldShowAutoTrialStartMessage {
      get { return implementation.ShouldShowAutoTrialStartMessage; }
    }

    public static Boolean ShouldShowLongPressTutorial {
      get { return implementation.ShouldShowLongPressTutorial; }
    }

    public static Boolean ShouldShowNewOnboarding {
      get { return implementation.ShouldShowNewOnboarding; }
    }

    public static void UpdateShowAutoTrialStartMessage(Boolean show)
    {
      implementation.UpdateShowAutoTrialStartMessage(show);
    }

    public static Boolean ShouldShowSelectPreLimitMessage {
      get { return implementation.ShouldShowSelectPreLimitMessage; }
    }

    public static Boolean ShouldShowSelectLimitMessage {
      get { return implementation.ShouldShowSelectLimitMessage; }
    }

    public static Boolean ShouldShowSelectExceedsLimitMessage {
      get { return implementation.ShouldShowSelectExceedsLimitMessage; }
    }

    public static Boolean ShouldShowSelbevioSelectTakeover {
      get { return implementation.ShouldShowSelbevioSelectTakeover; }
    }

    public static string Password {
      get { return implementation.Password; }
    }

    public static Byte[] UserKey
    {
      get { return implementation.UserKey; }
    }

    public static Boolean SupportsPersonalizedRadio {
      get { return implementation.SupportsPersonalizedRadio; }
    }

    public static Boolean ShowActionButtons {
      get { return implementation.ShowActionButtons; }
    }

    /// <summary>
    /// Both sync timestamps are plain longs passed through without conversion in either direction.
    /// </summary>
    public static long LastSyncTimestamp {
      get { return implementation.LastSyncTimestamp; }
      set { implementation.LastSyncTimestamp = value; }
    }

    public static long LastSyncCheckTimestamp {
      get { return implementation.LastSyncCheckTimestamp; }
      set { implementation.LastSyncCheckTimestamp = value; }
    }

    public static Boolean CanSyncWhilePlaying {
      get { return implementation.CanSyncWhilePlaying; }
    }

    /// <summary>
    /// Per-screen view state: each property in this run reads and writes one ScopeAction on the
    /// implementation, except PopularFollowScopeState, which uses FollowScope.
    /// </summary>
    public static ScopeAction CollectionScopeState
    {
      get { return implementation.CollectionScopeState; }
      set { implementation.CollectionScopeState = value; }
    }
    public static ScopeAction FavoritesScopeState
    {
      get { return implementation.FavoritesScopeState; }
      set { implementation.FavoritesScopeState = value; }
    }
    public static ScopeAction DownloadsScopeState
    {
      get { return implementation.DownloadsScopeState; }
      set { implementation.DownloadsScopeState = value; }
    }
    public static ScopeAction CollectionSortState
    {
      get { return implementation.CollectionSortState; }
      set { implementation.CollectionSortState = value; }
    }
    public static ScopeAction PlaylistsScopeState
    {
      get { return implementation.PlaylistsScopeState; }
      set { implementation.PlaylistsScopeState = value; }
    }
    public static ScopeAction TopChartsScopeState
    {
      get { return implementation.TopChartsScopeState; }
      set { implementation.TopChartsScopeState = value; }
    }
    public static ScopeAction NewReleasesScopeState
    {
      get { return implementation.NewReleasesScopeState; }
      set { implementation.NewReleasesScopeState = value; }
    }
    public static ScopeAction StationsScopeState
    {
      get { return implementation.StationsScopeState; }
      set { implementation.StationsScopeState = value; }
    }
    public static ScopeAction PopularScopeState
    {
      get { return implementation.PopularScopeState; }
      set { implementation.PopularScopeState = value; }
    }

    public static FollowScope PopularFollowScopeState
    {
      get { return implementation.PopularFollowScopeState; }
      set { implementation.PopularFollowScopeState = value; }
    }
    public static ScopeAction ActivityScopeState
    {
      get { return implementation.ActivityScopeState; }
      set { implementation.ActivityScopeState = value; }
    }

    public static ScopeAction SyncedScopeState
    {
      get { return implementation.SyncedScopeState; }
      set { implementation.SyncedScopeState = value; }
    }

    /// <summary>
    /// The count is read and written as a whole value. An increment such as
    /// Session.PlayerOpenCount++ is a separate get and set, not one atomic step.
    /// </summary>
    public static int PlayerOpenCount
    {
      get { return implementation.PlayerOpenCount; }
      set { implementation.PlayerOpenCount = value; }
    }

    /// <summary>
    /// Besides direct writes, this flag is also reset to false by the OverrideToFreeRadio setter
    /// whenever the override is switched on.
    /// </summary>
    public static bool HasSeenFreeRadioStationTakeoverMessage
    {
      get { return implementation.HasSeenFreeRadioStationTakeoverMessage; }
      set { implementation.HasSeenFreeRadioStationTakeoverMessage = value; }
    }

    public static bool ShowRemainingTrackTime
    {
      get { return implementation.ShowRemainingTrackTime; }
      set { implementation.ShowRemainingTrackTime = value; }
    }

    public static bool HasSeenWebPrompt
    {
      get { return implementation.HasSeenWebPrompt; }
      set { implementation.HasSeenWebPrompt = value; }
    }

    public static DateTime ShowWebPromptDateTime
    {
      get { return implementation.ShowWebPromptDateTime; }
      set { implementation.ShowWebPromptDateTime = value; }
    }

    // Select Takeovers
    public static void UpdateHasSeenSelectPreLimitMessage(bool newValue)
    {
      implementation.UpdateHasSeenSelectPreLimitMessage (newValue);
    }

    public static void UpdateHasSeenSelectLimitMessage(bool newValue)
    {
      implementation.UpdateHasSeenSelectLimitMessage (newValue);
    }

    public static void UpdateHasSeenSelectExceedsLimitMessage(bool newValue)
    {
      implementation.UpdateHasSeenSelectExceedsLimitMessage (newValue);
    }

    public static int SelectDownloadLimits
    {
      get { return implementation.SelectDownloadLimits; }
    }

    /// <summary>
    /// The public names drop the word Daily. FirstDayDownloadLimit reads
    /// FirstDayDailyDownloadLimit, and StandardDownloadLimit reads StandardDailyDownloadLimit.
    /// </summary>
    public static int FirstDayDownloadLimit
    {
      get { return implementation.FirstDayDailyDownloadLimit; }
    }

    public static int StandardDownloadLimit
    {
      get { return implementation.StandardDailyDownloadLimit; }
    }

    /// <summary>
    /// Always passes false as the implementation's single argument, so callers of this class cannot
    /// choose the other value.
    /// </summary>
    public static void UpdatePricingInfo()
    {
      implementation.UpdatePricingInfo (false);
    }

    // session status:
    public static event EventHandler<SessionStatusArgs> SessionStatusChanged {
      add {
        implementation.SessionStatusChanged += value;
      }
      remove {
        implementation.SessionStatusChanged -= value;
      }
    }

    public static event EventHandler<SessionStatusArgs> Authenticated {
      add {
        implementation.Authenticated += value;
      }
      remove {
        implementation.Authenticated -= value;
      }
    }

    public static event EventHandler<DeauthenticatedEventArgs> Deauthenticated {
      add {
        implementation.Deauthenticated += value;
      }
      remove {
        implementation.Deauthenticated -= value;
      }
    }

    public static SessionStatus PreviousSessionStatus {
      get { return implementation.PreviousSessionStatus; }
    }

    public static SessionStatus CurrentSessionStatus {
      get { return implementation.CurrentSessionStatus; }
    }

    public static void ClearPreviousSessionState()
    {
      implementation.ClearPreviousSessionState ();
    }

    public static bool IsAuthenticated {
      get { return implementation.IsAuthenticated; }
    }

    /// <summary>
    /// Two overloads: one takes an AuthenticationMethod and a token, the other an email and a
    /// password. Both forward without validating their arguments.
    /// </summary>
    public static void Authenticate(AuthenticationMethod method, String token)
    {
      implementation.Authenticate(method, token);
    }

    public static void Authenticate(string email, string password)
    {
      implementation.Authenticate(email, password);
    }

    public static DeauthenticationReason LastDeauthenticationReason {
      get { return implementation.LastDeauthenticationReason; }
    }

    /// <summary>
    /// By default fullDeauthenticate is false and no callback is given. The reason, the flag and
    /// the callback are forwarded unchanged.
    /// </summary>
    public static void Deauthenticate(DeauthenticationReason reason, bool fullDeauthenticate = false, Action callback = null)
    {
      implementation.Deauthenticate(reason, fullDeauthenticate, callback);
    }

    /// <summary>
    /// ignoreMaintenanceMode defaults to false. The callback and the flag are forwarded unchanged.
    /// </summary>
    public static void ReloadCurrentUser(Action<User> callback, bool ignoreMaintenanceMode = false)
    {
      implementation.ReloadCurrentUser(callback, ignoreMaintenanceMode);
    }

    public static void SignOutCurrentUser(DeauthenticationReason reason)
    {
      implementation.SignOutCurrentUser(reason);
    }

    public static void ClearFacebookCredentials()
    {
      implementation.ClearFacebookCredentials();
    }

    public static event EventHandler<EventArgs<bool>> AutomotiveConnectionStatusChanged {
      add {
        implementation.AutomotiveConnectionStatusChanged += value;
      }
      remove {
        implementation.AutomotiveConnectionStatusChanged -= value;
      }
    }

    // connection status:
    public static void ForceConnectionAccessible()
    {
      implementation.ForceConnectionAccessible();
    }

    public static event EventHandler<ConnectionStatusArgs> ConnectionStatusChanged {
      add {
        implementation.ConnectionStatusChanged += value;
      }
      remove {
        implementation.ConnectionStatusChanged -= value;
      }
    }

    /// <summary>
    /// Follows the same late-subscriber rule as ImplementationReady: the handler is attached and,
    /// if the connection status is already initialized, one call is posted to the main thread so it
    /// is not missed. The posted lambda reads the implementation field when it runs and passes it
    /// as sender with EventArgs.Empty.
    /// </summary>
    public static event EventHandler ConnectionStatusInitialized {
      add {
        implementation.ConnectionStatusInitialized += value;
        if (implementation.IsConnectionStatusInitialized) {
          ThreadAssist.ProxyToMain (() => {
            value (implementation, EventArgs.Empty);
          });
        }
      }
      remove {
        implementation.ConnectionStatusInitialized -= value;
      }
    }

    public static ConnectionStatus PreviousConnectionStatus {
      get { return implementation.PreviousConnectionStatus; }
    }

    public static ConnectionStatus CurrentConnectionStatus {
      get { return implementation.CurrentConnectionStatus; }
    }

    public static Boolean IsSelbevioServiceAccessible {
      get { return implementation.IsSelbevioServiceAccessible; }
    }

    public static Boolean IsNetworkConnectionAvailable {
      get { return implementation.IsNetworkConnectionAvailable; }
    }

    public static Boolean IsWifiConnectionAvailable {
      get { return implementation.IsWifiConnectionAvailable; }
    }

    public static MaintenanceMode SelbevioServiceMaintenanceMode {
      get { return implementation.SelbevioServiceMaintenanceMode; }
    }

    public static Boolean IsManuallyOffline {
      get { return implementation.IsManuallyOffline; }
      set { implementation.IsManuallyOffline = value; }
    }

    public static Boolean IsManuallyOfflineAndCanGoOnline {
      get { return implementation.IsManuallyOfflineAndCanGoOnline; }
    }

    public static Boolean IsActivePlayerVolumeControllable {
      get { return implementation.IsActivePlayerVolumeControllable; }
    }

    public static Boolean IsActivePlayerRemoteControllable {
      get { return implementation.IsActivePlayerRemoteControllable; }
    }

    /// <summary>
    /// Goes through the Implementation property instead of the field. The getter returns the field,
    /// so the result is the same. The capability and the filter are forwarded unchanged.
    /// </summary>
    public static T GetPubSubClientCapability<T>(String capability, Func<JsonObject, Boolean> filter)
    {
      return Implementation.GetPubSubClientCapability<T>(capability, filter);
    }

    /// <summary>
    /// Also uses the Implementation property. Like the other forwarded events, it throws if no
    /// implementation is installed.
    /// </summary>
    public static event EventHandler MasterPlayerDisconnected  {
      add {
        Implementation.MasterPlayerDisconnected += value;
      }
      remove {
        Implementation.MasterPlayerDisconnected -= value;
      }
    }

    /// <summary>
    /// Builds a message here instead of forwarding a call. The sender string, effect type and
    /// capability JSON are copied onto a new AudioFxSettingsChangedMessage, which is then sent on
    /// the implementation's message bus. fxCaps is not checked, so a null value is assigned as
    /// given.
    /// </summary>
    public static void SendFxChangedMessage (string sender, AudioFxType fxType, JsonObject fxCaps)
    {
      var msg = new AudioFxSettingsChangedMessage (sender);
      msg.FxType = fxType;
      msg.FxCapabilities = fxCaps;
      MessageBus.Send(msg);
    }

    public static bool SupportsTelusBilling
    {
      get { return implementation.SupportsTelusBilling; }
    }

    public static void ExitApplication()
    {
      implementation.ExitApplication();
    }

    public static event EventHandler MigrationStateChanged
    {
      add { implementation.MigrationStateChanged += value; }
      remove { implementation.MigrationStateChanged -= value; }
    }

    public static Boolean IsMigrating
    {
      get { return implementation.IsMigrating; }
    }

    /// <summary>
    /// The Guid returned here is the kind of value FinishMigration takes as migrationId.
    /// FinishMigration's Boolean result is passed back unchanged.
    /// </summary>
    public static Guid StartMigration()
    {
      return implementation.StartMigration();
    }

    public static Boolean FinishMigration(Guid migrationId)
    {
      return implementation.FinishMigration(migrationId);
    }

    /// <summary>
    /// Forwards the bool to the implementation's SetAutomotiveConnectionStatusChanged. This class
    /// does not raise AutomotiveConnectionStatusChanged itself.
    /// </summary>
    public static void AlertAutomotiveConnectionStatusChanged(bool connectionState)
    {
      implementation.SetAutomotiveConnectionStatusChanged(connectionState);
    }

    /// <summary>
    /// Clears only the installed instance, so a test can set Implementation again without the
    /// InvalidOperationException. implementation_ready keeps its subscribers, so they are notified
    /// again on the next install, while handlers added through forwarded events remain on the
    /// discarded instance.
    /// </summary>
    internal static void ResetForUnitTests()
    {
      implementation = null;
    }
  }
}
