/*
 * Keeps a read-only list of the current source's playback keys, copied from the player state
 * manager, along with a shuffled copy whose first entry is the chosen start track. It tracks a
 * current and a next position in whichever of the two lists is active. Sequence turns a load
 * request into a Source: a generated downloads station when offline, the stored station, or a
 * source fetched by key. Load then waits for that source's tracks, and LoadImpl hands the source
 * to the state manager and rebuilds both key lists. Advance moves the position by direction or by
 * explicit index, skips keys that cannot stream, wraps under repeat-all, and at the end of a
 * source falls through to the queue or the station. One monitor guards the lists and positions,
 * and RestoreState waits for the offline audio store and the state manager's disk load before
 * setting positions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Hyena;

using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Ipc.Messages;
using Syroza.Selbevio.Local;
using Syroza.Selbevio.Player.StateManagement;
using Syroza.Util;

namespace Syroza.Selbevio.Player
{
	// This class receives the playback keys from the model container and sequences them
	public class Sequencer : IList<PlaybackKey>
	{
		/// <summary>
		/// Guards both key lists and every read of them; C# lock is reentrant, so the nested locks
		/// taken by Count, CurrentIndex and GetTrackKeyAt on the same thread do not deadlock.
		/// </summary>
		private readonly object monitor = new object();
		const string TAG = "Sequencer";
		/// <summary>
		/// Upper bound on how many offline tracks GenerateDownloadsStation puts into a generated
		/// station.
		/// </summary>
		const int COLLECTION_STATION_COUNT = 1000;
		/// <summary>
		/// A permutation of track_keys with the start track moved to index 0; PrepareShuffle
		/// replaces the whole list rather than editing it.
		/// </summary>
		private List<PlaybackKey> shuffled_track_keys = new List<PlaybackKey> ();
		/// <summary>
		/// Unshuffled copy of the state manager's PlaybackKeys; CanStreamTrackAtIndex looks keys up
		/// here by their SequencerIndex.
		/// </summary>
		private List<PlaybackKey> track_keys = new List<PlaybackKey> ();
		/// <summary>
		/// A position in whichever list PlaybackKeys returns, so under shuffle it is a shuffled
		/// position, not a SequencerIndex.
		/// </summary>
		private int current_index;
		private readonly PlayerStateManager player_state_manager;
		private readonly IOfflineAudio audio_store;

		public Sequencer (PlayerStateManager playerStateManager, IOfflineAudio audioStore)
		{
			player_state_manager = playerStateManager;
			audio_store = audioStore;

			RestoreState ();

			player_state_manager.PropertyChanged += OnPlayerStatePropertyChanged;
		}

		/// <summary>
		/// Turning shuffle on or off switches which list PlaybackKeys returns, so the current key
		/// is captured first and looked up again in the new list. For example, a key at unshuffled
		/// position 5 that sits first in the shuffle becomes CurrentIndex 0; a key that is not
		/// found gives -1.
		/// </summary>
		public bool Shuffle
		{
			get { return player_state_manager.Shuffle; }
			set {
				lock (monitor) {
					if (player_state_manager.Shuffle != value) {
						var key = CurrentTrackKey;
						player_state_manager.Shuffle = value;
						CurrentIndex = PlaybackKeys.IndexOf (key);
						NextIndex = GetNextIndex ();
					}
				}
			}
		}

		/// <summary>
		/// NextIndex is recomputed because RepeatMode.One makes GetNextIndexWithDirection return
		/// its start unchanged.
		/// </summary>
		public RepeatMode Repeat
		{
			get { return player_state_manager.Repeat; }
			set {
				if (player_state_manager.Repeat != value) {
					player_state_manager.Repeat = value;
					NextIndex = GetNextIndex ();
				}
			}
		}

		public Source CurrentSource
		{
			get { return player_state_manager.CurrentSource; }
		}

		public ObjectKey CurrentSourceKey
		{
			get { return player_state_manager.CurrentSource != null
					? player_state_manager.CurrentSource.ObjectKey
					: ObjectKey.Empty; }
		}
		/// <summary>
		/// The setter stores any value, even out of range. Only when the value maps to a key does
		/// it push that key's SequencerIndex, an unshuffled position, to the state manager, so the
		/// saved position survives shuffle toggles.
		/// </summary>
		public int CurrentIndex
		{
			get { return current_index; }
			private set {
				current_index = value;
				PlaybackKey source_position_key = PlaybackKey.Empty;
				lock (monitor)
				{
					if (PlaybackKeys != null && value >= 0 && value < Count)
					{
						source_position_key = PlaybackKeys[value];
					}
				}
				if (source_position_key != PlaybackKey.Empty)
				{
					player_state_manager.CurrentSourcePosition = source_position_key.SequencerIndex;
				}
			}
		}

		/// <summary>
		/// The shuffled list is used only when shuffle is on and the current source is not a
		/// station; stations always run in unshuffled order.
		/// </summary>
		List<PlaybackKey> PlaybackKeys {
			get { return Shuffle && ! player_state_manager.IsStationCurrentSource
					? shuffled_track_keys : track_keys; }
		}

		/// <summary>
		/// This can be -1 or Count when no streamable key lies ahead, and NextTrackKey then returns
		/// PlaybackKey.Empty.
		/// </summary>
		public int NextIndex { get; private set; }

		/// <summary>
		/// Resets both positions and drops the current source; the key lists themselves are not
		/// emptied here.
		/// </summary>
		public void Clear ()
		{
			lock (monitor)
			{
				CurrentIndex = 0;
				NextIndex = 0;
				player_state_manager.SetCurrentSource (null, false);
			}
		}

		/// <summary>
		/// "PlaybackKeys" rebuilds both lists and reshuffles around the saved position.
		/// "CurrentSourcePosition" is mirrored only for stations, whose unshuffled order lets the
		/// saved position be used directly as CurrentIndex.
		/// </summary>
		void OnPlayerStatePropertyChanged (object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
			case "PlaybackKeys":
				Log.Info (TAG, "Updating playback keys from property change, Source={0}", CurrentSourceKey);
				UpdatePlaybackKeys (player_state_manager.CurrentSourcePosition);
				break;

			case "CurrentSourcePosition":
				if (player_state_manager.IsStationCurrentSource)
				{
					CurrentIndex = player_state_manager.CurrentSourcePosition;
					NextIndex = GetNextIndex ();
				}
				break;
			}
		}

		/// <summary>
		/// A null key list from the state manager leaves track_keys empty. The shuffle is then
		/// rebuilt with currentIndex read as a position in track_keys.
		/// </summary>
		private void UpdatePlaybackKeys (int currentIndex)
		{
			lock (monitor) {
				track_keys.Clear ();
				if (player_state_manager.PlaybackKeys != null)
				{
					track_keys.AddRange (player_state_manager.PlaybackKeys);
				}

				PrepareShuffle (currentIndex);
			}
		}

		/// <summary>
		/// Example: track_keys [A,B,C,D] with initialIndex 2 gives a fresh permutation with C moved
		/// to position 0. When initialIndex is not below the count, which includes any empty list,
		/// the previous shuffled list is kept unchanged.
		/// </summary>
		private void PrepareShuffle (int initialIndex)
		{
			Log.Info (TAG, "Shuffling indices with initial index={0}", initialIndex);
			lock (monitor)
			{
				if (track_keys == null) {
					Log.Error (TAG, "PrepareShuffle: track_keys are null!");
					return;
				}
				if (track_keys.Count <= initialIndex) {
					Log.Error(TAG, "Attempting to shuffle with out of bounds index, only {0} keys in track_keys", track_keys.Count);
					return;
				}
				shuffled_track_keys = track_keys.KnuthShuffle ();
				var key = track_keys[initialIndex];
				// Puts the start key first so shuffled playback begins on the requested track;
				// with duplicate keys IndexOf finds the first copy.
				shuffled_track_keys.Swap (shuffled_track_keys.IndexOf (key), 0);
			}
		}

		/// <summary>
		/// Every path reaches callback once the source resolves, except a missing user (false right
		/// away) and SequenceOfflineStation without offline data, where callback is not called.
		/// </summary>
		public void Sequence (ISourceLoadRequest request, Action<bool> callback, bool isStartingToPlay = false)
		{
			Log.Info (TAG, "Sequence(): Attempting to sequence source: {0}", request.SourceKey);
			User user = Session.CurrentUser;
			if (user == null)
			{
				Hyena.Log.Warning (TAG, "Sequence() failed because CurrentUser is null");
				if (callback != null)
				{
					callback (false);
				}
				return;
			}

			// Offline-only is chosen when the service is unreachable or the request is scoped to
			// synced content, and it makes LoadImpl use OfflinePlaybackKeys.
			bool offline_only = ! Session.IsSelbevioServiceAccessible || request.IsSyncedOnlyScope;

			// If we're offline, we only want the taste profile station
			bool wants_to_sequence_offline_station = offline_only
				&& request.SourceKey == user.TasteProfileRadioKey;

			if (wants_to_sequence_offline_station)
			{
				SequenceOfflineStation (request, callback);
				return;
			}

			Station current_player_state_station = player_state_manager.Station;
			// Extension applies only to an online station request for the station the state
			// manager already holds.
			bool station_should_extend = request is StationLoadRequestMessage
				&& Session.IsSelbevioServiceAccessible
					&& current_player_state_station != null
					&& request.SourceKey == current_player_state_station.ObjectKey;

			if (station_should_extend)
			{
				// Starting a station clears shuffle and repeat through the property setters, which
				// also remaps the current index.
				if (isStartingToPlay) {
					ResetShuffleRepeat ();
				}

				Log.Info (TAG, "Trying to load sequencer station in player state: {0}",
					player_state_manager.Station);

				// When an AutoPlayStation is stored but another source is playing, the station is
				// fetched again by key and loaded from track 0 online. Otherwise the stored
				// station object is reused at the requested index.
				if (! player_state_manager.IsStationCurrentSource
					&& player_state_manager.CurrentSource != null
					&& player_state_manager.Station is AutoPlayStation)
				{
					Session.ObjectModels.GetSource<Source> (
						request.SourceKey,
						delegate (Source station) {
							Load (station, 0, false, callback);
						},
						false);
				}
				else
				{
					Load (player_state_manager.Station, request.TrackIndex, offline_only, callback);
				}
			}
			else
			{
				// Any other request fetches its source by key, and then loads it with the
				// request's track index.
				Session.ObjectModels.GetSource<Source>(
					request.SourceKey,
					delegate (Source source)
					{
						Log.Info (TAG, "Sequence(): Trying to play loaded source: {0}", request.SourceKey);
						Load(source, request.TrackIndex, offline_only, callback);
					},
					true);
			}
		}

		void SequenceOfflineStation (ISourceLoadRequest request, Action<bool> callback)
		{
			// Create the downloads station
			bool offlineOnly = false; // Must be false for Offline station

			if (Session.ObjectModels.OfflineAvailable)
			{
				bool regenerateTracks = false;
				if (request is StationLoadRequestMessage)
				{
					// Only station requests carry RegenerateTracks; for other requests a matching
					// generated station is reused.
					regenerateTracks = ((StationLoadRequestMessage) request).RegenerateTracks;
				}

				GenerateDownloadsStation (request.SourceKey,
					regenerateTracks,
					delegate (Station station)
					{
						Load(station, request.TrackIndex, offlineOnly, callback);
					});
			}
			else
			{
				Hyena.Log.Error (TAG, "SequenceOfflineStation: ObjectModels.OfflineAvailable is false, cannot generate offline station.");
			}
		}

		public PlaybackKey CurrentTrackKey
		{ get { return GetTrackKeyAt (CurrentIndex); } }

		public PlaybackKey NextTrackKey
		{ get { return GetTrackKeyAt (NextIndex); } }

		/// <summary>
		/// index is a position in the active list, while streamability is checked through the key's
		/// SequencerIndex. Out-of-range or unstreamable positions return PlaybackKey.Empty.
		/// </summary>
		public PlaybackKey GetTrackKeyAt (int index)
		{
			lock (monitor)
			{
				return (PlaybackKeys != null && index >= 0 && index < Count
						&& CanStreamTrackAtIndex (PlaybackKeys[index].SequencerIndex))
					? PlaybackKeys[index] : PlaybackKey.Empty;
			}
		}

		/// <summary>
		/// index is a SequencerIndex, a position in the unshuffled order. Online it is looked up in
		/// track_keys, the unshuffled list; offline it is looked up in the source's
		/// OfflinePlaybackKeys with no bounds check.
		/// </summary>
		private bool CanStreamTrackAtIndex (int index)
		{
			if (Session.IsSelbevioServiceAccessible)
			{
				return track_keys != null && index >= 0
					&& index < track_keys.Count && track_keys[index].CanStream;
			}

			// Offline, the check needs the source's tracks to be loaded; otherwise every index
			// counts as not streamable.
			if (CurrentSource != null && CurrentSource.HasLoadedTracks)
			{
				return CurrentSource.OfflinePlaybackKeys[index].CanStream;
			}

			return false;
		}

		public void Advance (SequenceDirection direction, Action<SequencerResponse,
			SourceLoadRequestMessage> callback)
		{
			// -1 means no explicit index, so only the direction is used.
			Advance (direction, -1, callback);
		}

		public void Advance (int trackIndex, Action<SequencerResponse,
			SourceLoadRequestMessage> callback)
		{
			bool invalid_index = false;
			lock (monitor)
			{
				// An out-of-range index is answered with InvalidIndex and a null request, and no
				// position changes.
				if (trackIndex < 0 || trackIndex >= Count) {
					invalid_index = true;
				}
			}
			if (invalid_index)
			{
				callback.Invoke (SequencerResponse.InvalidIndex, null);
				return;
			}
			Advance (SequenceDirection.None, trackIndex, callback);
		}

		// Advances the sequencer. Picks several paths:
		//  * If we're currently loading a taste profile extension, nothing happens and nothing
		//    is returned
		//  * If trackIndex is >= 0, advance the sequencer directly to that track and return
		//    (if unplayable, it will continue forward or backward)
		//  * If direction is != SequenceDirection.None, it will attempt to advance in that
		//    direction (after all, Next() and Previous() are "virtual")
		//  * If not, it manually determines the next/previous index. This will return null if
		//    no tracks are available to ensure that the caller knows to end background playback.
		// This method guarantees a callback is called with the result of the next track.
		void Advance (SequenceDirection direction, int trackIndex, Action<SequencerResponse,
			SourceLoadRequestMessage> callback)
		{
			// The paths that do not return early all fall through to the single
			// ExtendStation(null) and callback at the end.
			int old_index = 0, new_index = 0;
			SequencerResponse response = SequencerResponse.Advanced;
			lock (monitor)
			{
				old_index = CurrentIndex;
				new_index = CurrentIndex;
			}

			// If we're loading the next track in the station, don't do anything
			if (player_state_manager.IsStationCurrentSource
				&& player_state_manager.IsExtendingStation)
			{
				// no-op
			}
			// Handle a specific track index request
			else if (trackIndex >= 0)
			{
				var index_key = GetTrackKeyAt (trackIndex);
				if (index_key != PlaybackKey.Empty && index_key.CanStream)
				{
					new_index = trackIndex;
				}
				else // Track index is out of bounds or not streamable; attempt to continue
				{
					// An unplayable target moves forward from trackIndex; for example, if index 3
					// cannot stream and index 4 can, the result is 4.
					new_index = GetNextIndexWithDirection (SequenceDirection.Next, trackIndex);
				}
			}
			// Handle a directional change
			else if (direction != SequenceDirection.None)
			{
				new_index = GetNextIndexWithDirection (direction);
			}

			if (new_index == old_index) {
				response = SequencerResponse.NoChange;
			}
			else if (new_index < 0 || new_index >= Count)
			{
				if (Repeat == RepeatMode.All)
				{
					// A positive index means the scan ran past the end. For example, with Count 5
					// an index of 5 wraps to 0, and -1 wraps to Count-1. The shuffle is not
					// rebuilt on wrap.
					if (new_index > 0)
					{
						// Loop back to top, if unplayable, try to move up a track
						new_index = 0;
						var index_key_0 = GetTrackKeyAt (new_index);
						if (index_key_0 == PlaybackKey.Empty || ! index_key_0.CanStream)
						{
							new_index = GetNextIndexWithDirection
								(SequenceDirection.Next, new_index);
						}
						CurrentIndex = new_index;
						NextIndex = GetNextIndex ();
					}
					else
					{
						// Loop back to bottom, if unplayable, try to move up a track
						new_index = Count - 1;
						var index_key_1 = GetTrackKeyAt (new_index);
						if (index_key_1 == PlaybackKey.Empty || ! index_key_1.CanStream)
						{
							// From the last position the search runs backwards for a streamable
							// key.
							new_index = GetNextIndexWithDirection
								(SequenceDirection.Previous, new_index);
						}
						CurrentIndex = new_index;
						NextIndex = GetNextIndex ();
					}
				}
				else
				{
					// Reach the end of our current source. If we have an queue, load the
					// next item in the queue.
					if (Session.IsSelbevioServiceAccessible && player_state_manager.Queue != null
						&& player_state_manager.Queue.Count > 0)
					{
						Log.Info (TAG, "Advance: Loading source from queue");
						ObjectKey queue_key = player_state_manager.Queue[0];
						var request = new SourceLoadRequestMessage (TAG)
						{
							SourceKey = queue_key,
							TrackIndex = - 1,
							IsManualPlay = false
						};
						Sequence (request,
							delegate (bool success) {
								player_state_manager.RemoveItemsFromQueue (0);
								if (success) {
									callback.Invoke (SequencerResponse.SourceLoaded, request);
								} else {
									Advance (direction, trackIndex, callback);
								}
							});
						return;
					}
					else if (Session.IsSelbevioServiceAccessible && ! player_state_manager.IsStationCurrentSource
						&& player_state_manager.Station != null
						&& ! string.IsNullOrEmpty (player_state_manager.Station.Name))
					{
						// Simply restart the station
						Log.Info (TAG, "Advance: Loading station");
						var request = new StationLoadRequestMessage (TAG)
						{
							// Player state's station may be extending, so we must manually
							// set the request bits.
							SourceKey = player_state_manager.Station.ObjectKey,
							TrackIndex = player_state_manager.CurrentStationPosition
						};
						Sequence (request, delegate (bool success) {
							CurrentIndex = player_state_manager.CurrentStationPosition;
							callback.Invoke (SequencerResponse.SourceLoaded, request);
						}, true);
						return;
					}
					else
					{
						// No queue or station to fall back on, so EndOfSourceResponse decides
						// between end of source and no more playable tracks.
						response = EndOfSourceResponse (old_index, new_index);
					}
				}
			} else {
				// A jump by explicit index under shuffle passes new_index to PrepareShuffle, which
				// reads it as a track_keys position, and playback restarts from the front of the
				// fresh shuffle.
				if (Shuffle && direction == SequenceDirection.None && new_index != old_index) {
					Log.Info (TAG, "Shuffling keys with new index {0}", new_index);
					PrepareShuffle (new_index);
					new_index = 0;
				}

				CurrentIndex = new_index;
				NextIndex = GetNextIndex ();
			}

			// ExtendStation(null) runs before the callback, and the request argument is always
			// null here.
			player_state_manager.ExtendStation (null);
			callback.Invoke (response, null);
		}

		/// <summary>
		/// Walks from just past previous_index toward new_index, excluding new_index. Example:
		/// previous 2, new 5 checks keys 3 and 4, and any key with CanStream gives
		/// NoMoreAvailableTracks; otherwise the result is EndOfSource.
		/// </summary>
		SequencerResponse EndOfSourceResponse (int previous_index, int new_index)
		{
			var direction = new_index - previous_index > 0 ? 1 : -1;
			var index = previous_index + direction;
			while (index != new_index) {
				if (PlaybackKeys[index].CanStream) {
					return SequencerResponse.NoMoreAvailableTracks;
				}
				index += direction;
			}
			return SequencerResponse.EndOfSource;
		}

		public void ChangeStationPreset (int presetIndex, Action<bool> callback)
		{
			// callback must be non-null because it is invoked unconditionally with the preset
			// result.
			player_state_manager.ChangeStationPreset (presetIndex, delegate (bool presetSuccess) {
				callback.Invoke (presetSuccess);
			});
		}

		/// <summary>
		/// A key missing from the list gives IndexOf -1, so the scan starts before position 0.
		/// Under RepeatMode.One the scan returns the key's own in-range index, so the result is
		/// false.
		/// </summary>
		public bool IsLastPlayableKeyInSource (PlaybackKey key)
		{
			var index = PlaybackKeys.IndexOf (key);
			var next_index = GetNextIndexWithDirection (SequenceDirection.Next, index);
			return next_index < 0 || !(next_index < Count);
		}

		/// <summary>
		/// The next index ignores repeat-all wrapping; on the last playable track it is Count, and
		/// Advance handles the wrap.
		/// </summary>
		int GetNextIndex ()
		{
			return GetNextIndexWithDirection (SequenceDirection.Next);
		}

		int GetNextIndexWithDirection (SequenceDirection direction)
		{
			return GetNextIndexWithDirection (direction, CurrentIndex);
		}

		// Given a direction and a start index, calculate the next index based on available
		// playable tracks. If we can't find anything, we return the same index that we started with.
		int GetNextIndexWithDirection (SequenceDirection direction, int start)
		{
			if (direction == SequenceDirection.Previous && start == 0
				&& player_state_manager.IsStationCurrentSource)
			{
				// When playing a station and pressing previous on the first song,
				// we want to replay the first song
				return start;
			}

			// No direction or repeat-one pins the position in place.
			if (PlaybackKeys == null || direction == SequenceDirection.None
				|| Repeat == RepeatMode.One)
			{
				return start;
			}

			if (! Session.IsSelbevioServiceAccessible && CurrentSource != null
				&& ! CurrentSource.IsOfflinePlayable)
			{
				// Don't allow us to move around in a local playlist if
				// the current source is not offline playable
				return start;
			}

			lock (monitor)
			{
				// Steps one key at a time, skipping keys whose SequencerIndex cannot stream.
				// Example: start 1 going Next, key 2 unstreamable, key 3 streamable gives 3. If
				// nothing streams, the result is Count, or -1 for Previous, not start.
				var directional_modifier = direction == SequenceDirection.Next ? 1 : -1;
				var modifier = directional_modifier;
				while (start + modifier < Count && start + modifier >= 0
					&& !(CanStreamTrackAtIndex (PlaybackKeys[start + modifier].SequencerIndex)))
				{
					modifier += directional_modifier;
				}

				return start + modifier;
			}
		}

		/// <summary>
		/// The CurrentIndex setter may write a key's SequencerIndex to the state manager. Writing
		/// the raw index back afterwards keeps the saved position equal to index.
		/// </summary>
		internal void RestoreCurrentIndex ()
		{
			if (player_state_manager != null)
			{
				int index = player_state_manager.CurrentSourcePosition;
				CurrentIndex = index;
				player_state_manager.CurrentSourcePosition = index;
				NextIndex = GetNextIndex ();
			}
		}

		/// <summary>
		/// Both handlers unsubscribe themselves, so each fires once; declaring them null first lets
		/// the delegates refer to themselves. The disk-load handler is attached before
		/// LoadStateFromDisk is called, so a completion raised during that call is still caught.
		/// </summary>
		void RestoreState ()
		{
			// For some reason, we can't load the tracks fast enough here,
			// we have to wait for offline audio to be ready first.
			Action audio_store_ready = null;
			audio_store_ready = delegate {
				audio_store.ReadyStateChanged -= audio_store_ready;

				Action psm_load_from_disk_complete = null;
				psm_load_from_disk_complete = delegate {
					player_state_manager.LoadFromDiskComplete -=
						psm_load_from_disk_complete;
					// When the dust settled, did we end up with a current position? Update
					// the current index and next index.
					CurrentIndex = player_state_manager.CurrentSourcePosition;
					NextIndex = GetNextIndex ();
				};
				player_state_manager.LoadFromDiskComplete += psm_load_from_disk_complete;
				player_state_manager.LoadStateFromDisk ();
			};

			if (audio_store.IsReady)
			{
				audio_store_ready ();
			}
			else
			{
				audio_store.ReadyStateChanged += audio_store_ready;
			}
		}

		/// <summary>
		/// Queue edits go straight to the state manager; Advance consumes the queue from its head.
		/// </summary>
		public void RemoveItemsFromQueue (int[] indices)
		{
			player_state_manager.RemoveItemsFromQueue (indices);
		}

		public void AddItemToQueue (ObjectKey key)
		{
			player_state_manager.AddObjectKeyToQueue (key);
		}

		public void EnqueueCurrentSource ()
		{
			player_state_manager.EnqueueCurrentSource ();
		}

		public void MoveItemInQueue (int srcIndex, int dstIndex)
		{
			player_state_manager.MoveItemInQueue (srcIndex, dstIndex);
		}

		public void ClearQueue ()
		{
			player_state_manager.ClearQueue ();
		}

		/// <summary>
		/// Returns at once; callback runs after the tracks report loaded and gets false for a null
		/// source, null tracks or unloaded tracks.
		/// </summary>
		void Load (Source source, int trackIndex, bool offlineOnly, Action<bool> callback)
		{
			Conditions.CheckNotNull (callback, "callback");

			if (source == null)
			{
				Log.Error (TAG, "TryToLoadSource: Source is null!");
				callback (false);
			}
			else if (source.Tracks == null)
			{
				Log.Error (TAG, "TryToLoadSource: Tracks are null for source: {0}!", source);
				callback (false);
			}
			else
			{
				source.Tracks.NotifyOnLoaded (delegate(object o, ModelLoadedEventArgs e) {
					if (! source.HasLoadedTracks)
					{
						Log.Error (TAG, "TryToLoadSource: Tracks are not loaded for source: {0}!", source);
						callback (false);
					}
					else
					{
						callback (LoadImpl (source, trackIndex, offlineOnly));
					}
				});
			}
		}

		bool LoadImpl (Source source, int trackIndex, bool offlineOnly)
		{
			if (source == null || source.Tracks == null)
			{
				Log.Warning(TAG, "source or tracks is null");
				return false;
			}
			lock (monitor) {
				// The offline key list is used in offline-only mode, so only locally available
				// keys are sequenced.
				var keys = offlineOnly ? source.OfflinePlaybackKeys : source.PlaybackKeys;

				// Fast path: the same source with an identical key order and an explicit index
				// only moves the position, without reshuffling. Under shuffle the active list is
				// usually in a different order, so this path is mostly skipped.
				if (CurrentSource == source && PlaybackKeys != null
						&& PlaybackKeys.SequenceEqual (keys) && trackIndex >= 0)
				{
					var key = GetTrackKeyAt (trackIndex);
					if (key != PlaybackKey.Empty && key.CanStream)
					{
						CurrentIndex = trackIndex;
						NextIndex = GetNextIndex ();
						return true;
					}
					// An empty key list for the current source clears it.
					if (PlaybackKeys.Count == 0) {
						player_state_manager.SetCurrentSource (null, false);
					}
					return false;
				}

				var was_shuffling = Shuffle;
				if (trackIndex < 0)
				{
					// With no index given, playback starts at 0, or at a random track when
					// shuffling; Random.Next(0, 0) returns 0 for an empty list.
					trackIndex = ! was_shuffling ? 0 : new Random().Next (0, keys.Count);
					Log.Info (TAG, "Playing source with a generated track index of {0}, source={1}", trackIndex, source.ObjectKey);
				}
				Log.Info (TAG, "Setting current source and updating keys, Source={0}", source.ObjectKey);
				// The source is set before UpdatePlaybackKeys because that method copies its keys
				// from the state manager.
				player_state_manager.SetCurrentSource (source, keys, offlineOnly);
				UpdatePlaybackKeys (trackIndex);

				// Under shuffle the start track was moved to shuffled position 0.
				CurrentIndex = was_shuffling ? 0 : trackIndex;

				// Scan for the first playable key
				if (! keys.Any (key => key.CanStream))
				{
					Log.Warning (TAG, "No tracks are playable for source {0}, offlineOnly={1}",
						source.ObjectKey, offlineOnly);
					// The new source and keys stay in place even though false is returned.
					return false;
				}

				// Each increment goes through the setter, so the saved position follows the scan;
				// the scan can stop at Count.
				while (CurrentIndex < Count && ! PlaybackKeys[CurrentIndex].CanStream)
				{
					CurrentIndex++;
				}
				NextIndex = GetNextIndex ();
				player_state_manager.ExtendStation (null);
			}
			return true;
		}

		/// <summary>
		/// Reuses the current generated taste-profile station when it matches the key and no
		/// regeneration was asked for. Otherwise it draws a random set of offline-playable tracks,
		/// for example 2500 available giving 1000 and 40 giving 40.
		/// </summary>
		private void GenerateDownloadsStation (ObjectKey stationKey, bool regenerateTracks, Action<Station> callback)
		{
			Session.ObjectModels.NotifyWhenOfflineAvailable (delegate
			{
				TasteProfileStation station = player_state_manager.Station as TasteProfileStation;

				if (station != null
					&& player_state_manager.IsStationCurrentSource
					&& stationKey == station.ObjectKey
					&& station.IsOfflineGenerated
					&& ! regenerateTracks)
				{
					Log.Info(TAG, "GenerateDownloadsStation: reusing station");
					callback (station);
					return;
				}

				var offline_tracks = Session.ObjectModels.Offline.Queries.GetOfflinePlayableTrackKeys ().ToList ();
				var shuffled_tracks = offline_tracks.KnuthShuffle ();
				var count = Math.Min (shuffled_tracks.Count, COLLECTION_STATION_COUNT);

				Log.Info (TAG, "GenerateDownloadsStation: Regenerating station with {0} tracks", count);

				var downloads_radio_keys = shuffled_tracks.GetRange (0,
					count).ToArray ();

				var radio = ModelFactory.GetInstance<TasteProfileStation> (
					ObjectType.FromRealType (typeof(TasteProfileStation), false),
					stationKey,
					null);
				// The station takes its name and icons from the current user.
				radio.Name = Session.CurrentUser.LockedStationName;
				radio.BaseIconUriString = Session.CurrentUser.BaseIconUriString;
				radio.BigIconString = Session.CurrentUser.BigIconString;
				radio.TrackKeys = downloads_radio_keys;
				radio.Tracks = Session.ObjectModels.Get<Track>(
					downloads_radio_keys,
					null,
					ObjectModelLoadBehavior.PreferCache);
				radio.IsOfflineGenerated = true;

				callback (radio);
			});
		}

		#region Implementation of IList<PlaybackKey>

		/// <summary>
		/// Counts the active list, shuffled or not, under the lock.
		/// </summary>
		public int Count
		{
			get { lock (monitor) { return PlaybackKeys.Count; } }
		}

		/// <summary>
		/// Reports read-only; the setter, IndexOf and every mutator throw
		/// InvalidOperationException.
		/// </summary>
		bool ICollection<PlaybackKey>.IsReadOnly
		{
			get { return true; }
		}

		public PlaybackKey this [int index]
		{
			get
			{
				lock (monitor)
				{
					return PlaybackKeys[index];
				}
			}
			set { throw new InvalidOperationException (); }
		}

		public bool Contains (PlaybackKey item)
		{
			lock (monitor)
			{
				return PlaybackKeys.Contains (item);
			}
		}

		public IEnumerator<PlaybackKey> GetEnumerator ()
		{
			// The monitor stays held between yields until the loop completes or the enumerator is
			// disposed.
			lock (monitor)
			{
				foreach (var track_key in PlaybackKeys)
				{
					yield return track_key;
				}
			}
		}

		IEnumerator IEnumerable.GetEnumerator ()
		{
			return GetEnumerator ();
		}

		int IList<PlaybackKey>.IndexOf (PlaybackKey item)
		{
			throw new InvalidOperationException ();
		}

		void IList<PlaybackKey>.Insert (int index, PlaybackKey item)
		{
			throw new InvalidOperationException ();
		}

		void IList<PlaybackKey>.RemoveAt (int index)
		{
			throw new InvalidOperationException ();
		}

		void ICollection<PlaybackKey>.Add (PlaybackKey item)
		{
			throw new InvalidOperationException ();
		}

		/// <summary>
		/// Copies in active order starting at arrayIndex, stopping once array.Length keys have been
		/// written.
		/// </summary>
		void ICollection<PlaybackKey>.CopyTo (PlaybackKey[] array, int arrayIndex)
		{
			int i = 0;
			foreach(PlaybackKey key in this)
			{
				if (i < array.Length)
				{
					array[i + arrayIndex] = key;
					i++;
				}
			}
		}

		bool ICollection<PlaybackKey>.Remove (PlaybackKey item)
		{
			throw new InvalidOperationException ();
		}

		#endregion

		/// <summary>
		/// Goes through the setters, so the index is remapped and NextIndex recomputed.
		/// </summary>
		void ResetShuffleRepeat ()
		{
			Shuffle = false;
			Repeat = RepeatMode.None;
		}
	}
}
