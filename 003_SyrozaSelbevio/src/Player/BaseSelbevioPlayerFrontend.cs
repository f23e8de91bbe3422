/*
 * Abstract player frontend that keeps playback state in a PlayerStateManager and turns user
 * actions into player commands and UI events. Most read-only properties pass straight through to
 * the state manager. Play, Pause, Stop and mode changes send a command through
 * SendPlayerCommandMessage or SendPlayerStopMessage, whose delivery subclasses supply, then update
 * local status and raise an event. Every event is raised through ThreadAssist.ProxyToMainIfNotNull
 * with this object as sender. While active, the frontend follows PubSub connection changes, and it
 * reports play actions to the metrics service, skipping repeats.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Hyena;
using Hyena.Json;
using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Ipc.Messages;
using Syroza.Selbevio.Local;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Player.StateManagement;
using Syroza.Selbevio.Util;

namespace Syroza.Selbevio.Player
{
	public abstract class BaseSelbevioPlayerFrontend
	{
		/// <summary>
		/// Set from the runtime type name, so log lines name the concrete subclass rather than this
		/// base class.
		/// </summary>
		protected readonly string                   TAG;
		/// <summary>
		/// Supplies nearly every playback property below; this class reads and writes it but never
		/// replaces it.
		/// </summary>
		protected readonly PlayerStateManager       player_state_manager;
	
		/// <summary>
		/// Cache behind CurrentUnknownStateInfo, filled lazily from the current source or by
		/// OnLiveStreamUnknownState; only the property setter replaces it.
		/// </summary>
		UnknownStateInfo                            current_unknown_state_info;
		/// <summary>
		/// Changed only through the MasterStatus setter, so every real change raises
		/// MasterPlayerChanged.
		/// </summary>
		MasterStatus                                master_status;
		
		/// <summary>
		/// Last property set sent by SendSegmentIOTrackingInfo, kept so an identical following
		/// event can be skipped.
		/// </summary>
		Dictionary<string,object>                   last_sent_properties;

		// Constructor
		public BaseSelbevioPlayerFrontend (PlayerStateManager playerStateManager)
		{
			TAG = GetType ().Name;
			player_state_manager = playerStateManager;
		}
		
		protected bool IsActive { get; private set; }
		public virtual void BecomeActiveFrontend ()
		{
			// The IsActive guard means repeated calls add the PubSub handler only once, so
			// OnPubSubStateChanged never runs twice per change.
			if (!IsActive) {
				// Listen for pubsub state changes
				PubSubConnection.Instance.PubSubStateChanged += OnPubSubStateChanged;
				
	
				IsActive = true;
			}
		}
		
		public virtual void ReleaseActiveFrontend ()
		{
			// Mirrors BecomeActiveFrontend: the handler is removed only if it was added, and a
			// second release does nothing.
			if (IsActive) {
				// Stop listening for pubsub state changes
				PubSubConnection.Instance.PubSubStateChanged -= OnPubSubStateChanged;
				
	
				IsActive = false;
			}
		}



		#region Playback Controls
		/// <summary>
		/// Subclasses apply the key; SetStationOption may pass ObjectKey.Empty when it finds no
		/// station.
		/// </summary>
		public abstract void SetStation (ObjectKey radioKey);
		
		public void SetStationOption (StationOptions option)
		{
			var radioKey = ObjectKey.Empty;
			// Read once so every case of the switch works from the same snapshot of CurrentTrack.
			var currentTrack = CurrentTrack;
			// Maps each option to a radio key and calls SetStation once at the end. With no
			// current track, or with an unknown option after it is logged, the key stays
			// ObjectKey.Empty and is still passed on.
			switch (option) {
			case StationOptions.Collection:
				radioKey = Session.CurrentUser.CollectionRadioKey;
				break;
			case StationOptions.HeavyRotation:
				radioKey = Session.CurrentUser.NetworkHeavyRotationRadioKey;
				break;
			case StationOptions.CurrentlyPlayingArtist:
				// The artist lookup prefers the cache and calls SetStation from its callback, and
				// only when an artist with a non-empty RadioKey comes back.
				if (currentTrack != null) {
					Session.ObjectModels.Get<Artist> (currentTrack.ArtistKey, (artist) => {
						if (artist != null && artist.RadioKey != ObjectKey.Empty) {
							SetStation(artist.RadioKey);
						}
					}, ObjectModelLoadBehavior.PreferCache);
				}
				// Setting a station for the artist is an asynchronous operation, so we're done.
				return;
			case StationOptions.TasteProfile:
				radioKey = Session.CurrentUser.TasteProfileRadioKey;
				break;
			case StationOptions.CurrentlyPlayingTrack:
				if (currentTrack != null) {
					radioKey = currentTrack.RadioKey;
				}
				break;
			case StationOptions.Autoplay:
				radioKey = Session.CurrentUser.AutoplayKey;
				break;
			default:
				Log.Error(TAG, "SetStationOption: Unknown station option: {0}", option);
				break;
			}
			SetStation (radioKey);
		}
		
		public void SetStationPreset (int presetIndex)
		{
			// Each check logs and returns without changing anything. For example, with 3 available
			// presets, index 3 or -1 is rejected and 0 to 2 pass.
			if (Station == null) {
				Log.Error (TAG, "SetStationPreset, station was null");
				return;
			}
			
			if (!Station.HasPresets) {
				Log.Error (TAG, "SetStationPreset, station doesn't have presets");
				return;
			}
			
			if ((presetIndex < 0) || (presetIndex >= Station.AvailablePresets.Count)) {
				Log.Error (TAG, "SetStationPreset, presetIndex was invalid: {0}", presetIndex);
				return;
			}
			
			// Choosing the station's current preset again makes no call, so subclasses see only
			// real changes.
			if (presetIndex != Station.PresetIndex) {
				InternalSetStationPreset(presetIndex);
			}
		}
		protected abstract void InternalSetStationPreset (int presetIndex);
		
		public int PresetIndex {
			get {
				return player_state_manager.PresetIndex;
			}
		}

		public Source CurrentSource {
			get {
				return player_state_manager.CurrentSource;
			}
		}
		
		public bool OfflineOnly {
			get {
				return player_state_manager.OfflineOnly;
			}
		}
		
		public Station Station {
			get {
				return player_state_manager.Station;
			}
		}
		
		public ObjectKey CurrentSourceKey {
			get {
				var source = CurrentSource;
				// Null when there is no current source.
				return source == null ? null : source.ObjectKey;
			}
		}
		
		public virtual Track CurrentTrack {
			get {
				var source = CurrentSource;
				int pos = player_state_manager.CurrentSourcePosition;
				// Returns a track only when the loaded tracks match TrackKeys, or TrackKeys is
				// null, and the position is in range. For example, with 10 keys but 4 tracks
				// loaded, the result is null even at position 2.
				if(source != null && source.HasLoadedTracks && (source.TrackKeys == null || source.Tracks.Count == source.TrackKeys.Length) && (pos >= 0 && pos < source.Tracks.Count)){
					return source.Tracks[pos];
				}
				return null;
			}
		}
		
		// Extra info for unknown states: the artist = source.Market, and the track name = source.Name
		public UnknownStateInfo CurrentUnknownStateInfo {
			get {
				// Once cached, the value stays put when the source changes, until the setter
				// replaces it.
				if(current_unknown_state_info != null){
					return current_unknown_state_info;
				}
				// Built from the current source and cached; ArtistName is filled only for a
				// LiveRadioStream. With no source, null is returned and nothing is cached, so the
				// next read tries again.
				if(CurrentSource != null){
					LiveRadioStream liveStream = CurrentSource as LiveRadioStream; 
					current_unknown_state_info = new UnknownStateInfo();
					if(liveStream != null) {
						current_unknown_state_info.ArtistName = liveStream.Market;
					}
					current_unknown_state_info.TrackName = CurrentSource.Name;
					current_unknown_state_info.IconUri = CurrentSource.IconUri;
					current_unknown_state_info.SourceKey = CurrentSourceKey;
				}
				return current_unknown_state_info;
			}
			set {
				current_unknown_state_info = value;
			}
		}
		
		public PlaybackKey CurrentPlaybackKey {
			get {
				return player_state_manager.CurrentPlaybackKey;
			}
		}
		
		public List<PlaybackKey> PlaybackKeys {
			get {
				return player_state_manager.PlaybackKeys;
			}
		}
		
		public List<ObjectKey> Queue {
			get {
				return player_state_manager.Queue;
			}
		}

		
		public bool Shuffle {
			get {
				return player_state_manager.Shuffle;
			}
			set {
				// Does nothing when unchanged. Otherwise it stores the value, raises
				// PlaybackModeChanged, then sends 1 or 0 to the player.
				if (Shuffle != value) {
					player_state_manager.Shuffle = value;
					OnPlaybackModeChanged ();
					SendPlayerCommandMessage(PlayerCommand.SetShuffle, Convert.ToInt32(Shuffle));
				}
			}
		}
		
		public bool AutoPlay {
			get {
				return player_state_manager.AutoPlay;
			}
			set {
				// Same order as Shuffle: store, raise PlaybackModeChanged, then send the flag as 1
				// or 0.
				if (AutoPlay != value) {
					player_state_manager.AutoPlay = value;
					OnPlaybackModeChanged ();
					SendPlayerCommandMessage(PlayerCommand.SetAutoPlay, Convert.ToInt32(value));
				}
			}
		}
		
		public RepeatMode Repeat {
			get {
				return player_state_manager.Repeat;
			}
			set {
				// The new mode is sent as its integer enum value.
				if (Repeat != value) {
					player_state_manager.Repeat = value;
					OnPlaybackModeChanged ();
					SendPlayerCommandMessage(PlayerCommand.SetRepeatMode, (int)Repeat);
				}
			}
		}
		
		public JsonObject CurrentState {
			get {
				// Returns player_state_manager itself, typed as a JsonObject.
				return player_state_manager;
			}
		}
		
		// Messages /////////////////////////////////////////////////////////////
		
		protected virtual void SendPlayerCommandMessage(PlayerCommand command, int value = 0) {
			// The base sends nothing to the player. It only records a metrics play event when Play
			// arrives while not already playing, using the current source with no object key and
			// index -1, so the source name is reported rather than a track. Overrides keep this
			// only if they call base.
			if (command.Equals(PlayerCommand.Play) && !CurrentStatus.IsPlaying()) {
				SendSegmentIOTrackingInfo(CurrentSource, null, -1, false);
			}
		}
		
		protected abstract void SendPlayerStopMessage ();
		
		public void Play ()
		{
			Log.Info (TAG, "Play()");
			// The command goes out before CurrentStatus changes, so the IsPlaying check in
			// SendPlayerCommandMessage still sees the old status.
			SendPlayerCommandMessage(PlayerCommand.Play);
			CurrentStatus = PlayerStatus.Playing;
			OnStatusChanged ();
		}
		
		public void Pause ()
		{
			Log.Info (TAG, "Pause()");
			SendPlayerCommandMessage(PlayerCommand.Pause);
			CurrentStatus = PlayerStatus.Paused;
			OnStatusChanged ();
		}
		
		public void Stop ()
		{
			Log.Info (TAG, "Stop()");
			// Stop goes through its own abstract message rather than a PlayerCommand.
			SendPlayerStopMessage();
			CurrentStatus = PlayerStatus.Stopped;
			OnStatusChanged ();
		}
		
		public void SkipNext ()
		{
			Log.Info(TAG, "SkipNext()");
			// Only sends the command; status and position change when the player reports back.
			SendPlayerCommandMessage(PlayerCommand.SkipNext);
		}
		
		public void SkipPrevious ()
		{
			Log.Info(TAG, "SkipPrevious()");
			SendPlayerCommandMessage(PlayerCommand.SkipPrevious);
		}
		
		public void SkipToTrackIndex(int index)
		{
			Log.Info(TAG, "SkipToTrackIndex({0})", index);
			SendPlayerCommandMessage(PlayerCommand.SkipToTrackIndex, index);
		}

		public void SeekTo (int msec)
		{
			Log.Info(TAG, "SeekTo({0})", msec);
			// The millisecond offset travels as the command's integer value.
			SendPlayerCommandMessage(PlayerCommand.SeekTo, msec);
		}
		
		public void TogglePlay ()
		{
			Log.Info(TAG, "TogglePlay()");
			// Decides from CurrentStatus through IsPlaying, so any status not counted as playing
			// leads to Play.
			if (IsPlaying) {
				Pause ();
			} else {
				Play ();
			}
		}

		public void ToggleShuffle ()
		{
			Log.Info(TAG, "ToggleShuffle()");
			Shuffle = !Shuffle;
		}
		
		public void ToggleAutoPlay ()
		{
			Log.Info(TAG, "ToggleAutoPlay()");
			AutoPlay = !AutoPlay;
		}
		
		public void CycleRepeatMode ()
		{
			Log.Info(TAG, "CycleRepeatMode()");
			// Cycles None to All to One and back to None; any other value is left as it is.
			switch (Repeat) {
			case RepeatMode.None:
				Repeat = RepeatMode.All;
				break;
			case RepeatMode.All:
				Repeat = RepeatMode.One;
				break;
			case RepeatMode.One:
				Repeat = RepeatMode.None;
				break;
			}
		}

		public event EventHandler StatusChanged;
		public event EventHandler PositionChanged;
		public event EventHandler DownloadProgressChanged;
		public event EventHandler CompletedSeek;
		public event EventHandler PlaybackModeChanged;
		public event EventHandler EndOfSource;
		public event EventHandler PlayerStateDataChanged;
		public event EventHandler MasterPlayerChanged;
		public event EventHandler SleepTimerChanged;
		public event EventHandler StreamQualityChanged;
		public event EventHandler<SettingChangedArgs> SettingChanged;
		public event EventHandler<SkipCountEventArgs> SkipCountChanged;
		public event EventHandler<FreeRadioStationTakeoverArgs> FreeRadioStationTakeover;
		public event EventHandler<SelbevioSelectStationTakeoverArgs> SelbevioSelectStationTakeover;

		// Raised when a live stream reports an unknown state, so that subscribers can start using this info.
		public event EventHandler<UnknownLiveStreamArgs> EncounteredUnknownLiveStreamState;
		
		protected virtual void OnStatusChanged ()
		{
			// PreviousStatus is only logged here; subclasses set it.
			Log.Info (TAG, "StatusChanged: {0}->{1}", PreviousStatus, CurrentStatus);
			ThreadAssist.ProxyToMainIfNotNull (StatusChanged, (handler) => handler (this, EventArgs.Empty));
		}
		
		protected virtual void OnSleepTimerChanged () {
			ThreadAssist.ProxyToMainIfNotNull (SleepTimerChanged, (handler) => handler (this, EventArgs.Empty));
		}
		
		protected virtual void OnPositionChanged (bool fromSeek = false)
		{
			ThreadAssist.ProxyToMainIfNotNull (PositionChanged, (handler) => handler (this, EventArgs.Empty));
			// A seek raises PositionChanged first, then CompletedSeek.
			if (fromSeek) {
				ThreadAssist.ProxyToMainIfNotNull (CompletedSeek, (handler) => handler (this, EventArgs.Empty));
			}
		}
		
		protected virtual void OnDownloadProgressChanged ()
		{
			ThreadAssist.ProxyToMainIfNotNull (DownloadProgressChanged, (handler) => handler (this, EventArgs.Empty));
		}

		protected virtual void OnEndOfSource ()
		{
			Log.Info (TAG, "OnEndOfSource: {0}", CurrentSource);
			ThreadAssist.ProxyToMainIfNotNull (EndOfSource, (handler) => handler (this, EventArgs.Empty));
		}
		
		protected virtual void OnPlaybackModeChanged ()
		{
			Log.Info (TAG, "PlaybackModeChanged: shuffle={0}, repeat={1}", Shuffle, Repeat);
			ThreadAssist.ProxyToMainIfNotNull (PlaybackModeChanged, (handler) => handler (this, EventArgs.Empty));
		}

		protected virtual void UpdatePlayerStateData(JsonObject playerState, System.Action reload_complete_callback)
		{
			// When the reload finishes, the caller's callback runs first (it may be null), then
			// PlayerStateDataChanged is raised, so subscribers see any follow-up work the caller
			// did.
			player_state_manager.ReloadFromJsonObject (playerState, () => {
				if (reload_complete_callback != null) {
					reload_complete_callback ();
				}
				OnPlayerStateDataUpdated ();
			});
		}
		
		protected virtual void OnPlayerStateDataUpdated ()
		{
			ThreadAssist.ProxyToMainIfNotNull (PlayerStateDataChanged, (handler) => handler (this, EventArgs.Empty));
		}

		protected virtual void OnMasterPlayerChanged(MasterStatus oldValue, MasterStatus newValue)
		{
			Log.Info (TAG, "OnMasterPlayerChanged: {0} => {1}", oldValue, newValue);
			
			ThreadAssist.ProxyToMainIfNotNull (MasterPlayerChanged, (handler) => handler (this, EventArgs.Empty));
		}
		
		protected virtual void OnPubSubStateChanged (PubSubState oldState, PubSubState newState)
		{
			// Send a master query message now that we're connected to PubSub
			if (newState == PubSubState.Connected) {
				var pub_connection = PubSubConnection.Instance;
				pub_connection.Publish (pub_connection.PlayerTopic, new JsonObject { { "event", "masterQuery" }}.ToString());
			}
		}
		
		protected virtual void OnSkipCountChanged (int skipCount)
		{
			ThreadAssist.ProxyToMainIfNotNull (SkipCountChanged,
				(h) => h (this, new SkipCountEventArgs () { SkipCount = skipCount }));
		}
		
		protected void OnFreeRadioStationTakeover (string sourceKey, string sourceType)
		{
			ThreadAssist.ProxyToMainIfNotNull (FreeRadioStationTakeover,
				(h) => h (this, new FreeRadioStationTakeoverArgs () { SourceKey = sourceKey, SourceType = sourceType }));
		}
		
		protected void OnSelbevioSelectStationtTakeover (string sourceKey, string stationKey)
		{
			ThreadAssist.ProxyToMainIfNotNull (SelbevioSelectStationTakeover,
				(h) => h (this, new SelbevioSelectStationTakeoverArgs () { SourceKey = sourceKey, StationKey = stationKey }));
		}
		
		protected virtual void OnStreamQualityChanged() {
			ThreadAssist.ProxyToMainIfNotNull (StreamQualityChanged, (handler) => handler (this, EventArgs.Empty));
		}
		
		protected virtual void OnSettingChanged (string settingName)
		{
			ThreadAssist.ProxyToMainIfNotNull (SettingChanged,
				(h) => h (this, new SettingChangedArgs () { SettingName = settingName }));
		}

		protected virtual void OnLiveStreamUnknownState(string artistName, string trackName, string sourceKey, System.Uri icon) {
			// Stores the new info through the setter, replacing any cached value, then sends the
			// same instance in the event args.
			CurrentUnknownStateInfo = new UnknownStateInfo() { TrackName = trackName, ArtistName = artistName, IconUri = icon, SourceKey = sourceKey };
			UnknownLiveStreamArgs args = new UnknownLiveStreamArgs() { UnknownStateInfo = CurrentUnknownStateInfo };
			ThreadAssist.ProxyToMainIfNotNull (EncounteredUnknownLiveStreamState, (handler) => handler (this, args));
		}
		#endregion
		
		
		
		#region Player Properties
		
		public virtual MasterStatus MasterStatus {
			get {
				return master_status;
			}
			protected set {
				// Assigning the current value again raises nothing; a real change passes both old
				// and new values to OnMasterPlayerChanged.
				if (master_status != value) {
					var old = master_status;
					master_status = value;
					OnMasterPlayerChanged(old, value);
				}
			}
		}

		public PlayerStatus PreviousStatus { get; protected set; }
		public PlayerStatus CurrentStatus { get; protected set; }
		public TimeSpan Duration { get; protected set; }
		public TimeSpan Position { get; protected set; }
		
		public abstract bool CanPause { get; }
		public abstract bool CanSeek { get; }
		
		public double DownloadProgress { get; protected set; }
		
		public abstract string MasterPlayerName { get; }
		
		public string StreamQuality { get; protected set; }
		
		/// <summary>
		/// By default there is no sleep timer: it reports disabled with zero time left, and both
		/// setters do nothing until overridden.
		/// </summary>
		public virtual bool SleepTimerEnabled { get { return false; } }
		public virtual TimeSpan SleepTimerTimeRemaining { get { return TimeSpan.Zero; } }
		public virtual void DisableSleepTimer() { }
		public virtual void SetSleepTimer(TimeSpan t) { }
		#endregion
		
		#region Volume
		
		public abstract double Volume{ get; set; }
		
		#endregion






		/// <summary>
		/// All three flags come only from CurrentStatus, which Play, Pause, Stop and subclasses
		/// set.
		/// </summary>
		public bool IsPlaying {
			get { return CurrentStatus.IsPlaying (); }
		}
		
		public bool IsPaused {
			get { return CurrentStatus == PlayerStatus.Paused; }
		}
		
		public bool IsBuffering {
			get { return CurrentStatus.IsBuffering (); }
		}
		
		// Sends a play event to Segment.io, unless the properties are the same as the ones sent last time.
		protected void SendSegmentIOTrackingInfo (Source source, ObjectKey objectKey, int trackIndex = -1, bool isStation = false)
		{
			// Any exception while building or sending is caught and logged, so tracking never
			// makes a playback call fail.
			try {
				if (Session.Metrics != null) {
				var props = new Dictionary<String, Object>();
				string fromId = string.Empty;
				string pageLocation = string.Empty;
				
				// The track check matches CurrentTrack's. When trackIndex is invalid, the default
				// -1 included, objectName falls back to the source name.
				if(source != null){
					fromId = source.TypedObjectKey.Key.ToString();
					Track track = null;
					if(source.HasLoadedTracks && ((source.TrackKeys == null || source.Tracks.Count == source.TrackKeys.Length) &&
						 (trackIndex >= 0 && trackIndex < source.Tracks.Count))){
						track = source.Tracks[trackIndex];
						props.Add("artistName", track.ArtistName);
						props.Add("objectName", track.Name);
					}else{
						props.Add("objectName", source.Name);
					}
					props.Add("objectTypeName", source.GetType().Name);
					// pageLocation takes the source Uri first, then the track Uri, else an empty
					// string; it is added only when a source is given.
					if(source.Uri != null) {
						pageLocation = source.Uri.ToString();
					}else if(track != null && track.Uri != null ) {
						pageLocation = track.Uri.ToString();
					}
					props.Add("pageLocation", pageLocation);
				}
				
				// An explicit object key replaces the source key as objectKey, and trackIndex is
				// recorded only alongside it and only when 0 or more.
				if(objectKey != null){
					fromId = objectKey.ToString();
					if(trackIndex >= 0){
						props.Add("trackIndex", trackIndex);
					}
				}
				
				// With neither a source nor a key, objectKey is left out entirely.
				if(fromId != string.Empty){
					props.Add("objectKey", fromId);
				}
				props.Add("isStation", isStation);
				
				props.Add("remote", MasterStatus == Selbevio.Player.MasterStatus.Elsewhere);
				
				// Keys and values are compared as strings against the last send. For example,
				// pressing Play twice on the same source with unchanged master status builds equal
				// sets, so the second is skipped. last_sent_properties changes only when an event
				// is actually sent.
				if(last_sent_properties != null && props.Keys.Stringify().Equals(last_sent_properties.Keys.Stringify ())
					&& props.Values.Stringify().Equals(last_sent_properties.Values.Stringify())){
					// no need to send, properties are the same as last time
					return;
				}
				last_sent_properties = props;
				Session.Metrics.SendSegmentEvent(SegmentIOEventType.Play, props);
				}
			} catch (Exception ex) {
				Log.Wtf (TAG, ex.Message);
			}
		}
	}
}
