using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using Hyena;
using Hyena.Json;

using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Local;

namespace Syroza.Selbevio.Player.StateManagement
{
	/// <summary>
	/// Manages player state and handles appropriate interaction with 
	/// service to get and update state
	/// </summary>
	public sealed class PlayerStateManager : INotifyPropertyChanged
	{
		private const string TAG = "PlayerStateManager";

		private readonly TimeSpan SAVE_DEBOUNCE_WAIT = TimeSpan.FromMilliseconds (200);
		private readonly TimeSpan CHECK_IF_UPDATE_NEEDED_DEBOUNCE_WAIT = TimeSpan.FromMilliseconds (200);
		private readonly TimeSpan ADD_TO_QUEUE_DEBOUNCE_WAIT = TimeSpan.FromMilliseconds (100);

		private readonly int IDEAL_POSITION_IN_STATION = 1;

		private static readonly FileStorage player_store = FileStorage.GetStorage (FileStorageType.Internal, "player");

		private PlayerState current_player_state = new PlayerState ();

		private IList<ObjectKey> keys_to_queue = new List<ObjectKey> ();
		
		private readonly object monitor = new object ();

		private bool update_pending;
		private bool is_busy;

		private bool dirty_queue;

		private PlayerStateManagerConnectionStatus connection_status = PlayerStateManagerConnectionStatus.Online;
		private ObjectKey[] offline_collection_station_track_keys;

		private ICancelable debounced_save_state;
		private ICancelable debounced_add_to_queue;
		private ICancelable debounced_check_if_update_needed;

		private readonly bool is_foreground;

		public PlayerStateManager (bool isForeground)
		{
			this.is_foreground = isForeground;

			this.CanSave = true;
		}

		public bool CanSave { get; set; }

		private bool is_loading_from_disk;

		public bool IsLoadingFromDisk {
			get {
				lock (monitor) {
					return this.is_loading_from_disk;
				}
			}
			private set {
				lock (monitor) {
					this.is_loading_from_disk = value;
				}
			}
		}

		private bool is_extending_station;

		public bool IsExtendingStation {
			get {
				lock (monitor) {
					return this.is_extending_station;
				}
			}
			private set {
				lock (monitor) {
					this.is_extending_station = value;
				}
			}
		}

		/// <summary>
		/// Version of our player state
		/// </summary>
		public int Version {
			get { return this.current_player_state == null ? -1 : this.current_player_state.Version; }
			private set { this.current_player_state.Version = value; }
		}

