/*
 * Routes player calls and events in the frontend process to one of two registered player
 * implementations, picked by a shared static active type, one of whose values is Local.
 * SetPlayerImplementation fills the two slots. When the second slot is filled, Local is made
 * active, ImplementationReady handlers are handed to the main thread, and session and pubsub
 * handlers are attached. Those handlers move control back to Local and take or reset mastership
 * when the service drops or the master player shuts down. Most members first check that a type is
 * active and that the code is not in the background process. They then forward to the active
 * implementation, while event subscriptions go to both slots so they survive a switch.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Hyena;
using Hyena.Json;

using Syroza.Data;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.Data;

namespace Syroza.Selbevio.Player {
    /// <summary>
    /// All members are static, so every caller in the process shares the same two slots and the
    /// same active type.
    /// </summary>
    public sealed class SelbevioPlayerFrontend {
        private static readonly string TAG = "SelbevioPlayerFrontend";
        /// <summary>
        /// Lock that serializes reading and switching active_implementation.
        /// </summary>
        private static readonly object monitor = new object();

        /// <summary>
        /// Slot index used by Implementation. It stays None until ChangeActiveImplementation first
        /// runs, and every member that calls AssertImplementationAndNotInBackground throws while it
        /// is None.
        /// </summary>
        private static PlayerImplementationType active_implementation = PlayerImplementationType.None;
        /// <summary>
        /// The two preset null entries are needed because the List indexer can only replace
        /// existing elements. Assigning implementations[(int)type] on an empty list would throw
        /// ArgumentOutOfRangeException, and a type whose int value is outside 0..1 throws the same
        /// way.
        /// </summary>
        private static List<ISelbevioPlayerFrontend> implementations = new List <ISelbevioPlayerFrontend> { null, null, };

        /// <summary>
        /// Handlers waiting for activation. The add accessor of ImplementationReady also calls each
        /// one added after activation.
        /// </summary>
        private static Action implementation_ready;

        /// <summary>
        /// The assertion runs before the lock, so a None type or a background process throws before
        /// the list is read.
        /// </summary>
        public static ISelbevioPlayerFrontend Implementation {
            get {
                AssertImplementationAndNotInBackground ();
                lock (monitor) {
                    return implementations [(int)active_implementation];
                }
            }
        }

        /// <summary>
        /// Stores the implementation in the slot given by the type's int value. Registering the
        /// same type again before the other slot is filled overwrites the first one. Once both
        /// slots hold values, any further call throws InvalidOperationException, so the activation
        /// block below runs at most once.
        /// </summary>
        public static void SetPlayerImplementation (ISelbevioPlayerFrontend implementation, PlayerImplementationType type)
        {
            if (implementations [0] != null && implementations [1] != null) {
                throw new InvalidOperationException (string.Format ("{0} already has implementations for local and remote players", TAG));
            } else {
                implementations [(int)type] = implementation;

                // Reached only by the call that completes the pair. Local is activated first, so
                // the ready handlers and the session and pubsub handlers all find an active
                // implementation.
                if (implementations [0] != null && implementations [1] != null) {
                    ChangeActiveImplementation (PlayerImplementationType.Local);
                    ThreadAssist.ProxyToMainIfNotNull (implementation_ready, handler => handler ());

                    // Attached after activation because these handlers read MasterStatus, which
                    // would throw while the type is still None.
                    Session.ConnectionStatusChanged += OnConnectionStatusChanged;
                    Session.MasterPlayerDisconnected += OnMasterPlayerDisconnected;
                    PubSubConnection.Instance.MessageReceived += OnPubSubMessageReceived;
                }
            }
        }

        /// <summary>
        /// Throws InvalidOperationException in two cases: no active type yet, or the session runs
        /// in its background process. The None check comes first, so before activation its message
        /// is used even in the background.
        /// </summary>
        private static void AssertImplementationAndNotInBackground ()
        {
            if (active_implementation == PlayerImplementationType.None) {
                throw new InvalidOperationException (string.Format ("{0} does not contain implementations for local and remote players", TAG));
            } else if (Session.IsInBackgroundProcess) {
                throw new InvalidOperationException (string.Format ("Cannot operate {0} outside of the frontend process", TAG));
            }
        }

        /// <summary>
        /// A handler added after activation is both stored and proxied to the main thread at once,
        /// so it still runs. A handler added earlier waits for SetPlayerImplementation. Only the
        /// new handler is proxied, not the whole list.
        /// </summary>
        public static event Action ImplementationReady {
            add {
                implementation_ready += value;
                if (active_implementation != PlayerImplementationType.None) {
                    ThreadAssist.ProxyToMain (value);
                }
            }
            remove {
                implementation_ready -= value;
            }
        }

        /// <summary>
        /// Skips the assertion, so it can be polled before registration or from the background
        /// process without throwing.
        /// </summary>
        public static bool HasImplementation {
            get { return active_implementation != PlayerImplementationType.None; }
        }

        /// <summary>
        /// The &amp;&amp; short-circuits: when the active type is not Local, IsPlaying and its
        /// assertion are never evaluated, so this returns false even with no active implementation.
        /// </summary>
        public static bool IsPlayingLocally {
            get { return active_implementation == PlayerImplementationType.Local && IsPlaying; }
        }

        /// <summary>
        /// An equal type returns at once, with no log, release or activation. Otherwise the old
        /// implementation is released while active_implementation still points at it, and then the
        /// new one is told to become the active frontend. At the first activation from None, the
        /// release step is skipped and only BecomeActiveFrontend runs.
        /// </summary>
        public static void ChangeActiveImplementation (PlayerImplementationType type)
        {
            lock (monitor) {
                if (type == active_implementation) {
                    return;
                }
            }

            // The None check comes after the early return, so requesting None while already None
            // returns quietly instead of throwing. Because None is rejected here, the active type
            // never goes back to None once it is set.
            if (type == PlayerImplementationType.None) {
                throw new ArgumentException (string.Format ("{0} does not allow an implementation type of {1} to be set", TAG, type));
            }

            Log.Info (TAG, "Changing player implementation from {0} to {1}", active_implementation, type);
            lock (monitor) {
                // The release must come before the assignment. Implementation resolves through
                // active_implementation, so after the assignment it would reach the new instance
                // instead of the old one.
                if (active_implementation != PlayerImplementationType.None) {
                    Implementation.ReleaseActiveFrontend ();
                }

                active_implementation = type;
                // Implementation takes monitor again here. This works because C# Monitor locks are
                // reentrant for the thread that already holds them.
                Implementation.BecomeActiveFrontend ();
            }
        }

        /// <summary>
        /// Calls BecomeActiveFrontend again on the current implementation, without switching or
        /// releasing anything.
        /// </summary>
        public static void NotifyPubSubReconnected ()
        {
            AssertImplementationAndNotInBackground ();
            Implementation.BecomeActiveFrontend ();
        }

        /// <summary>
        /// Gate for the three skip commands. Returns true for any MasterStatus other than
        /// Elsewhere, or when the session reports the active player as remote controllable.
        /// Otherwise it takes mastership locally and returns false, so the requested skip is
        /// dropped and not forwarded.
        /// </summary>
        private static bool ProceedWithCommandOrBecomeMaster ()
        {
            if (MasterStatus != MasterStatus.Elsewhere) {
                return true;
            } else if (Session.IsActivePlayerRemoteControllable) {
                return true;
            } else { // nobody is controlling
                BecomeMaster ();
                return false;
            }
        }

        /// <summary>
        /// Takes mastership only when the service goes from accessible to inaccessible while this
        /// device is not master. Example: PreviousStatus holds the SelbevioServiceAccessible bit
        /// and the session now reports the service inaccessible, so BecomeMaster runs. If the bit
        /// was already clear, nothing happens, so further status changes while offline do not
        /// repeat it.
        /// </summary>
        private static void OnConnectionStatusChanged (object sender, ConnectionStatusArgs args)
        {
            if (MasterStatus != MasterStatus.Me) {
                if (!Session.IsSelbevioServiceAccessible) {
                    // Masks out only the accessibility bit, so other flags set in PreviousStatus
                    // do not change the result.
                    bool was_service_accessible = (args.PreviousStatus & ConnectionStatus.SelbevioServiceAccessible) == ConnectionStatus.SelbevioServiceAccessible;
                    if (was_service_accessible) {
                        BecomeMaster ();
                    }
                }
            }
        }

        private static void OnMasterPlayerDisconnected (object sender, EventArgs args)
        {
            HandleMasterShutdown ();
        }

        /// <summary>
        /// Shared by the disconnect event and the pubsub message. It falls back to the Local slot
        /// first, so BecomeMasterUnknown is called on the Local implementation.
        /// </summary>
        private static void HandleMasterShutdown ()
        {
            ChangeActiveImplementation (PlayerImplementationType.Local);
            Implementation.BecomeMasterUnknown ();
        }

        private static void OnPubSubMessageReceived (string topic, JsonObject message)
        {
            // Messages on any topic other than the player topic are ignored.
            if (topic != PubSubConnection.Instance.PlayerTopic) {
                return;
            }

            var message_event_value = message.GetValueOrDefault <string> ("event");
            Log.Info (TAG, "Received pubsub event: {0}", message_event_value);
            // Exact, case-sensitive match; any other event value is only logged.
            if (message_event_value == "masterShutdown") {
                HandleMasterShutdown ();
            }
        }

        /// <summary>
        /// Each forwarding event attaches the handler to both slots, not just the active one.
        /// Subscribers therefore keep receiving events after a switch without subscribing again,
        /// and remove has to detach from both slots the same way.
        /// </summary>
        public static event EventHandler EndOfSource {
            add {
                AssertImplementationAndNotInBackground ();
                implementations [0].EndOfSource += value;
                implementations [1].EndOfSource += value;
            }
            remove {
                AssertImplementationAndNotInBackground ();
                implementations [0].EndOfSource -= value;
                implementations [1].EndOfSource -= value;
            }
        }

        /// <summary>
        /// Delegate combination keeps duplicates, so a handler added twice is called twice for each
        /// event.
        /// </summary>
        public static event EventHandler StatusChanged {
            add {
                AssertImplementationAndNotInBackground ();
                implementations [0].StatusChanged += value;
                implementations [1].StatusChanged += value;
            }
            remove {
                AssertImplementationAndNotInBackground ();
                implementations [0].StatusChanged -= value;
                implementations [1].StatusChanged -= value;
            }
        }

        public static event EventHandler PositionChanged {
            add {
                AssertImplementationAndNotInBackground ();
                implementations [0].PositionChanged += value;
                implementations [1].PositionChanged += value;
            }
            remove {
                AssertImplementationAndNotInBackground ();
                implementations [0].PositionChanged -= value;
                implementations [1].PositionChanged -= value;
            }
        }

        public static event EventHandler DownloadProgressChanged {
            add {
                AssertImplementationAndNotInBackground ();
                implementations [0].DownloadProgressChanged += value;
                implementations [1].DownloadProgressChanged += value;
            }
            remove {
                AssertImplementationAndNotInBackground ();
                implementations [0].DownloadProgressChanged -= value;
                implementations [1].DownloadProgressChanged -= value;
            }
        }

        /// <summary>
        /// Fires from whichever implementation raises it, including the inactive one if that one
        /// raises it.
        /// </summary>
        public static event EventHandler CompletedSeek {
            add {
                AssertImplementationAndNotInBackground ();
                implementations [0].CompletedSeek += value;
                implementations [1].CompletedSeek += value;
            }
            remove {
                AssertImplementationAndNotInBackground ();
                implementations [0].CompletedSeek -= value;
                implementations [1].CompletedSeek -= value;
            }
        }

        public static event EventHandler SleepTimerChanged {
            add {
                AssertImplementationAndNotInBackground ();
                implementations [0].SleepTimerChanged += value;
                implementations [1].SleepTimerChanged += value;
            }
            remove {
                AssertImplementationAndNotInBackground ();
                implementations [0].SleepTimerChanged -= value;
                implementations [1].SleepTimerChanged -= value;
            }
        }

        public static event EventHandler PlaybackModeChanged {
            add {
                AssertImplementationAndNotInBackground ();
                implementations [0].PlaybackModeChanged += value;
                implementations [1].PlaybackModeChanged += value;
            }
            remove {
                AssertImplementationAndNotInBackground ();
                implementations [0].PlaybackModeChanged -= value;
                implementations [1].PlaybackModeChanged -= value;
            }
        }

        public static event EventHandler PlayerStateDataChanged {
            add {
                AssertImplementationAndNotInBackground ();
                implementations [0].PlayerStateDataChanged += value;
                implementations [1].PlayerStateDataChanged += value;
            }
            remove {
                AssertImplementationAndNotInBackground ();
                implementations [0].PlayerStateDataChanged -= value;
                implementations [1].PlayerStateDataChanged -= value;
            }
        }

        public static event EventHandler MasterPlayerChanged {
            add {
                AssertImplementationAndNotInBackground ();
                implementations [0].MasterPlayerChanged += value;
                implementations [1].MasterPlayerChanged += value;
            }
            remove {
                AssertImplementationAndNotInBackground ();
                implementations [0].MasterPlayerChanged -= value;
                implementations [1].MasterPlayerChanged -= value;
            }
        }

        /// <summary>
        /// Typed arguments reach the handler exactly as the raising implementation supplies them.
        /// </summary>
        public static event EventHandler<SkipCountEventArgs> SkipCountChanged {
            add {
                AssertImplementationAndNotInBackground ();
                implementations [0].SkipCountChanged += value;
                implementations [1].SkipCountChanged += value;
            }
            remove {
                AssertImplementationAndNotInBackground ();
                implementations [0].SkipCountChanged -= value;
                implementations [1].SkipCountChanged -= value;
            }
        }

        public static event EventHandler<FreeRadioStationTakeoverArgs> FreeRadioStationTakeover {
            add {
                AssertImplementationAndNotInBackground ();
                implementations [0].FreeRadioStationTakeover += value;
                implementations [1].FreeRadioStationTakeover += value;
            }
            remove {
                AssertImplementationAndNotInBackground ();
                implementations [0].FreeRadioStationTakeover -= value;
                implementations [1].FreeRadioStationTakeover -= value;
            }
        }

        public static event EventHandler<SelbevioSelectStationTakeoverArgs> SelbevioSelectStationTakeover {
            add {
                AssertImplementationAndNotInBackground ();
                implementations [0].SelbevioSelectStationTakeover += value;
                implementations [1].SelbevioSelectStationTakeover += value;
            }
            remove {
                AssertImplementationAndNotInBackground ();
                implementations [0].SelbevioSelectStationTakeover -= value;
                implementations [1].SelbevioSelectStationTakeover -= value;
            }
        }

        public static event EventHandler StreamQualityChanged {
            add {
                AssertImplementationAndNotInBackground ();
                implementations [0].StreamQualityChanged += value;
                implementations [1].StreamQualityChanged += value;
            }
            remove {
                AssertImplementationAndNotInBackground ();
                implementations [0].StreamQualityChanged -= value;
                implementations [1].StreamQualityChanged -= value;
            }
        }

        public static event EventHandler<SettingChangedArgs> SettingChanged {
            add {
                AssertImplementationAndNotInBackground ();
                implementations [0].SettingChanged += value;
                implementations [1].SettingChanged += value;
            }
            remove {
                AssertImplementationAndNotInBackground ();
                implementations [0].SettingChanged -= value;
                implementations [1].SettingChanged -= value;
            }
        }

        /// <summary>
        /// Since the active type never returns to None once set, the remove accessor can then only
        /// throw when called from the background process.
        /// </summary>
        public static event EventHandler<UnknownLiveStreamArgs> EncounteredUnknownLiveStreamState {
            add {
                AssertImplementationAndNotInBackground ();
                implementations [0].EncounteredUnknownLiveStreamState += value;
                implementations [1].EncounteredUnknownLiveStreamState += value;
            }
            remove {
                AssertImplementationAndNotInBackground ();
                implementations [0].EncounteredUnknownLiveStreamState -= value;
                implementations [1].EncounteredUnknownLiveStreamState -= value;
            }
        }

        /// <summary>
        /// Read by ProceedWithCommandOrBecomeMaster and OnConnectionStatusChanged. It comes from
        /// the active slot, so its value can change when the slot switches.
        /// </summary>
        public static MasterStatus MasterStatus {
            get {
                AssertImplementationAndNotInBackground ();
                return Implementation.MasterStatus;
            }
        }

        public static string MasterPlayerName {
            get {
                AssertImplementationAndNotInBackground ();
                return Implementation.MasterPlayerName;
            }
        }

        public static PlayerStatus PreviousStatus {
            get {
                AssertImplementationAndNotInBackground ();
                return Implementation.PreviousStatus;
            }
        }

        public static PlayerStatus CurrentStatus {
            get {
                AssertImplementationAndNotInBackground ();
                return Implementation.CurrentStatus;
            }
        }

        /// <summary>
        /// Private and read by IsPlayingLocally. The null check returns false for an empty active
        /// slot instead of dereferencing null.
        /// </summary>
        static bool IsPlaying {
            get {
                AssertImplementationAndNotInBackground ();
                return Implementation != null && Implementation.IsPlaying;
            }
        }

        /// <summary>
        /// Same null-guarded pattern as IsPlaying.
        /// </summary>
        public static bool IsPaused {
            get {
                AssertImplementationAndNotInBackground ();
                return Implementation != null && Implementation.IsPaused;
            }
        }

        public static bool IsBuffering {
            get {
                AssertImplementationAndNotInBackground ();
                return Implementation != null && Implementation.IsBuffering;
            }
        }

        /// <summary>
        /// The setter reaches only the active slot; the other implementation is not updated.
        /// </summary>
        public static double Volume {
            get {
                AssertImplementationAndNotInBackground ();
                return Implementation.Volume;
            }
            set {
                AssertImplementationAndNotInBackground ();
                Implementation.Volume = value;
            }
        }

        public static Station Station {
            get {
                AssertImplementationAndNotInBackground ();
                return Implementation.Station;
            }
        }

        public static int PresetIndex {
            get {
                AssertImplementationAndNotInBackground ();
                return Implementation.PresetIndex;
            }
        }

        public static List<ObjectKey> Queue {
            get {
                AssertImplementationAndNotInBackground ();
                return Implementation.Queue;
            }
        }

        public static Source CurrentSource {
            get {
                AssertImplementationAndNotInBackground ();
                return Implementation.CurrentSource;
            }
        }

        public static Track CurrentTrack {
            get {
                AssertImplementationAndNotInBackground ();
                return Implementation.CurrentTrack;
            }
        }

        public static UnknownStateInfo CurrentUnknownStateInfo {
            get {
                AssertImplementationAndNotInBackground ();
                return Implementation.CurrentUnknownStateInfo;
            }
        }

        public static PlaybackKey CurrentPlaybackKey {
            get {
                AssertImplementationAndNotInBackground ();
                return Implementation.CurrentPlaybackKey;
            }
        }

        public static List<PlaybackKey> PlaybackKeys {
            get {
                AssertImplementationAndNotInBackground ();
                return Implementation.PlaybackKeys;
            }
        }

        public static bool OfflineOnly {
            get {
                AssertImplementationAndNotInBackground ();
                return Implementation.OfflineOnly;
            }
        }

        public static double DownloadProgress {
            get {
                AssertImplementationAndNotInBackground ();
                return Implementation.DownloadProgress;
            }
        }

        public static string StreamQuality {
            get {
                AssertImplementationAndNotInBackground ();
                return Implementation.StreamQuality;
            }
        }

        public static bool CanPause {
            get {
                AssertImplementationAndNotInBackground ();
                return Implementation.CanPause;
            }
        }

        public static bool CanSeek {
            get {
                AssertImplementationAndNotInBackground ();
                return Implementation.CanSeek;
            }
        }

        /// <summary>
        /// Like Volume, AutoPlay, Shuffle and Repeat set only the active slot.
        /// </summary>
        public static bool AutoPlay {
            get {
                AssertImplementationAndNotInBackground ();
                return Implementation.AutoPlay;
            }
            set {
                AssertImplementationAndNotInBackground ();
                Implementation.AutoPlay = value;
            }
        }

        public static bool Shuffle {
            get {
                AssertImplementationAndNotInBackground ();
                return Implementation.Shuffle;
            }
            set {
                AssertImplementationAndNotInBackground ();
                Implementation.Shuffle = value;
            }
        }

        public static RepeatMode Repeat {
            get {
                AssertImplementationAndNotInBackground ();
                return Implementation.Repeat;
            }
            set {
                AssertImplementationAndNotInBackground ();
                Implementation.Repeat = value;
            }
        }

        public static JsonObject CurrentState {
            get {
                AssertImplementationAndNotInBackground ();
                return Implementation.CurrentState;
            }
        }

        public static bool SleepTimerEnabled {
            get {
                AssertImplementationAndNotInBackground ();
                return Implementation.SleepTimerEnabled;
            }
        }

        public static TimeSpan SleepTimerTimeRemaining {
            get {
                AssertImplementationAndNotInBackground ();
                return Implementation.SleepTimerTimeRemaining;
            }
        }

        public static void DisableSleepTimer ()
        {
            AssertImplementationAndNotInBackground ();
            Implementation.DisableSleepTimer ();
        }

        public static void SetSleepTimer (TimeSpan time)
        {
            AssertImplementationAndNotInBackground ();
            Implementation.SetSleepTimer (time);
        }

        /// <summary>
        /// trackIndex defaults to -1 and isSyncedOnlyScope to false; both are passed through
        /// unchanged.
        /// </summary>
        public static void Load (Source source, int trackIndex = -1, bool isSyncedOnlyScope = false)
        {
            AssertImplementationAndNotInBackground ();
            Implementation.Load (source, trackIndex, isSyncedOnlyScope);
        }

        /// <summary>
        /// isLiveStream defaults to false; the other arguments are required.
        /// </summary>
        public static void Load (ObjectKey sourceKey, int trackIndex, bool isStation, bool isSyncedOnlyScope, bool isLiveStream = false)
        {
            AssertImplementationAndNotInBackground ();
            Implementation.Load (sourceKey, trackIndex, isStation, isSyncedOnlyScope, isLiveStream);
        }

        /// <summary>
        /// Takes both a Source and a source key, with no defaults.
        /// </summary>
        public static void Load (Source source, ObjectKey sourceKey, int trackIndex, bool isStation, bool isSyncedOnlyScope, bool isLiveStream)
        {
            AssertImplementationAndNotInBackground ();
            Implementation.Load (source, sourceKey, trackIndex, isStation, isSyncedOnlyScope, isLiveStream);
        }

        public static void LoadFromQueue (int index)
        {
            AssertImplementationAndNotInBackground ();
            Implementation.LoadFromQueue (index);
        }

        public static void SetStationOption (StationOptions option)
        {
            AssertImplementationAndNotInBackground ();
            Implementation.SetStationOption (option);
        }

        public static void SetStation (ObjectKey radioKey)
        {
            AssertImplementationAndNotInBackground ();
            Implementation.SetStation (radioKey);
        }

        public static void SetStationPreset (int presetIndex)
        {
            AssertImplementationAndNotInBackground ();
            Implementation.SetStationPreset (presetIndex);
        }

        public static void AddSourcesToQueue (IEnumerable<ObjectKey> source_keys)
        {
            AssertImplementationAndNotInBackground ();
            Implementation.AddSourcesToQueue (source_keys);
        }

        public static void RemoveSourcesFromQueue (IEnumerable<ObjectKey> source_keys, IEnumerable<int> indices)
        {
            AssertImplementationAndNotInBackground ();
            Implementation.RemoveSourcesFromQueue (source_keys, indices);
        }

        /// <summary>
        /// Not gated by ProceedWithCommandOrBecomeMaster, so it reaches the active implementation
        /// whatever MasterStatus is.
        /// </summary>
        public static void Close ()
        {
            AssertImplementationAndNotInBackground ();
            Implementation.Close ();
        }

        public static void CycleRepeatMode ()
        {
            AssertImplementationAndNotInBackground ();
            Implementation.CycleRepeatMode ();
        }

        public static void Stop ()
        {
            AssertImplementationAndNotInBackground ();
            Implementation.Stop ();
        }

        /// <summary>
        /// Forwarded only when the gate returns true. Otherwise the gate has already made this
        /// device master, and the skip itself is not performed.
        /// </summary>
        public static void SkipNext ()
        {
            AssertImplementationAndNotInBackground ();
            if (ProceedWithCommandOrBecomeMaster ()) {
                Implementation.SkipNext ();
            }
        }

        public static void SkipPrevious ()
        {
            AssertImplementationAndNotInBackground ();
            if (ProceedWithCommandOrBecomeMaster ()) {
                Implementation.SkipPrevious ();
            }
        }

        /// <summary>
        /// The index is passed through unchanged, under the same gate as SkipNext.
        /// </summary>
        public static void SkipToTrackIndex (int index)
        {
            AssertImplementationAndNotInBackground ();
            if (ProceedWithCommandOrBecomeMaster ()) {
                Implementation.SkipToTrackIndex (index);
            }
        }

        /// <summary>
        /// msec is passed through unchanged; seeking is not gated by the mastership check.
        /// </summary>
        public static void SeekTo (int msec)
        {
            AssertImplementationAndNotInBackground ();
            Implementation.SeekTo (msec);
        }

        public static void ToggleShuffle ()
        {
            AssertImplementationAndNotInBackground ();
            Implementation.ToggleShuffle ();
        }

        public static void ToggleAutoPlay ()
        {
            AssertImplementationAndNotInBackground ();
            Implementation.ToggleAutoPlay ();
        }

        /// <summary>
        /// Switches to Local before asking for mastership, so the request always goes to the Local
        /// slot. If Local is already active, the switch returns early and does no release or
        /// re-activation.
        /// </summary>
        public static void BecomeMaster ()
        {
            AssertImplementationAndNotInBackground ();
            ChangeActiveImplementation (PlayerImplementationType.Local);
            Implementation.BecomeMaster ();
        }

        public static void VoteForTrackOnStation (Station station, PlaybackKey playbackKey, StationVote vote)
        {
            AssertImplementationAndNotInBackground ();
            Implementation.VoteForTrackOnStation (station, playbackKey, vote);
        }

		// ================ Stress-test gorilla ================

		static Random random = new Random ();

		/// <summary>
		/// Schedules random skips for stress testing. Random.Next's upper bound is exclusive, so
		/// the first delay is 30 to 89 whole seconds. Next(0, 2) yields 0 or 1, giving an even
		/// choice between SkipPrevious and SkipNext.
		/// </summary>
		public static void AddGorilla ()
		{
			Future.Schedule (TimeSpan.FromSeconds (random.Next (30, 90)), future => {
				try {
					if (random.Next (0, 2) == 0) {
						SkipPrevious ();
					} else {
						SkipNext ();
					}
				} catch (Exception e) {
					Log.Warning (TAG, e, "Failed to poke frontend");
				}
				
				// The callback returns another span of 30 to 89 seconds, drawn the same way as the
				// first delay.
				return TimeSpan.FromSeconds (random.Next (30, 90));
			}, null);
		}
    }
}
