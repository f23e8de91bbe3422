/*
 * Watches the signed-in user's subscription and drives the timers and dialogs around it. Session
 * events start the work: when the service becomes reachable or the session turns Ready,
 * ReloadAndCheckSubscription reloads the user after a short delay. CheckAndNag then arms a
 * repeating nag timer and a one-shot trial or comp expiry timer, and the change event is raised if
 * the subscription type moved. While offline, a scheduled check counts down to thirty days past
 * the user's timestamp, then forces a reconnect or shows a blocking dialog. SubscriptionUpsell
 * maps a user to the upsell text for those dialogs, and its nested classes supply that text.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Hyena;
using Hyena.Json;

using Vernacular;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Local.Sync;
using Syroza.Selbevio.Localization;
using Syroza.Selbevio.MobileCarrier.Subscription;
using Syroza.Selbevio.Player;
using Syroza.Selbevio.UI;

namespace Syroza.Selbevio.Net.Secret
{
    public class SubscriptionMonitor
    {   
        const string TAG = "SubscriptionMonitor";

        /// <summary>
        /// Period of the nag timer and the minimum gap between nags; CheckAndNag fires a nag at
        /// once only when the last one is older than this.
        /// </summary>
        static TimeSpan NAG_INTERVAL = TimeSpan.FromHours(6);

        /// <summary>
        /// Longest wait between offline-expiry checks; within the last day before the deadline the
        /// wait shrinks to the exact time left.
        /// </summary>
        static TimeSpan FORCE_ONLINE_CHECK = TimeSpan.FromDays(1);
        /// <summary>
        /// Offline grace period counted from user.Timestamp; once it has passed,
        /// NextForceOnlineCheck calls ManualOfflineExpired.
        /// </summary>
        static TimeSpan FORCE_ONLINE_AFTER = TimeSpan.FromDays(30);

        /// <summary>
        /// Delay between a reload request and the actual reload.
        /// </summary>
        static TimeSpan RELOAD_DEFFERAL = TimeSpan.FromSeconds(2);

        /// <summary>
        /// Guards the loading flag, which ReloadAndCheckSubscription sets on the caller's thread
        /// and clears inside the reload callback.
        /// </summary>
        readonly object loading_lock = new object();

        /// <summary>
        /// Starts at MinValue so the first CheckAndNag for an unsubscribed user nags immediately.
        /// </summary>
        private DateTime last_trial_nag_time;
        private System.Threading.Timer nagTimer;
        /// <summary>
        /// Disposed at the start of every CheckAndNag and replaced when SetTrialCompExpiryTimer
        /// arms a new one.
        /// </summary>
        private System.Threading.Timer trialCompExpiryTimer;
        /// <summary>
        /// Handle of the pending offline-expiry check, null when none is scheduled;
        /// CheckManuallyOffline schedules only while it is null and OnConnectionStatusChanged
        /// cancels it.
        /// </summary>
        ICancelable offline_expiry_timer;

        static TimeSpan CHECK_SUBSCRIPTION_INTERVAL = TimeSpan.FromDays(1);
        /// <summary>
        /// Starts at MinValue, so the first time the service becomes reachable a reload happens
        /// regardless of the one-day interval.
        /// </summary>
        DateTime last_subscription_check_time;

        /// <summary>
        /// True from the moment a reload is requested until its callback finishes; it blocks
        /// further reloads and the immediate nag check when a nag listener is added.
        /// </summary>
        bool loading;

        public SubscriptionMonitor()
        {
            last_trial_nag_time = DateTime.MinValue;
            last_subscription_check_time = DateTime.MinValue;
            loading = false;
            
            Session.ConnectionStatusChanged += OnConnectionStatusChanged;
            // The initialization handler removes itself before running, so the offline check runs
            // for the first initialization only and later changes go through
            // OnConnectionStatusChanged.
            EventHandler handle_connection_status_initialized = null;
            handle_connection_status_initialized = (o, e) => {
                Session.ConnectionStatusInitialized -= handle_connection_status_initialized;
                CheckManuallyOffline ();
            };
            Session.ConnectionStatusInitialized += handle_connection_status_initialized;

            // Reloads only on a real transition into Ready while the service is reachable;
            // repeated Ready notifications are ignored.
            Session.SessionStatusChanged += (sender, e) => {
                if (e.NewStatus == SessionStatus.Ready && e.NewStatus != e.OldStatus && Session.IsSelbevioServiceAccessible) {
                    ReloadAndCheckSubscription();
                }
            };
        }

        /// <summary>
        /// Runs on every connection status change. A real change that leaves the service reachable
        /// reloads the user if the last check is more than a day old and cancels any pending
        /// offline-expiry check. Anything else, including a repeated status, re-arms the offline
        /// check. Example: status moves to online and the last check was 25 hours ago; 25h exceeds
        /// the 24h interval, so a reload starts.
        /// </summary>
        void OnConnectionStatusChanged(object sender, ConnectionStatusArgs e)
        {   
                Log.Info (TAG, "Session.IsSelbevioServiceAccessible = {0}", Session.IsSelbevioServiceAccessible);
                if (e.CurrentStatus != e.PreviousStatus && Session.IsSelbevioServiceAccessible){
                    if (last_subscription_check_time + CHECK_SUBSCRIPTION_INTERVAL < DateTime.Now) {
                        ReloadAndCheckSubscription();
                    }
                    if (offline_expiry_timer != null) {
                        offline_expiry_timer.Cancel();
                        offline_expiry_timer = null;
                    }
                } else {
                    CheckManuallyOffline();
                }
        }

        /// <summary>
        /// Static so that GetUpsellForUser can call it when Session.ShouldShowAutoTrialStartMessage
        /// is set. It reads the autostarted trial segment of the user's future timeline and returns
        /// with only a warning when the user or segment is missing.
        /// </summary>
        public static void ShowAutoTrialStartedMessage()
        {
            if (Session.CurrentUser == null) {
                Log.Warning(TAG, "Tried to show auto start trial message with null user");
                return;
            }
            
            var timeline = Session.CurrentUser.FutureSubscriptionTimeline;
            var segment = timeline.GetTrialAutostartedSegment();
            if (segment == null) {
                Log.Warning(TAG, "Tried to show auto start trial message with null segment");
                return;
            }
            
            // Pressing OK reports the message as seen by passing false back to the session.
            EventHandler<DialogButtonEventArgs> activated = (o, e) => { Session.UpdateShowAutoTrialStartMessage(false); };

            DialogButtonAttributes okButton = new DialogButtonAttributes() {
                Title     = Catalog.GetString("OK"),
                Activated = activated
            };

            Dictionary<DialogButtonType, DialogButtonAttributes> buttons = new Dictionary<DialogButtonType, DialogButtonAttributes>() {
                {DialogButtonType.Positive, okButton}
            };
            
            DialogManager.Show(segment.SourceMessageHeadline, segment.SourceMessage, buttons, true);
        }

        /// <summary>
        /// Returns how long to wait before the next offline-expiry check, or null when none is
        /// needed. The deadline is user.Timestamp plus thirty days. More than a day before it the
        /// wait is one day; within the last day it is the exact remainder. Example: a timestamp
        /// 29.5 days old gives a deadline 12 hours away, so 12 hours is returned; a timestamp 10
        /// days old gives one day.
        /// </summary>
        TimeSpan? NextForceOnlineCheck () {
            User user = Session.CurrentUser;
            if (user == null) {
                return null;
            }
            
            var start = user.Timestamp + FORCE_ONLINE_AFTER;
            var utc_now = DateTime.UtcNow;
            TimeSpan? next = null;
            
            if (utc_now < start) {
                if (utc_now > start - FORCE_ONLINE_CHECK) {
                    next = start - utc_now;
                } else {
                    next = FORCE_ONLINE_CHECK;
                }
                Log.Info (TAG, "Next offline expiration check in {0}", next);
            } else {
                ManualOfflineExpired ();
                // Cleared after the expiry is handled so that a later CheckManuallyOffline can
                // schedule a fresh check.
                offline_expiry_timer = null;
                next = null;
            }

            return next;
        }

        /// <summary>
        /// Schedules the offline-expiry check on the main thread unless one is already pending; the
        /// null test keeps repeated status events from stacking several checks.
        /// </summary>
        void CheckManuallyOffline ()
        {
            var next = NextForceOnlineCheck();
            if( next == null ) {
                return;
            }
            
            if (offline_expiry_timer == null) {
                offline_expiry_timer = Future.Schedule (next.Value, (Future<object> future) => {
                    Log.Info(TAG, "Timer callback for CheckManuallyOffline invoked");
                    // The callback re-evaluates the deadline itself, so an expired grace period is
                    // handled here, and it returns the next interval or null as its result.
                    return NextForceOnlineCheck();
                }, ThreadAssist.ProxyToMain);
            }
        }

        /// <summary>
        /// Reached when the thirty-day grace period is over. With a network connection it forces
        /// the session accessible and reloads the user on the next status change. Without one it
        /// stops playback and shows a dialog whose Retry button re-enters this method.
        /// </summary>
        void ManualOfflineExpired ()
        {
            if (Session.IsNetworkConnectionAvailable) {
                Log.Info (TAG, "Connection available. Reloading user.");
                EventHandler<ConnectionStatusArgs> check_subscription = null;
                check_subscription = (o, e) => {
                    Session.ConnectionStatusChanged -= check_subscription;
                    ReloadAndCheckSubscription ();
                };
                // The one-shot handler is subscribed before ForceConnectionAccessible so that a
                // status change raised by that call is not missed; the handler removes itself
                // before reloading.
                Session.ConnectionStatusChanged += check_subscription;
                Session.ForceConnectionAccessible ();
            } else {
                Log.Info (TAG, "Signing out due to no connection (cannot reload user).");

                if (SelbevioPlayerFrontend.HasImplementation) {
                    SelbevioPlayerFrontend.Stop();
                }
                ShowOfflineExpiredDialog ();
            }
        }

        /// <summary>
        /// Builds a single-button dialog and shows it when ImplementationReady is next raised for
        /// DialogManagerImplementationBase; the handler removes itself, so each call shows the
        /// dialog at most once.
        /// </summary>
        void ShowOfflineExpiredDialog ()
        {
            Dictionary<DialogButtonType, DialogButtonAttributes> buttons = new Dictionary<DialogButtonType, DialogButtonAttributes> (1);
            DialogButtonAttributes retry_button = new DialogButtonAttributes () {
                Title = Catalog.GetString ("Retry"),
                Activated = (o, e) => ManualOfflineExpired ()
            };
            buttons[DialogButtonType.Positive] = retry_button;
            
            var title = Catalog.GetString ("No Network");
            var message = Catalog.GetString ("A network connection is required to verify your [product_name] subscription.");

            Action show_dialog = null;
            show_dialog = () => {
                ImplementationContainer<DialogManagerImplementationBase>.ImplementationReady -= show_dialog;
                DialogManager.Show (title, message, buttons, false);
            };
            ImplementationContainer<DialogManagerImplementationBase>.ImplementationReady += show_dialog;
        }

        /// <summary>
        /// Logs the change. Only when at least one listener is attached does it switch auto-sync to
        /// Always for a Select subscription and raise SubscriptionChangedEvent; with no listeners
        /// the auto-sync setting stays as it was.
        /// </summary>
        public void OnSubscriptionChanged(SubscriptionType oldSubType, SubscriptionType newSubType, User user)
        {
            Log.Info(TAG, "User subscription has changed from " + oldSubType + " => " + newSubType);

            // Copied to a local first so that a listener removed on another thread between the
            // null test and the call cannot cause a null invocation.
            var subscriptionChangedHandler = subscription_changed_event;
            if (subscriptionChangedHandler != null) 
            {
                Log.Info(TAG, "Notifying user of subscription change");
                if (newSubType == SubscriptionType.Select)
                {
                    Session.Implementation.EnableAutoSyncing = AutoSyncSetting.Always;
                }
            
                subscriptionChangedHandler(this, new SubscriptionChangedEventArgs(oldSubType, newSubType, user));
            }
        }

        /// <summary>
        /// Reloads the current user after a two-second delay and then re-runs the nag logic. The
        /// loading flag turns overlapping requests into no-ops until the reload callback clears it.
        /// The subscription type captured before the delay is compared with the reloaded one to
        /// decide whether to raise the change event.
        /// </summary>
        void ReloadAndCheckSubscription ()
        {
            User current_user = Session.CurrentUser;
            // The lock makes the test-and-set of loading atomic, so two callers cannot both start
            // a reload.
            lock (loading_lock) {
                if (loading || current_user == null) {
                    return;
                }
                Log.Info(TAG, "Received request to reload user. Reloading user in {0} seconds.", RELOAD_DEFFERAL.Seconds);
                loading = true;
            }
            
            // Captured before the reload so the comparison inside the callback sees the pre-reload
            // value.
            SubscriptionType oldSubscription = current_user.SubscriptionType;
            
            Future.ScheduleOnce (RELOAD_DEFFERAL, () => {
                Session.ReloadCurrentUser ((user) => {
                    // Recorded before nagging so that OnConnectionStatusChanged's one-day check
                    // counts from this reload.
                    last_subscription_check_time = DateTime.Now;
                    CheckAndNag(user);
                    // Cleared only after CheckAndNag; a nag listener added before this point skips
                    // its own immediate check because this reload covers it.
                    lock (loading_lock) {
                        loading = false;
                    }
                    // A changed type raises the event unless SuppressNagEvents is set, so that
                    // flag silences change notifications as well as nags.
                    if (user.SubscriptionType != oldSubscription && !SuppressNagEvents) {
                        OnSubscriptionChanged(oldSubscription, current_user.SubscriptionType, current_user);
                    }       
                }, false);
            }, null);
        }
        
        event EventHandler<SubscriptionChangedEventArgs> subscription_changed_event;
        /// <summary>
        /// Adding a listener triggers a reload when the service is reachable, so the new listener
        /// hears about any change that fresh check finds.
        /// </summary>
        public event EventHandler<SubscriptionChangedEventArgs> SubscriptionChangedEvent {
            add {
                subscription_changed_event += value;
                if (Session.IsSelbevioServiceAccessible) {
                    Log.Info (TAG, "Added a SubscriptionChangedEvent listener, manually reloading user to re-check");
                    ReloadAndCheckSubscription();
                }
            }
            remove {
                subscription_changed_event -= value;
            }
        }
        
        /// <summary>
        /// When true, the nag timer fires without raising SubscriptionNagEvent and reloads do not
        /// raise SubscriptionChangedEvent.
        /// </summary>
        public bool SuppressNagEvents { get; set; }
        
        event EventHandler<SubscriptionNagEventArgs> subscription_nag_event;
        /// <summary>
        /// Adding a listener runs CheckAndNag at once with the current user unless a reload is in
        /// progress, since that reload ends in CheckAndNag itself.
        /// </summary>
        public event EventHandler<SubscriptionNagEventArgs> SubscriptionNagEvent {
            add {
                subscription_nag_event += value;
                if (!loading) {
                    CheckAndNag(Session.CurrentUser);
                }
            }
            remove {
                subscription_nag_event -= value;
            }
        }

        /// <summary>
        /// Re-arms the nag and expiry timers for the given user; null returns at once. Any previous
        /// expiry timer is disposed first, and nothing more happens when
        /// SubscriptionHelper.ShouldNagUser declines. Users who are neither subscribers nor
        /// comped-unlimited get the repeating nag timer plus, when in a trial with an end date, an
        /// expiry timer. Comped-unlimited users with an end date get only the expiry timer.
        /// </summary>
        public void CheckAndNag (User user)
        {   
            if (user == null) {
                return;
            }
            
            if (trialCompExpiryTimer != null)
            {
                trialCompExpiryTimer.Dispose();
            }
            
        
            if (!SubscriptionHelper.ShouldNagUser(user)) {
                return;
            }

            if (!user.IsSubscriber && !user.IsCompedUnlimited)
            {   
                Log.Info(TAG, "User is not an Unlimited/Family Plan subscriber or a comped user.");
             
                // The nag timer is created once and then kept; its callback uses the user passed
                // on the call that created it.
                if (nagTimer == null)
                {
                    Log.Info(TAG, "Creating new nag timer with interval: " + NAG_INTERVAL);
                    // Due time and period are both six hours; the callback runs on a timer thread
                    // and is marshalled to the main thread before the event is raised.
                    nagTimer = new System.Threading.Timer(o =>
                    {
                        ThreadAssist.ProxyToMain(() =>
                        {
                            Log.Info(TAG, "Nag timer firing!");
                            if (subscription_nag_event != null && !SuppressNagEvents)
                            {
                                Log.Info(TAG, "Nagging user");
                                subscription_nag_event(this, new SubscriptionNagEventArgs(user.SubscriptionType, user));
                                // Updated only when the event was actually raised, so a suppressed
                                // or listener-less firing leaves the next CheckAndNag free to nag
                                // immediately.
                                last_trial_nag_time = DateTime.Now;
                            }
                        });
                    }, null, NAG_INTERVAL, NAG_INTERVAL);
                }
                
                // Example: the last nag was seven hours ago, so last plus six hours is already
                // past, and Change(Zero, 6h) fires now and restarts the six-hour cycle. If the
                // last nag was two hours ago, the existing schedule is left alone.
                if (last_trial_nag_time + NAG_INTERVAL < DateTime.Now)
                {
                    Log.Info(TAG, "Last nagged user at: " + last_trial_nag_time + ", triggering a nag now");
                    nagTimer.Change(TimeSpan.Zero, NAG_INTERVAL);    
                }
                else
                {
                    // user has already been nagged, will trigger the next nag timer
                }

                if (user.IsInTrial && user.HasEndDate) {
                    Log.Info(TAG, "Setting trial expiry");
                    SetTrialCompExpiryTimer(user.EndDate);
                }
                
            }
            else if (user.IsCompedUnlimited && user.HasEndDate)
            {
                Log.Info(TAG, "Setting trial expiry");
                SetTrialCompExpiryTimer(user.EndDate);
            }
        }
        
        /// <summary>
        /// Shows the upsell dialog for the current user. Its positive button starts a mobile trial,
        /// and its dismiss button has no handler. Nothing is shown when there is no user, no
        /// upsell, or a FreeTrialUpsell. GetUpsellForUser may itself show a trial-ended or
        /// auto-trial dialog and return null, and then that dialog is the only one shown.
        /// </summary>
        void ShowStartTrialDialog()
        {
            var user = Session.CurrentUser;
            if (user == null)
            {
                return;
            }
            
            var upsell = SubscriptionUpsell.GetUpsellForUser(user);
            if (upsell == null || !upsell.ShouldShowDialogToUser())
            {
                return;
            }

            Dictionary<DialogButtonType, DialogButtonAttributes> buttons = new Dictionary<DialogButtonType, DialogButtonAttributes>(1);
            DialogButtonAttributes action_button = new DialogButtonAttributes() {
                Title = upsell.Action,
            };

            var start_trial_handler = new Action<bool, string>((success, message) => {
                StartTrialRequestComplete(success, message);
            });
            action_button.Activated = (o, e) => StartMobileTrial(start_trial_handler);
            buttons[DialogButtonType.Positive] = action_button;

            DialogButtonAttributes dismiss_button = new DialogButtonAttributes() {
                Title = Catalog.GetString("Dismiss"),
            };
            buttons[DialogButtonType.Negative] = dismiss_button;

            DialogManager.Show(upsell.Title, upsell.Message, buttons, true);
        }

        /// <summary>
        /// Hands off to SubscriptionUpsell.HandleStartMobileTrial; with no current user the
        /// callback is never invoked.
        /// </summary>
        void StartMobileTrial(Action<bool, string> callback)
        {
            User user = Session.CurrentUser;
            if (user == null) {
                return;
            }

            SubscriptionUpsell.HandleStartMobileTrial(user, callback);
        }
        
        /// <summary>
        /// Completion handler for a start-trial request. Success shows the message, or a default
        /// one, unless the user is on free radio now or is about to be. Failure shows the message
        /// or a default error with an OK button that reopens the start-trial dialog, which makes a
        /// retry loop.
        /// </summary>
        void StartTrialRequestComplete(bool success, string message)
        {
            if (success) {
                // only set an additional message if we haven't -- just do the basics
                if (string.IsNullOrEmpty(message)) {
                    message = Catalog.GetString("Your trial of [product_name] mobile access starts now. Enjoy unlimited music on your mobile devices.");
                }
                if (!Session.CurrentUser.IsFreeRadio && !Session.CurrentUser.IsUpcomingFreeRadio) {
                    DialogManager.Show(message, true);
                }
            } else  {
                // failed!
                if (string.IsNullOrEmpty(message)) {
                    message = Catalog.GetString("An error occurred, please try again.");
                }
                Dictionary<DialogButtonType, DialogButtonAttributes> buttons = new Dictionary<DialogButtonType, DialogButtonAttributes>(1);
                DialogButtonAttributes action_button = new DialogButtonAttributes() {
                    Title = Catalog.GetString("OK"),
                    Activated = (o, e) => ShowStartTrialDialog(),
                };
                buttons[DialogButtonType.Positive] = action_button;

                DialogManager.Show(String.Empty, message, buttons, false);
            }
        }

        /// <summary>
        /// Arms a one-shot timer that reloads and re-checks the subscription at the trial or comp
        /// end date. A date equal to the default DateTime value is treated as having no end date
        /// and is ignored.
        /// </summary>
        void SetTrialCompExpiryTimer(DateTime date)
        {
            DateTime compareDate = (date).ToUniversalTime();
            DateTime comparedAgainst = new DateTime();
            comparedAgainst = comparedAgainst;

            if ((compareDate) == comparedAgainst.ToUniversalTime()) {
                return;
            }

            // Example: an end date 3 days away gives 3 days. One 10 days away is capped to 7, and
            // the reload after 7 days calls this method again through CheckAndNag while the end
            // date still applies. A date more than a millisecond in the past gives a negative
            // span, which the Timer constructor rejects below.
            TimeSpan timeLeft = date - DateTime.UtcNow;

            // cap the time remaining at 7 days so that the timer can always be set.
            if (timeLeft.TotalDays > 7)
            {
                timeLeft = TimeSpan.FromDays(7);
            }

            Log.Info(TAG, "Setting up a trial/comp expiry timer to trigger in: " + timeLeft);

            try
            {
                // The callback runs on a timer thread and is moved to the main thread before
                // reloading; with this period the timer fires only once.
                trialCompExpiryTimer = new System.Threading.Timer(o =>
                    {
                        Log.Info(TAG, "Trial expiry timer firing");
                        ThreadAssist.ProxyToMain(() =>
                            {
                                ReloadAndCheckSubscription();
                            });
                    }, null, timeLeft, new TimeSpan(-1));
            }
            catch (ArgumentOutOfRangeException e)
            {
                // if we ever reach here, that means that the _user's_device_ is mis-configured (doesn't have the correct time. Just eat the exception and log it
                Log.Error(TAG, e, "Failed to set trial expiry timer, device clock may be invalid");
                return;
            }

        }
    }

    /// <summary>
    /// Null and FreeTrialUpsell give false; every other upsell gives true.
    /// </summary>
    public static class SubscriptionUpsellExtensions
    {
        public static bool ShouldShowDialogToUser(this SubscriptionUpsell upsell)
        {
            if (upsell == null) {
                return false;
            }
            return !(upsell is SubscriptionUpsell.FreeTrialUpsell);
        }
    }

    /// <summary>
    /// Base for the upsell texts. Each subclass supplies a title, a message, an action label and an
    /// account-type line, and the static members pick the upsell for a user and start a mobile
    /// trial.
    /// </summary>
    public abstract class SubscriptionUpsell
    {
        /// <summary>
        /// Fallback messages used by the comp and trial upsells when told not to refer the user to
        /// the website; as static initializers they are localized once, when the type is first
        /// used.
        /// </summary>
        protected static string CompWillExpireTomorrowNoWebsite = Catalog.GetString("Your complimentary subscription credit ends tomorrow. Subscribe to keep listening to music!");

        protected static string TrialEndsTodayNoWebsite = Catalog.GetString("Your free trial is ending today. Subscribe to keep listening to music!");

        protected static string TrialEndsTomorrowNoWebsite = Catalog.GetString("Your free trial ends tomorrow. Subscribe to keep listening to music!");

        protected static string CompWillExpireTodayNoWebsite = Catalog.GetString("Your complimentary subscription credit ends today. Subscribe to keep listening to music!");

        const string TAG = "SubscriptionUpsell";

        public abstract string Title { get; }

        public abstract string Message { get; }

        public abstract string Action { get; }
        
        public abstract string AccountTypeMessage { get; }

        protected SubscriptionUpsell()
        {
            
        }

        /// <summary>
        /// Picks the upsell for a user. The first matching branch wins, so the order matters. user
        /// must not be null because it is dereferenced at once. Two branches show a dialog as a
        /// side effect and return null. Example: a comped-unlimited user whose end date is tomorrow
        /// gets CompWillExipireTomorrowUpsell, and one ending in three days gets null. A free-radio
        /// user gets FreeTrialUpsell before any other test.
        /// </summary>
        public static SubscriptionUpsell GetUpsellForUser(User user, bool shouldReferToWebsite = true)
        {
            Log.Info(TAG, "SubscriptionType: {0}", user.SubscriptionType);
            Log.Info(TAG, "SubscriptionAccessType: {0}", user.SubscriptionAccessType);
            Log.Info(TAG, "EndDate: {0}", user.EndDate);
            if (user.IsFreeRadio) {
                return new FreeTrialUpsell ();
            } else if (user.IsPlusSubscriber) {
                return new UpgradeFromPlusUpsell();
            } else if (user.IsCompedUnlimited) {
                if (user.IsUpcomingCompedUnlimited) {
                    return null;
                }
                
                // Compares calendar dates only, so the time of day in EndDate plays no part.
                if (user.EndDate.Date == DateTime.Today) {
                    return new CompWillExipireTodayUpsell(shouldReferToWebsite);
                } else if (user.EndDate.Date == DateTime.Today.AddDays(1)) {
                    return new CompWillExipireTomorrowUpsell(shouldReferToWebsite);
                }
                return null;
            } else if (user.HasExpiredTrialMessage) {
                SubscriptionHelper.ShowTrialEndedUpsell();
                return null;
            } else if (Session.ShouldShowAutoTrialStartMessage) {
                SubscriptionMonitor.ShowAutoTrialStartedMessage();
                return null;
            } else if (user.IsSubscriber) {
                return null;
            } else if (user.SubscriptionType == SubscriptionType.Web) {
                return new WebOnlyUpsell();
            } else if (user.IsFreeUserWithNoAccess) {
                return new FreeTrialUpsell();
            } else {
                return null;
            }
        }

        /// <summary>
        /// Starts a mobile trial for an eligible user through the web service and reports through
        /// callback, which may be null. On a usable response it reloads the user, then calls back
        /// with true and the server's message. It then reports the subscription change using the
        /// type captured before the request. Any other outcome, including an ineligible user, calls
        /// back with false and a null message.
        /// </summary>
        public static void HandleStartMobileTrial(User user, Action<bool, string> callback)
        {
            if (user.CanGetMobileTrial) {

                SubscriptionType oldSubscription = user.SubscriptionType;

                SelbevioServices.WebService.StartMobileTrial(response => {
                    if (response.Success) {
                        JsonObject result = response.Result;
                        if (result != null) {
                            string message;
                            bool success;
                            if (result.TryGetValue<bool>("success", out success)) {
                                result.TryGetValue<string>("message", out message);
                                Session.ReloadCurrentUser(aUser => {
                                    if (callback != null) {
                                        callback(true, message);
                                    }
                                    Session.SubscriptionMonitor.OnSubscriptionChanged(oldSubscription, user.SubscriptionType, user);
                                }, false);
                                // Returning here keeps the failure call below from also running
                                // after a handled response.
                                return;
                            }
                        }
                    }
                    // failed!
                    if (callback != null) {
                        callback(false, null);
                    }
                }, user);
            } else if (callback != null) {
                callback(false, null);
            }
        } 
        
        /// <summary>
        /// Inserts the end date, converted to local time and formatted as a short date, into the
        /// website-free trial message.
        /// </summary>
        protected static string TrialEndsOnDateStringWithWebsiteReferralOmitted(DateTime endDate)
        {
            var formatString = Catalog.GetString("Your free trial ends {0}. Subscribe to keep listening to music!", "{0} is the date on which the user's free trial ends");
            return Vernacular.Catalog.Format(formatString, endDate.ToLocalTime().ToShortDateString());
        }

        #region Free User with No Access

        /// <summary>
        /// Keeps Title and Action from UnsubscribedUpsell and has an empty message;
        /// ShouldShowDialogToUser returns false for it, so ShowStartTrialDialog never shows it.
        /// </summary>
        public class FreeTrialUpsell : UnsubscribedUpsell
        {
            public FreeTrialUpsell() : base()
            {
            }

            public override string AccountTypeMessage
            {
                get { return Catalog.GetString("[product_name] Free");  }
            }

            public override string Message
            {
                get { return string.Empty; }
            }
        }

        #endregion

        /// <summary>
        /// Shared base that gives the Upgrade title and Upgrade Now action; subclasses add the
        /// account-type line and the message.
        /// </summary>
        public abstract class UnsubscribedUpsell : SubscriptionUpsell
        {
            protected UnsubscribedUpsell() : base()
            {
            }
            
            public override string Title {
                get { return SelbevioCatalog.Upgrade; }
            }
            
            public override string Action {
                get { return SelbevioCatalog.UpgradeNow; }
            }
        }

        #region Upgrade From Plus Users

        /// <summary>
        /// Derives directly from SubscriptionUpsell, so it defines all four texts itself.
        /// </summary>
        public class WebOnlyUpsell : SubscriptionUpsell
        {
            public WebOnlyUpsell() : base()
            {
            }

            public override string Title {
                get { return SelbevioCatalog.Upgrade; }
            }

            public override string Action {
                get { return SelbevioCatalog.UpgradeNow; }
            }

            public override string AccountTypeMessage {
                get { return SelbevioCatalog.AccountTypeSelbevioWeb; }
            }

            public override string Message {
                get { return SelbevioCatalog.SelbevioWebUpsellToUnlimited; }
            }
        }
        
        /// <summary>
        /// Uses the upgrade-to-unlimited text for the action, the message and the account-type line
        /// alike.
        /// </summary>
        public class UpgradeFromPlusUpsell : UnsubscribedUpsell
        {
            public UpgradeFromPlusUpsell() : base()
            {
            }

            public override string Title {
                get { return SelbevioCatalog.Upgrade; }
            }

            public override string Action {
                get { return SelbevioCatalog.UpgradeToUnlimited; }
            }

            public override string Message
            {
                get { return SelbevioCatalog.UpgradeToUnlimited; }
            }
            
            public override string AccountTypeMessage
            {
                get { return SelbevioCatalog.UpgradeToUnlimited; }
            }
        }
        #endregion
        
        #region Trial Ending Soon Upsells

        /// <summary>
        /// The constructor flag picks between the catalog message that refers to the website and
        /// the website-free fallback.
        /// </summary>
        public class TrialEndsTodayUpsell : SubscriptionUpsell.UnsubscribedUpsell
        {
            private bool refer_user_to_website;

            public TrialEndsTodayUpsell(bool referUserToWeb)
            {
                refer_user_to_website = referUserToWeb;
            }
            
            public override string AccountTypeMessage
            {
                get { return SelbevioCatalog.TrialEndsToday; }
            }

            public override string Message
            {
                get { 
                    if( refer_user_to_website) {
                        return SelbevioCatalog.TrialEndsTodayUpsell;
                    } else {
                        return TrialEndsTodayNoWebsite;
                    }
                }
            }
        }
        
        /// <summary>
        /// Same pattern as the trial-ends-today upsell, with the texts for tomorrow.
        /// </summary>
        public class TrialEndsTomorrowUpsell : SubscriptionUpsell.UnsubscribedUpsell
        {
            private bool refer_user_to_website;
            
            public TrialEndsTomorrowUpsell(bool referUserToWeb)
            {
                refer_user_to_website = referUserToWeb;
            }

            public override string AccountTypeMessage
            {
                get { return SelbevioCatalog.TrialEndsTomorrow; }
            }

            public override string Message
            {
                get { 
                    if (refer_user_to_website) {
                        return SelbevioCatalog.TrialEndsTomorrowUpsell;
                    } else {
                        return TrialEndsTomorrowNoWebsite;
                    }
                }
            }
        }
        
        /// <summary>
        /// Both texts are computed on each read. The day count truncates: an end date 2 days 20
        /// hours away reports 2. The flag picks between the catalog date string and the
        /// website-free version.
        /// </summary>
        public class TrialEndsInTheFutureUpsell : SubscriptionUpsell.UnsubscribedUpsell
        {
            private DateTime trial_end_date;
            private bool refer_user_to_website;
            
            public TrialEndsInTheFutureUpsell(DateTime trialEndDate, bool referUserToWeb)
            {
                refer_user_to_website = referUserToWeb;
                trial_end_date = trialEndDate;
            }

            public override string AccountTypeMessage
            {
                get { return SelbevioCatalog.GetTrialDaysRemainingString((trial_end_date - DateTime.Now).Days); }
            }

            public override string Message
            {
                get { 
                    if (refer_user_to_website) {
                        return SelbevioCatalog.GetTrialEndsOnDateString(trial_end_date);
                    } else {
                        return TrialEndsOnDateStringWithWebsiteReferralOmitted(trial_end_date);
                    }
                }
            }
        }
        #endregion
        
        #region Comped Account Will Expire Soon Upsells

        /// <summary>
        /// The constructor flag picks between the catalog comp message and the website-free
        /// fallback.
        /// </summary>
        public class CompWillExipireTodayUpsell : SubscriptionUpsell.UnsubscribedUpsell
        {
            private bool refer_user_to_website;
            
            public CompWillExipireTodayUpsell(bool referUserToWeb)
            {
                refer_user_to_website = referUserToWeb;
            }

            public override string AccountTypeMessage
            {
                get { return SelbevioCatalog.CompEndsToday; }
            }

            public override string Message
            {
                get {        
                    if (refer_user_to_website) {
                        return SelbevioCatalog.CompEndsTodayUpsell;
                    } else {
                        return CompWillExpireTodayNoWebsite;
                    }
                }
            }
        }
        
        /// <summary>
        /// Same pattern as the comp-ends-today upsell, with the texts for tomorrow.
        /// </summary>
        public class CompWillExipireTomorrowUpsell : SubscriptionUpsell.UnsubscribedUpsell
        {
            private bool refer_user_to_website;
            
            public CompWillExipireTomorrowUpsell(bool referUserToWeb)
            {
                refer_user_to_website = referUserToWeb;
            }

            public override string AccountTypeMessage
            {
                get { return SelbevioCatalog.CompEndsTomorrow; }
            }

            public override string Message
            {
                get { 
                    if (refer_user_to_website) {
                        return SelbevioCatalog.CompEndsTomorrowUpsell;
                    } else {
                        return CompWillExpireTomorrowNoWebsite;
                    }
                }
            }
        }
        #endregion
        
        #region Can Start Mobile Trial (Mobile Access Warranty)
        /// <summary>
        /// The message comes from the constructor; the title and action are overridden for the free
        /// mobile trial offer.
        /// </summary>
        public class CanStartMobileTrialUpsell : UnsubscribedUpsell
        {
            private string message;
            
            public CanStartMobileTrialUpsell(string aMessage)
            {
                message = aMessage;
            }
            
            public override string Title
            {
                get { return SelbevioCatalog.FreeTrial; }
            }
            
            public override string Action
            {
                get { return SelbevioCatalog.StartFreeMobileTrial; }
            }
            
            public override string AccountTypeMessage
            {
                get { return SelbevioCatalog.NoMobileAccess; }
            }

            public override string Message
            {
                get { return message; }
            }
        }
        
        #endregion
        
        #region Not In Trial Message Response
        
        /// <summary>
        /// Keeps the inherited title and action and returns the message given to the constructor.
        /// </summary>
        public class NotInTrialUpsell : UnsubscribedUpsell
        {
            private string message;
            
            public NotInTrialUpsell(string aMessage)
            {
                message = aMessage;
            }
            
            public override string AccountTypeMessage
            {
                get { return SelbevioCatalog.AccountOrTrialExpired; }
            }

            public override string Message
            {
                get { return message; }
            }
        }

        #endregion
    }
}