		/// <summary>
		/// Version of our queue
		/// </summary>
		public int QueueVersion {
			get { return this.current_player_state == null ? -1 : this.current_player_state.QueueVersion; }
			private set { this.current_player_state.QueueVersion = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether we're shuffling our current source
		/// </summary>
		/// <value><c>true</c> if we're shuffling our current source; otherwise, <c>false</c>.</value>
		public bool Shuffle {
			get { return this.current_player_state.Shuffle; }
			set {
				if(this.current_player_state.Shuffle != value) {
					this.current_player_state.Shuffle = value;
					NotifyPropertyChanged ("Shuffle");
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether we're autoplaying our current source
		/// </summary>
		/// <value><c>true</c> if we're autoplaying our current source; otherwise, <c>false</c>.</value>
		public bool AutoPlay {
			get { return this.current_player_state.AutoPlay; }
			set {
				if(this.current_player_state.AutoPlay != value) {
					this.current_player_state.AutoPlay = value;
					NotifyPropertyChanged ("AutoPlay");
				}
			}
		}

		/// <summary>
		/// Gets or sets the repeat mode
		/// </summary>
		public RepeatMode Repeat {
			get { lock (this.monitor) { return this.current_player_state.Repeat; } }
			set {
				if(this.current_player_state.Repeat != value) {
					this.current_player_state.Repeat = value;
					NotifyPropertyChanged ("Repeat");
				}
			}
		}

		/// <summary>
		/// Current position in our <see cref="CurrentSource"/>
		/// </summary>
		public int CurrentSourcePosition {
			get { lock (this.monitor) { return this.current_player_state.CurrentSourcePosition; } }
			set {
				if(this.current_player_state.CurrentSourcePosition != value) {
					this.current_player_state.CurrentSourcePosition = value;
					NotifyPropertyChanged ("CurrentSourcePosition");
					// When the station is the current source, the source position is also the
					// station position, so listeners of both are told.
					if(IsStationCurrentSource) {
						NotifyPropertyChanged ("CurrentStationPosition");
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets our position inside of the current station
		/// </summary>
		public int CurrentStationPosition {
			get { lock (this.monitor) { return this.current_player_state.CurrentStationPosition; } }
			set {
				if(this.current_player_state.CurrentStationPosition != value) {
					this.current_player_state.CurrentStationPosition = value;
					NotifyPropertyChanged ("CurrentStationPosition");
				}
			}
		}

		/// <summary>
		/// Current station preset
		/// </summary>
		public int PresetIndex {
			get { return this.current_player_state.PresetIndex; }
			private set { this.current_player_state.PresetIndex = value; }
		}

		/// <summary>
		/// Gets the source we're currently playing from
		/// </summary>
		public Source CurrentSource {
			get { return this.current_player_state.CurrentSource; }
		}

		/// <summary>
		/// Convenience method that sets both the source and its playback keys
		/// </summary>
		public void SetCurrentSource (Source source, bool offlineOnly = false)
		{
			List<PlaybackKey> keys = null;
			if(source != null) {
				keys = offlineOnly ? source.OfflinePlaybackKeys : source.PlaybackKeys;
			}
			SetCurrentSource (source, keys, offlineOnly);
		}

		/// <summary>
		/// Sets both currently playing source and its playback keys
		/// </summary>
		public void SetCurrentSource (Source source, List<PlaybackKey> keys, bool offlineOnly)
		{
			Log.Info (TAG, "Set Current Source={0}, OfflineOnly={1}, CanSave={2}, Foreground={3}",
				source, offlineOnly, CanSave, is_foreground);

			if (!CanSave) {
				return;
			}

			var source_changed = false;
			var keys_changed = false;
			var offlineonly_changed = false;

			lock(this.monitor) {
				source_changed = this.CurrentSource != source;
				// A new source always counts as changed keys; for the same source, keys are
				// compared item by item, and a null current key list is not counted as a change.
				keys_changed = source_changed || PlaybackKeys != null && !PlaybackKeys.SequenceEqual (keys);
				offlineonly_changed = OfflineOnly != offlineOnly;
				if(source_changed || keys_changed || offlineonly_changed) {
					this.current_player_state.SetCurrentSource (source, keys, offlineOnly);
				}
			}

			if(source_changed) {
				NotifyPropertyChanged ("CurrentSource");
				// A new source starts again at position 0.
				CurrentSourcePosition = 0;
				if(source is Station) {
					NotifyPropertyChanged ("Station");
				}
			}

			if(keys_changed) {
				NotifyPropertyChanged ("PlaybackKeys");
			}

			if(offlineonly_changed) {
				NotifyPropertyChanged ("OfflineOnly");
			}
		}

		/// <summary>
		/// Current playback key
		/// </summary>
		public PlaybackKey CurrentPlaybackKey {
			get { 
				lock (this.monitor) {
					var keys = this.PlaybackKeys;
					var position = this.CurrentSourcePosition;
					// A position past the end of the key list gives PlaybackKey.Empty instead of
					// throwing.
					if(this.CurrentSource != null && keys != null && position < keys.Count) {
						return keys[position];
					}
				}
				return PlaybackKey.Empty;
			}
		}

		/// <summary>
		/// Gets the queue and manages appropriate queue saving
		/// </summary>
		/// <value>The queue.</value>
		public List<ObjectKey> Queue {
			get { return this.current_player_state.Queue; }
			private set { this.current_player_state.Queue = value; }
		}

		/// <summary>
		/// Gets the playback keys from the current source
		/// </summary>
		public List<PlaybackKey> PlaybackKeys {
			get { return this.current_player_state.PlaybackKeys; }
		}

		public bool OfflineOnly {
			get { return this.current_player_state.OfflineOnly; }
		}

		/// <summary>
		/// Gets the station that we're using
		/// </summary>
		/// <value>The station.</value>
		public Station Station {
			get { return this.current_player_state.Station; }
		}

		/// <summary>
		/// Gets a value indicating whether the player's current source is the player's station
		/// </summary>
		/// <value><c>true</c> if this instance is station current source; otherwise, <c>false</c>.</value>
		public bool IsStationCurrentSource {
			get { return this.current_player_state.IsStationCurrentSource; }
		}

		/// <summary>
		/// Moves to the OFFLINE state, canceling any pending requests
		/// and deleting any pending item ids
		/// </summary>
		public void GoOffline ()
		{
			lock (this.monitor)
			{
				if (!this.CanSave || this.connection_status == PlayerStateManagerConnectionStatus.Offline) {
					return;
				}
				this.connection_status = PlayerStateManagerConnectionStatus.Offline;

				if (this.debounced_check_if_update_needed != null) {
					this.debounced_check_if_update_needed.Cancel ();
					this.debounced_check_if_update_needed = null;
				}

				if (this.debounced_save_state != null) {
					this.debounced_save_state.Cancel ();
					this.debounced_save_state = null;
				}

				// Versions of -1 mark the offline state as older than any server version, so the
				// next sync treats the server copy as newer.
				this.Version = -1;
				this.QueueVersion = -1;
			}

			PerformSaveState (delegate(bool success) { }, saveToServer: false);
		}

		/// <summary>
		/// Begins a process that will merge with Online server state
		/// once we complete this process
		/// </summary>
		public void StartTransitionToOnline ()
		{
			lock (this.monitor) {
				if(this.connection_status != PlayerStateManagerConnectionStatus.Offline) {
					return;
				}
				this.connection_status = PlayerStateManagerConnectionStatus.OfflineToOnlineTransitioning;

				var station = this.Station as TasteProfileStation;
				if(station != null && station.IsOfflineGenerated) {
					this.offline_collection_station_track_keys = station.TrackKeys;
				} else {
					this.offline_collection_station_track_keys = null;
				}
			}

			CheckIfUpdateNeeded ();
		}

		/// <summary>
		/// Completes state transition from OFFLINE <-> ONLINE based on result of syncing player stats
		/// with server during ongoing boot process 
		/// </summary>
		public void EndTransitionToOnline (MasterStatus masterStatus)
		{
			lock(this.monitor) {
				if(this.connection_status != PlayerStateManagerConnectionStatus.OfflineToOnlineTransitioning) {
					return;
				}
			}

			// When this player is not the master, the server state wins outright; otherwise local
			// offline changes are merged over it.
			if(masterStatus == MasterStatus.Elsewhere || masterStatus == MasterStatus.NotReady) {
				lock(this.monitor) {
					if(this.server_state_copy != null) {
						ApplyPlayerState (this.server_state_copy, true);
						this.server_state_copy = null;
					}
					this.connection_status = PlayerStateManagerConnectionStatus.Online;
				}
			} else {
				lock(this.monitor) {
					if(this.server_state_copy != null) {
						MergeWithServerState (this.server_state_copy);
						this.server_state_copy = null;
					} else {
						// The server reply has not arrived yet; DownloadAndApplyStateFromServer
						// sees this status and merges when it does.
						this.connection_status = PlayerStateManagerConnectionStatus.OnlineAwaitingServerState;
					}
				}
			}
		}

		private PlayerState server_state_copy;

		/// <summary>
		/// This method will attempt to move local state (consisting of all 
		/// data its language contains) onto a new player state and then finally 
		/// apply this state to the current_player_state
		/// </summary>
		/// <param name="serverState">Server state to merge with local state</param>
		private void MergeWithServerState (PlayerState serverState)
		{
			// Apply Offline -> Online Changes
			if (serverState != null) {
				lock (this.monitor) {
					// The local source, position, keys and offline flag are captured before
					// ApplyPlayerState replaces current_player_state, so they can be laid back
					// over the server state.
					var tmp_current_source = this.CurrentSource;
					var tmp_current_source_position = this.CurrentSourcePosition;
					var tmp_offline_only = this.OfflineOnly;
					var tmp_keys = this.PlaybackKeys;

					// This variable wraps performing the re-application of source, which is the same
					// whether we are setting a new station or setting a source that's not a station
					Action apply_source = 
						delegate () {
							Log.Info (TAG, "MergeWithServerState: Applying {0} to Server State, CanSave={1}, Foreground={2}",
								tmp_current_source, CanSave, is_foreground);
							lock(monitor) {
								SetCurrentSource (tmp_current_source, tmp_keys, tmp_offline_only);
								this.CurrentSourcePosition = tmp_current_source_position;
							}
						};

					// Local offline changes are only reapplied when the server moved ahead; an
					// equal or older server version leaves the local state as it is.
					if (serverState.Version > this.current_player_state.Version) {
						ApplyPlayerState (serverState, false);

						if (tmp_current_source is Station) {
							UserCollectionStation user_collection_station = tmp_current_source as UserCollectionStation;
							// An offline-generated collection station keeps the tracks it was
							// playing offline, so track positions stay valid after the server
							// state is applied.
							if(user_collection_station != null && this.offline_collection_station_track_keys != null) {
								Log.Info (TAG, "MergeWithServerState: Applying {0} Offline Station Tracks to Server State, CanSave={1}, Foreground={2}",
									tmp_current_source, CanSave, is_foreground);
								user_collection_station.TrackKeys = this.offline_collection_station_track_keys;
								// Tracks is cleared so it is rebuilt from the restored TrackKeys
								// and not from the server list.
								user_collection_station.Tracks = null;
								this.offline_collection_station_track_keys = null;
							}
							this.SetStation (tmp_current_source, apply_source);
						} else {
							apply_source();
						}
					}
				}
			}

			// The connection status becomes Online only after the merged state has been saved, so
			// a check that runs in between still sees the transition.
			if (Session.IsSelbevioServiceAccessible) {
				this.ScheduleSaveState (delegate(bool success) {
					lock (this.monitor) {
						this.connection_status = PlayerStateManagerConnectionStatus.Online;
					}
				});
			} else {
				lock (this.monitor) {
					this.connection_status = PlayerStateManagerConnectionStatus.Online;
				}
			}
		}

		/// <summary>
		/// Determines for each index whether the matching key is at that index
		/// in the queue. Indices that are out of bounds or hold a different
		/// key are ignored.
		/// </summary>
		/// <returns>Indices that are valid and match their key</returns>
		/// <param name="indices">Indices of the items</param>
		/// <param name="keys">Keys expected at those indices</param>
		private int[] ValidateItemsToBeRemovedFromQueue (int[] indices, ObjectKey[] keys)
		{
			// Each index is paired with the key at the same position, so arrays of different
			// length cannot be matched and nothing is removed.
			if(indices.Count () != keys.Count ()) {
				Log.Warning (TAG, "ValidateItemsToBeRemovedFromQueue called with {0} indices and {1} keys, ignoring",
					indices.Count (), keys.Count ());
				return null;
			}

			var items_to_be_removed = new List<int> ();
			for(var i = 0; i < indices.Count (); i++) {
				var index = indices.ElementAt (i);
				var key = keys.ElementAt (i);

				lock(this.monitor) {
					if(Queue == null) {
						return null;
					}

					if(index < 0 || index > Queue.Count - 1) {
						Log.Error (TAG, "Cannot remove index {0}, it is out of bounds", index);
						continue;
					}

					// A queued item is removed only if its key still sits at that index, so a
					// queue that changed since the caller read it does not lose the wrong item.
					if (Queue.ElementAt (index) == key) {
						items_to_be_removed.Add (index);
					} else {
						Log.Warning (TAG, "Remove from queue: Source {0} not at index {1} in queue, {2} is, ignoring",
							key, index, Queue.ElementAt (index));
					}
				}
			}

			return items_to_be_removed.ToArray ();
		}

		/// <summary>
		/// Removes items from the queue if their indices match exactly
		/// </summary>
		public void SafeRemoveItemsFromQueue (int[] indicesToBeRemoved, ObjectKey[] keysToBeRemoved)
		{
			var valid_indices = this.ValidateItemsToBeRemovedFromQueue (indicesToBeRemoved, keysToBeRemoved);
			if (valid_indices == null || valid_indices.Count () == 0) {
				Log.Warning (TAG, "SafeRemoveItemsFromQueue: Not removing any requested items from queue, none were valid");
				return;
			}

			this.RemoveItemsFromQueue (valid_indices);
		}
		
		/// <summary>
		/// Remove specified items from the queue at the specified indices
		/// </summary>
		/// <param name='indices'>
		/// Indices of items to remove from the queue
		/// </param>
		public void RemoveItemsFromQueue (params int[] indices)
		{
			if(indices == null) {
				Log.Warning (TAG, "RemoveItemsFromQueue: indices are null");
				return;
			}

			var modified = false;
			lock (this.monitor)
			{
				foreach (int index in indices.OrderByDescending (i => i)) {
					// Indices are removed from highest to lowest, so no removal shifts an item still
					// to be removed; indices at or past the current count are skipped.
					if(Queue.Count > index) {
						modified = true;
						Queue.RemoveAt (index);
					}
				}

				this.dirty_queue |= modified;
			}

			if(modified) {
				NotifyPropertyChanged ("Queue");
			}
		}

		/// <summary>
		/// Appends items in the list to the list of keys to queue
		/// </summary>
		public void AddObjectKeyToQueue (ObjectKey key)
		{
			lock (monitor) {
				this.keys_to_queue.Add (key);
				// Keys added within 100 ms are gathered in keys_to_queue and added to the queue in
				// one batch, with one notification.
				this.debounced_add_to_queue = Hyena.Future.Debounce (
				                    this.debounced_add_to_queue,
				                    ADD_TO_QUEUE_DEBOUNCE_WAIT,
				                    delegate {
										lock(monitor) {
											if(Queue == null) {
												Queue = new List<ObjectKey>(keys_to_queue);
											} else {
												Queue.AddRange (keys_to_queue);
											}
											this.keys_to_queue.Clear ();
											this.dirty_queue = true;
										}
										
										NotifyPropertyChanged ("Queue");
									},
				                    ThreadAssist.ProxyToMain);
			}
		}

		/// <summary>
		/// Enqueues the current source at the top of the queue
		/// </summary>
		public void EnqueueCurrentSource ()
		{
			lock(monitor) {
				var source = CurrentSource;
				if(source == null) {
					Log.Warning (TAG, "EnqueueCurrentSource: Called without a source!");
					return;
				}

				var ObjectKey = CurrentSource.ObjectKey;
				if(Queue == null) {
					Queue = new List<ObjectKey> { ObjectKey };
				} else {
					Queue.Insert (0, ObjectKey);
				}
				this.dirty_queue = true;
			}

			NotifyPropertyChanged ("Queue");
		}

		/// <summary>
		/// Moves an an index in the queue to another index in the queue
		/// </summary>
		/// <param name='srcIndex'>
		/// The source location of the item to be moved.
		/// </param>
		/// <param name='dstIndex'>
		/// The destination index of the item
		/// </param>
		public void MoveItemInQueue (int srcIndex, int dstIndex)
		{
			if(srcIndex == dstIndex) {
				return;
			}

			lock (monitor)
			{
				if(Queue == null) {
					Log.Error (TAG, "MoveItemInQueue: Called with no queue!");
					return;
				}
				
				// Both indices must be inside the current queue; after RemoveAt the insert at
				// dstIndex is still in range, since the count is one lower.
				if(Queue.Count <= srcIndex || Queue.Count <= dstIndex) {
					Log.Error (TAG, "MoveItemInQueue: Called with invalid arguments, src={0}, dst={1}, count={2}",
					          srcIndex, dstIndex, Queue.Count);
					return;
				}
				
				var item = Queue[srcIndex];
				if (item == null) {
					Log.Error (TAG, "MoveItemInQueue: No source entry at src={0}", srcIndex);
					return;
				}
					
				Queue.RemoveAt (srcIndex);
				Queue.Insert (dstIndex, item);
				this.dirty_queue = true;
			}
			
			NotifyPropertyChanged ("Queue");
		}

		/// <summary>
		/// Clears current queue
		/// </summary>
		public void ClearQueue ()
		{
			var modified = false;
			lock (monitor) 
			{
				if (Queue != null && Queue.Count > 0) {
					Queue.Clear ();
					this.dirty_queue = modified = true;
				}
			}

			if(modified) {
				NotifyPropertyChanged ("Queue");
			}
		}

		/// <summary>
		/// Individually set a station that will take effect on the current source if used
		/// </summary>
		public void SetStation (ObjectKey key, Action callback)
		{
			// Read before SetStation replaces the station, so an empty new station can still clear
			// a current source that was the old station.
			var station_current_source = this.IsStationCurrentSource;
			current_player_state.SetStation (key, delegate {
				callback ();
				NotifyPropertyChanged ("Station");
				EventHandler<Selbevio.Data.Models.ModelLoadedEventArgs> tracks_loaded = null;
				// The handler removes itself after the first Loaded event, so StationTracks is
				// raised once for each station change.
				tracks_loaded = delegate (object o, Selbevio.Data.Models.ModelLoadedEventArgs e) {
					this.Station.Tracks.Loaded -= tracks_loaded;
					NotifyPropertyChanged ("StationTracks");
				};
				if (this.Station.ObjectKey == ObjectKey.Empty) {
					if (station_current_source) {
						this.SetCurrentSource (null);
					}
					return;
				}
				if (this.Station.TrackKeys != null && this.Station.TrackKeys.Length > 0) {
					this.Station.Tracks.Loaded += tracks_loaded;
				}
			});
		}

		/// <summary>
		/// Removes the track from station.
		/// </summary>
		public void RemoveTrackFromStation (ObjectKey trackKey, bool extendStation)
		{
			if(trackKey == ObjectKey.Empty) {
				Log.Error (TAG, "RemoveTrackFromStation: Trying to remove an empty track!");
				return;
			}

			lock(this.monitor) {
				bool update_playback_keys = this.IsStationCurrentSource;
				if(this.Station == null || this.Station == ObjectKey.Empty) {
					Log.Error (TAG, "RemoveTrackFromStation: Trying to remove a track from an invalid station: {0}", Station);
					return;
				}

				int index = this.Station.Tracks.IndexOf (trackKey);
				if(index < 0) {
					Log.Error (TAG, "RemoveTrackFromStation: Station doesn't contain our specified track: {0}", trackKey);
					return;
				}

				this.Station.Tracks.Remove (trackKey);
				var track_keys = new List<ObjectKey> (this.Station.Tracks.Count);
				foreach (Track track in this.Station.Tracks) {
					track_keys.Add (track.ObjectKey);
				}
				this.Station.TrackKeys = track_keys.ToArray ();

				if(update_playback_keys) {
					// Tracks after the removed one move up by one, so a position beyond it is
					// moved back to stay on the same track.
					if(this.CurrentSourcePosition > index) {
						this.CurrentSourcePosition--;
					}
					this.SetCurrentSource (this.Station, this.OfflineOnly);
				} else {
					if(this.CurrentStationPosition > index) {
						this.CurrentStationPosition--;
					}
					NotifyPropertyChanged ("Station");
				}
				NotifyPropertyChanged ("StationTracks");
			}

			if(extendStation) {
				this.ExtendStation ();
			}
		}

		/// <summary>
		/// Changes the preset mode of our current station. 
		/// </summary>
		public void ChangeStationPreset (int newPresetIndex, Action<bool> callback)
		{
			if(this.Station == null || this.Station.HasPresets == false) {
				Log.Warning (TAG, "ChangeStationPreset called when station null or has no presets.");
				return;
			}

			lock(this.monitor)
			{
				// The preset is stored even when an extension is running and the call returns
				// false, so the next generation uses it.
				this.PresetIndex = newPresetIndex;

				if (this.IsExtendingStation) {
					callback (false);
					return;
				}
				
				this.IsExtendingStation = true;
			}

			var fetchedStationKey = this.Station.ObjectKey;
			var currentStationTrackKeys = this.Station.TrackKeys;
			var idealSize = this.IDEAL_POSITION_IN_STATION;
			SelbevioServices.WebService.GenerateStation (
				fetchedStationKey,
				currentStationTrackKeys,
				idealSize,
				newPresetIndex,
				delegate(SelbevioResult<Station> result) {
				try {
					lock(this.monitor)
					{
						// If the current source is no longer a station, or no longer the same station, we cancel
						if (this.CurrentSource == null || this.CurrentSource.ObjectKey != fetchedStationKey) {
							Log.Info (TAG, "Finished changing station preset, but station is no longer current source.");
							callback (false);
							return;
						}
					}

					if (result.Success && result.Result != null) {

						int currentStationPosition = this.CurrentSourcePosition;

						var new_tracks = new List<Track>(currentStationPosition + 1);
						// We want all the played tracks at the front of the station
						for(int i = 0; i <= currentStationPosition; i++) {
							new_tracks.Add (Station.Tracks[i]);
						}
						Station.Tracks.Clear ();
						Station.Tracks.AddRange (new_tracks);
						Station.Tracks.AddRange (result.Result.Tracks);
						Station.TrackKeys = Station.Tracks.Select (track => track.ObjectKey).ToArray ();

						lock (this.monitor)
						{
							if(this.CurrentSource.ObjectKey == fetchedStationKey) {
								MergeStationRestrictions (result.Result);
								// The position is capped at IDEAL_POSITION_IN_STATION (1), as
								// ExtendStation aims for.
								if (this.CurrentSourcePosition > this.IDEAL_POSITION_IN_STATION) {
									this.CurrentSourcePosition = this.IDEAL_POSITION_IN_STATION;
								}
								this.SetCurrentSource (this.Station, this.OfflineOnly);
							}
						}

						ThreadAssist.ProxyToMainAlways (() => {
							callback (result.Success);
						});
					} else {
						Log.Error (TAG, "GenerateStation failed when trying to change station preset");
						callback (false);
					}
				} catch(Exception e) {
					Log.Wtf (TAG, e, "Changing station preset threw exception", e.Message);
					callback (false);
				} finally {
					this.IsExtendingStation = false;
				}
			});
		}

		/// <summary>
		/// Extends the station to the desired ideal length.
		/// </summary>
		public void ExtendStation (Action callback = null)
		{
			if(!IsStationCurrentSource || 
               !Session.IsSelbevioServiceAccessible ||
               this.Station == null || 
			   this.Station == ObjectKey.Empty ||
			   this.Station.TrackKeys == null ||
			   this.Station.TrackKeys.Length == 0) {
				if(callback != null) {
					callback ();
				}
				return;
            }

			var idealSize = (int) this.Station.Length;
			var idealPosition = this.IDEAL_POSITION_IN_STATION;

			int trackKeysCount = this.Station.TrackKeys.Length;
			
			// No request is needed when the player is still at or before the ideal position, is
			// not on the last slot and the station already has its full length.
			if (this.CurrentStationPosition <= idealPosition && 
                this.CurrentStationPosition < idealSize - 1 && 
			    trackKeysCount >= idealSize) {
				
				if (callback != null) {
					callback ();
				}
				return;
			}

			lock(this.monitor) {
				if(this.IsExtendingStation) {
					return;
				}

				this.IsExtendingStation = true;
			}
			
			ObjectKey fetchedStationKey = this.Station.ObjectKey;
			// Tracks played past the ideal position are trimmed from the front and replaced. For
			// example, Length 20 with 18 keys at position 5 asks for 2 + 4 = 6 tracks.
			var extendAmount = Math.Max (this.CurrentStationPosition - idealPosition, 0);
			var extendSize = Math.Max (idealSize - trackKeysCount, 0) + extendAmount;

			Log.Info (TAG, "Extending station by {0} tracks, CanSave={1}, Foreground={2}",
				extendSize, CanSave, is_foreground);

			SelbevioServices.WebService.GenerateStation (fetchedStationKey,
			                                                  this.Station.TrackKeys,
			                                                  extendSize,
			                                                  this.Station.HasPresets ? (int?)this.PresetIndex : null,
			                                                  delegate(SelbevioResult<Station> result) {
				try {
					OnExtendStationComplete (fetchedStationKey, idealPosition, idealSize, result);
				} catch(Exception e) {
					Log.Error (TAG, e, "Exception in OnExtendStationComplete");
				} finally {
					this.IsExtendingStation = false;
					if(callback != null) {
						callback ();
					}
				}
			});
		}

		private void OnExtendStationComplete (ObjectKey stationKey, int idealPosition, int idealSize, SelbevioResult<Station> result)
		{
			var tp_station = this.Station as TasteProfileStation;
			if(tp_station != null) {
				tp_station.IsOfflineGenerated = false;
			}

			// The station may have changed while the request ran; the result only applies to the
			// station it was asked for.
			if (this.Station == null || this.Station != stationKey) {
				return;
			}

			if (this.CurrentStationPosition <= idealPosition && 
			    this.CurrentStationPosition < idealSize - 1 && 
			    this.Station.TrackKeys.Length >= idealSize) {

				return;
			}

			if (result != null && result.Success && result.Result != null) {
				Log.Info (TAG, "Applying generated station tracks to current station, CanSave={0}, Foreground={1}", CanSave, is_foreground);
				var source_is_station = this.IsStationCurrentSource;
				ListModel<Track> new_tracks = result.Result.Tracks;
				try {
					lock (this.monitor)
					{
						// Removing extendAmount tracks from the front and lowering the position by
						// the same amount keeps the same track playing, now at the ideal position.
						int extendAmount = Math.Max (0, this.CurrentStationPosition - idealPosition);
						for(int i = 0; i < extendAmount; i++) {
							this.Station.Tracks.RemoveAt (0);
						}
						this.Station.Tracks.AddRange (new_tracks);
						var track_keys = new List<ObjectKey> (this.Station.Tracks.Count);
						foreach (Track track in this.Station.Tracks) {
							track_keys.Add (track.ObjectKey);
						}
						this.Station.TrackKeys = track_keys.ToArray ();
						MergeStationRestrictions (result.Result);

						if(source_is_station) {
							this.SetCurrentSource (this.Station, this.OfflineOnly);
							this.CurrentSourcePosition -= extendAmount;
						} else {
							this.CurrentStationPosition -= extendAmount;
							NotifyPropertyChanged ("Station");
						}
						NotifyPropertyChanged ("StationTracks");
					}
				} catch(Exception e) {
					Log.Error (TAG, e, "Exception extending station with result, CanSave={0}, Foreground={1}", CanSave, is_foreground);
				}
			} else {
				var exception = result != null ? result.Exception : null;
				Log.Error (TAG, exception, "Failed to extend radio station, CanSave={0}, Foreground={1}", CanSave, is_foreground);
			}
		}

		private void MergeStationRestrictions (Station newStation)
		{
			if(this.Station == null || newStation == null) {
				Log.Warning (TAG, "MergeStationRestrictions failed. Passed a null station.");
				return;
			} 
			
			if(this.Station.ObjectKey != newStation.ObjectKey) {
				Log.Warning (TAG, "MergeStationRestrictions failed. Not the same station");
				return;
			}

			if (newStation.HasRestrictions) {
				// Restrictions from the server replace local ones only when the station had none
				// or its skips need resetting, so skips already used are not reset early.
				if (!this.Station.HasRestrictions || this.Station.SkipResetRequired) {
					this.Station.SetRestrictions (newStation.Skips, newStation.DmcaStartTime, newStation.SecondsUntilSkipsReset);
				}
			} else if(this.Station.HasRestrictions) {
				this.Station.DisableRestrictions ();
			}
		}

		/// <summary>
		/// Loads our player state, either from disk, or server, while also checking if an update is needed
		/// </summary>
		public void LoadStateFromDisk ()
		{
			lock(this.monitor) {
				if (this.is_busy) {
					return;
				}
				this.is_busy = true;
				this.IsLoadingFromDisk = true;
			}

			Action process_saved_state = delegate {
				// If we're actively offline, get the last offline state
				if (!Session.IsSelbevioServiceAccessible || !Session.IsAuthenticated) {
					this.GoOffline ();
					lock (this.monitor) {
						this.IsLoadingFromDisk = false;
						this.is_busy = false;
					}

					this.OnLoadFromDiskComplete ();
					this.OnStateLoadComplete (true);
				} else {
					this.IsLoadingFromDisk = false;
					this.OnLoadFromDiskComplete ();
					// is_busy stays set until the server download finishes, so saves queued during
					// startup wait for it.
					DownloadAndApplyStateFromServer (delegate() {
						lock(this.monitor) {
							this.is_busy = false;
						}
					});
				}
			};

			this.GetSavedState (delegate(JsonObject savedState) {
				if(savedState != null) {
					SetCurrentPlayerStateFromJson (savedState, delegate {
						NotifyPropertyChanged ("PlaybackKeys", false);
						process_saved_state ();
					});
				} else {
					process_saved_state ();
				}
			});
		}

		/// <summary>
		/// Reloads local player state based on playerState provided
		/// </summary>
		/// <param name="playerState">Player state in JsonObject form</param>
		public void ReloadFromJsonObject (JsonObject playerState, Action callback)
		{
			Log.Info (TAG, "Reloading state from JSON, CanSave={0}, Foreground={1}", CanSave, is_foreground);
			this.SetCurrentPlayerStateFromJson (playerState, callback);
		}

		/// <summary>
		/// Load player state from the server
		/// </summary>
		private void DownloadAndApplyStateFromServer (Action lockedCallback)
		{
			var current_player_state_version = -1;
			var current_queue_version = -1;
			lock (this.monitor) {
				current_player_state_version = this.Version;
				current_queue_version = this.QueueVersion;
			}

			SelbevioServices.WebService.GetPlayerState (delegate(SelbevioResult<JsonObject> result) {
				if (result != null && result.Success) {
					var server_state = new PlayerState (result.Result);
					lock (this.monitor) {
						// While moving from offline to online, the server state is parked in
						// server_state_copy until EndTransitionToOnline decides whether to apply
						// or merge it.
						if(this.connection_status == PlayerStateManagerConnectionStatus.OfflineToOnlineTransitioning) {
							this.server_state_copy = server_state;
							lockedCallback ();
							return;
						} else if(this.connection_status == PlayerStateManagerConnectionStatus.OnlineAwaitingServerState) {
							MergeWithServerState (server_state);
							lockedCallback ();
							return;
						}
					}
					// The versions are the ones captured before the request, so a local save that
					// lands during the request does not block applying a newer server state.
					if (current_player_state_version < server_state.Version || current_queue_version < server_state.QueueVersion) {
						lock (this.monitor)
						{
							ApplyPlayerState (server_state, true);
							lockedCallback ();
						}
					} else {
						lock(this.monitor) {
							lockedCallback ();
						}
						OnStateLoadComplete (true);
					}
				} else {
					Log.Error (TAG, "GetPlayerState failed! CanSave={0}, Foreground={1}", CanSave, is_foreground);
					lock(this.monitor) {
						lockedCallback ();
					}
					OnStateLoadComplete (false);
				}
			}, current_player_state_version, current_queue_version);
		}

		/// <summary>
		/// Applies the state to our current_player_state. This method will attempt
		/// to move queues around so that less players end up overwriting queues in the same
		/// listen queue
		/// </summary>
		private void ApplyPlayerState (PlayerState playerState, bool notifyAndSave)
		{
			lock(this.monitor) {
				// Both versions must be newer to take the server state whole; the local queue then
				// stops being dirty because the server queue replaces it.
				if(this.QueueVersion < playerState.QueueVersion && this.Version < playerState.Version) {
					this.current_player_state = playerState;
					this.dirty_queue = false;
				} else if(this.Version < playerState.Version) {
					playerState.Queue = this.Queue;
					this.current_player_state = playerState;
				} else {
					this.Queue = playerState.Queue;
					this.dirty_queue = false;
				}
			}

			if(notifyAndSave) {
				NotifyPropertyChanged ("PlaybackKeys", false);
				this.ScheduleSaveState (delegate(bool success) {
					OnStateLoadComplete (success);
				}, saveToServer: false);
			}
		}
		
		/// <summary>
		/// Sets the player state from PlayerState(json) on a thread pool thread,
		/// then invokes the callback on the main UI thread
		/// </summary>
		/// <param name='playerState'>
		/// Player state.
		/// </param>
		private void SetCurrentPlayerStateFromJson (JsonObject playerState, Action callback)
		{
			var tmp_version = this.Version;
			ThreadAssist.SpawnThreadPool (delegate {
				try {
					var new_state = new PlayerState (playerState);
					lock(this.monitor) {
						// If the version changed while parsing on the pool thread, a newer state
						// was applied meanwhile and the parsed one is dropped.
						if(tmp_version == this.Version) {
							this.current_player_state = new_state;
						}
					}
				} catch(Exception e) {
					Log.Error (TAG, e, "Unable to load player state from JSON, CanSave={0}, Foreground={1}", CanSave, is_foreground);
				}
				ThreadAssist.ProxyToMain (callback);
			});
		}

		/// <summary>
		/// Initiatiate an update check to the server to see if data has changed
		/// </summary>
		public void CheckIfUpdateNeeded ()
		{
			CheckIfUpdateNeeded (-1, -1, true);
		}

		/// <summary>
		/// Initiatiate an update check to the server, proxying its version of state
		/// and seeing if there are any differences that we need to apply. This method
		/// provides data that we can compare before moving on with our update check
		/// </summary>
		public void CheckIfUpdateNeeded (int serverStateVersion, int serverQueueVersion)
		{
			CheckIfUpdateNeeded (serverStateVersion, serverQueueVersion, false);
		}

		/// <summary>
		/// Initializes an upadte check to teh server, proxying its version of state
		/// and seeing if there are any differences that we need to apply. ForceCheck
		/// will start an update without data, direct from the web service
		/// </summary>
		private void CheckIfUpdateNeeded (int serverStateVersion, int serverQueueVersion, bool forceCheck)
		{
			Log.Info (TAG, "Checking if state update needed, serverState: {0}, serverQueue: {1}, forceCheck: {2}, CanSave={3}, Foreground={4}",
				serverStateVersion, serverQueueVersion, forceCheck, CanSave, is_foreground);

			if (!Session.IsSelbevioServiceAccessible || 
				!Session.IsAuthenticated) {
				return;
			}

			var update_needed = false;
			lock (this.monitor) {
				if(this.Version < serverStateVersion  || this.QueueVersion < serverQueueVersion || forceCheck) {
					update_needed = true;
				}
			}

			if(update_needed) {
				lock (this.monitor) {
					// A check that arrives while busy is retried after 200 ms, not dropped.
					if(!is_busy) {
						is_busy = true;
						DownloadAndApplyStateFromServer (delegate() {
							lock(this.monitor) {
								is_busy = false;
							}
						});
					} else {
						this.debounced_check_if_update_needed = Hyena.Future.Debounce (
						                    this.debounced_check_if_update_needed,
						                    CHECK_IF_UPDATE_NEEDED_DEBOUNCE_WAIT,
						                    delegate() {
								CheckIfUpdateNeeded (serverStateVersion, serverQueueVersion, forceCheck);
						},
						ThreadAssist.ProxyToMain);
					}
				}
			}
		}

		/// <summary>
		/// Gets the a previous cached player state from disk
		/// </summary>
		private void GetSavedState (Action<JsonObject> callback)
		{
			EventHandler on_store_available = null;
			// The handler removes itself, so the saved state is read only once even if the store's
			// state changes again.
			on_store_available = delegate (object o, EventArgs e) {
				player_store.StateChanged -= on_store_available;
				ThreadAssist.SpawnThreadPool(delegate { 
					try {
						if(!player_store.Has ("state")) {
							ThreadAssist.ProxyToMain (delegate {
								callback(null);
							});
							return;
						}
					
						player_store.GetReadOnlyStream ("state", delegate (object k, Stream stream) { 
							JsonObject json = null;
							try {
								using (var reader = new StreamReader(stream)) {
									json = JsonObject.FromString (reader.ReadToEnd ());
									reader.Close ();
								}
							} catch(Exception e) {
								Log.Error (TAG, e, "Exception deserializing cached player state, CanSave={0}, Foreground={1}", CanSave, is_foreground);
								// A cached state that cannot be parsed is deleted, so later loads
								// do not fail on it again; the callback then gets null.
								player_store.Remove ("state");
							} finally {
								ThreadAssist.ProxyToMain (delegate {
									callback(json);
								});
							}
						});
					} catch(Exception e) {
						Log.Error (TAG, e, "Exception getting stream from player store, CanSave={0}, Foreground={1}", CanSave, is_foreground);
						ThreadAssist.ProxyToMain (delegate {
							callback(null);
						});
					}
				});
			};
			
			if(player_store.IsAvailable) {
				on_store_available (null, EventArgs.Empty);
			} else {
				player_store.StateChanged += on_store_available;
			}
		}

		/// <summary>
		/// Schedules the process of saving player state after a short debounce wait (allowing for
		/// important speedy updates, but reducing mass amount of writes during bootup)
		/// Ensures we're synced with server if service is accessible
		/// </summary>
		public void ScheduleSaveState (Action<bool> callback)
		{
			Log.Info (TAG, "Attempting to save state, CanSave={0}, Foreground={1}", CanSave, is_foreground);
			var master_status = MasterStatus.NotReady;
			if(Session.HasBackgroundProcess && Session.IsInBackgroundProcess) {
				master_status = ImplementationContainer<SelbevioPlayerBackend>.Implementation.MasterStatus;
			} else {
				master_status = SelbevioPlayerFrontend.MasterStatus;
			}
			// Only the master player saves to the server; the others save only to disk.
			ScheduleSaveState (callback, Session.IsSelbevioServiceAccessible && master_status == MasterStatus.Me);
		}

		private void ScheduleSaveState (Action<bool> callback, bool saveToServer = true)
		{
			if(!this.CanSave) {
				return;
			}

			lock(this.monitor) {
				// Calls within 200 ms collapse into one save, so a burst of property changes
				// during startup writes once.
				this.debounced_save_state = Future.Debounce (this.debounced_save_state,
				                                             SAVE_DEBOUNCE_WAIT,
				                                             delegate { PerformSaveState (callback, saveToServer); },
				                                             ThreadAssist.ProxyToMain);
	        }
		}

		/// <summary>
		/// Saves our player state to the server (vastly reducing amount of overall writes to the service)
		/// as well as writing it to a UI-less player-store specifically meant to persist on disk.
		/// </summary>
		private void PerformSaveState (Action<bool> callback, bool saveToServer)
		{
			if(!this.CanSave) {
				Log.Error (TAG, "Save attempted when CanSave={0}, Foreground={1}!", CanSave, is_foreground);
				callback (false);
				return;
			}

			// Only one load or save runs at a time; a save that arrives while busy is remembered
			// in update_pending and scheduled again after the running one ends.
			lock (this.monitor) {
				if (this.is_busy) {
					Log.Info (TAG, "Cannot save state, manager is busy. Rescheduling call. CanSave={0}, Foreground={1}", CanSave, is_foreground);
					this.update_pending = true;
					return;
				}
				this.update_pending = false;
				this.is_busy = true;
			}

			Log.Info (TAG, "PerformSaveState: Saving state, SaveToServer={0}, CanSave={1}, Foreground={2}", saveToServer, CanSave, is_foreground);

			// The state is written to disk first, then sent to the server, then written again so
			// the versions the server returned are kept on disk.
			this.SaveStateToDisk (delegate(bool success) {
				if (success && saveToServer) {
					this.SaveStateToServer (delegate (bool successful) {		
						this.SaveStateToDisk (delegate(bool must_save_to_disk_success) {
							lock (this.monitor) {
								this.is_busy = false;
							}
							callback (must_save_to_disk_success);
						});
						if (this.update_pending) {
							Log.Info (TAG, "Scheduling pending update call. CanSave={0}, Foreground={1}", CanSave, is_foreground);
							this.ScheduleSaveState (callback);
							this.update_pending = false;
						}
					});
				} else {
					lock (this.monitor) {
						this.is_busy = false;
					}
					callback (success);
					// A pending request is rescheduled after the local-only save ends.
					if (this.update_pending) {
						Log.Info (TAG, "Scheduling pending update call. CanSave={0}, Foreground={1}", CanSave, is_foreground);
						this.ScheduleSaveState (callback);
						this.update_pending = false;
					}
				}
			});
		}

		/// <summary>
		/// Save the current player state to disk
		/// </summary>
		private void SaveStateToDisk (Action<bool> callback)
		{
			if(callback == null) {
				throw new ArgumentNullException ("callback", "You must provide a callback function");
			}

			var success = false;
			try {
				if (player_store.IsAvailable) {
					ThreadAssist.SpawnThreadPool (delegate {
						try {
							player_store.GetReadWriteStream ("state", delegate (object k, Stream stream) {
								try {
									// Saving while offline always writes Version -1, so a state
									// written offline never looks as new as a server state.
									if(!Session.IsSelbevioServiceAccessible && this.Version != -1) {
										Log.Warning (TAG, "SaveStateToDisk called with Version: {0}, but we're Offline, so overriding to -1, CanSave={1}, Foreground={2}",
										            this.Version, CanSave, is_foreground);
										this.Version = -1;
									}
									// The store opens the existing file; a shorter state must not
									// leave the tail of the last one behind.
									stream.SetLength (0);
									using (var writer = new StreamWriter (stream)) {
										writer.Write (((JsonObject) current_player_state).ToString ());
										writer.Flush ();
										writer.Close ();
										success = true;
									}
								} catch(Exception e) {
									Log.Error (TAG, e, "Exception trying to store player state, CanSave={0}, Foreground={1}", CanSave, is_foreground);
									player_store.Remove ("state");
								} finally {
									callback (success);
								}
							});
						} catch(Exception e) {
							Log.Error (TAG, e, "Exception getting read/write stream from player store, CanSave={0}, Foreground={1}", CanSave, is_foreground);
							callback (success);
						}
					});
				} else {
					callback (success);
				}
			} catch(Exception e) {
				Log.Error (TAG, e, "Exception when saving player state to disk, CanSave={0}, Foreground={1}", CanSave, is_foreground);
				callback (success);
			}
		}

		/// <summary>
		/// Save the current player state to the server
		/// </summary>
		private void SaveStateToServer (Action<bool> callback)
		{
			if(callback == null) {
				throw new ArgumentNullException ("callback", "Parameter cannot be null");
			}

			var success = false;
			try {
				JsonObject player_state = null;
				JsonArray queue = null;
				// The queue is sent only when it changed since the last send; dirty_queue is reset
				// under the lock so later edits mark it dirty again.
				bool dirty_queue = false;
				lock(this.monitor) {
					this.current_player_state.GetCondensedState (out player_state, out queue);
					dirty_queue = this.dirty_queue;
					this.dirty_queue = false;
				}

				SelbevioServices.WebService.SavePlayerState (
					delegate (SelbevioResult<JsonObject> result) {
						if(result.Success && result.Result != null) {
							// The server assigns new versions on each save; storing them keeps the
							// next version comparison in step with the server.
							this.Version = result.Result.GetValueOrDefault<int>("playerStateVersion");
							this.QueueVersion = result.Result.GetValueOrDefault<int>("queueVersion");
							success = true;
						} else {
							Log.Error (TAG, "Failed to save state to server! CanSave={0}, Foreground={1}", CanSave, is_foreground);
						}
						callback (success);
					}, player_state.ToString (),
					dirty_queue ? queue.ToString () : null);
			} catch(Exception e) {
				Log.Error (TAG, e, "Exception when saving player state to server, CanSave={0}, Foreground={1}", CanSave, is_foreground);
				callback (success);
			}
		}

		public static implicit operator JsonObject(PlayerStateManager playerStateManager)
		{
			return (JsonObject) playerStateManager.current_player_state;
		}

		/// <summary>
		/// Invoked when the player state has been loaded either from disk or web service
		/// </summary>
		public event Action<PlayerStateManager,bool> StateLoadComplete;
		/// <summary>
		/// Handles notification of property changed events
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		public event Action LoadFromDiskComplete;

		/// <summary>
		/// Raises the state load complete event.
		/// </summary>
		private void OnStateLoadComplete (bool success)
		{
			ThreadAssist.ProxyToMainIfNotNull (StateLoadComplete, delegate(Action<PlayerStateManager,bool> handler) {
				handler (this,success);
			});
		}

		/// <summary>
		/// Notifies all listeners that the specified property name has changed
		/// </summary>
		/// <param name='propertyName'>
		/// Property name.
		/// </param>
		private void NotifyPropertyChanged (string propertyName, bool performSave = true)
		{
			ThreadAssist.ProxyToMainAlwaysIfNotNull (PropertyChanged, delegate(PropertyChangedEventHandler handler) {
				handler (this, new PropertyChangedEventArgs (propertyName));
			});

			// Every change notification also schedules a save unless performSave is false, as it
			// is for state loaded from disk or the server.
			if(performSave && CanSave) {
				ScheduleSaveState (delegate (bool result) { });
			}
		}

		private void OnLoadFromDiskComplete ()
		{
			ThreadAssist.ProxyToMainIfNotNull (LoadFromDiskComplete, delegate(Action handler) {
				handler();
			});
		}
	}
}
