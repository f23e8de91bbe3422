/*
 * Holds the sync queue. Albums and playlists sit in an ordered list walked by
 * current_source_index, pending track keys sit in a set, and counters track tracks left and done,
 * overall and for the current source. Sync states read CurrentSource and CurrentTrackKey, then
 * report through FinishedSyncingTrack and FinishedSyncingCurrentSource; the latter advances the
 * index. Failing tracks are counted and, after repeated or non-retryable failures, blacklisted so
 * Add skips them until Clear. keys_to_sync answers Contains for every key still wanted.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Hyena;

namespace Syroza.Selbevio.Local.Sync
{
	internal class SyncList
	{
		const string TAG = "SyncList";

		/// <summary>
		/// Every key requested and not yet finished or removed, including artists that are not yet
		/// offline-playable.
		/// </summary>
		HashSet<ObjectKey> keys_to_sync;
		/// <summary>
		/// Track keys awaiting download. CurrentTrackKey picks from this set in the order of the
		/// current source's TrackKeys.
		/// </summary>
		HashSet<ObjectKey> track_keys_to_sync;
		Dictionary<ObjectKey, int> consecutive_track_failures;
		/// <summary>
		/// Keys that Add skips. Only Clear empties it.
		/// </summary>
		HashSet<ObjectKey> blacklist;
		ListModel<Source> sources_to_sync;
		/// <summary>
		/// Albums and playlists in sources_to_sync, indexed by key. Remove uses it to find the
		/// entry to take out of the list.
		/// </summary>
		Dictionary<ObjectKey, Source> sources_to_sync_by_key;
		/// <summary>
		/// Index of the current source. It equals Count once every source is finished, and
		/// CurrentSource is then null.
		/// </summary>
		int current_source_index;

		public SyncList()
		{
			consecutive_track_failures = new Dictionary<ObjectKey, int>();
			blacklist = new HashSet<ObjectKey>();
			keys_to_sync = new HashSet<ObjectKey>();
			track_keys_to_sync = new HashSet<ObjectKey> ();
			sources_to_sync = new ListModel<Source> ();
			sources_to_sync.DoneLoading (true);
			sources_to_sync_by_key = new Dictionary<ObjectKey, Source>(50);
		}

		public Source CurrentSource {
			get {
				if (sources_to_sync.Count == 0 || current_source_index >= sources_to_sync.Count || current_source_index < 0) {
					return null;
				}
				try {
				return sources_to_sync [current_source_index];
				} catch(Exception e) {
					Log.Wtf(TAG, e, "Unexpected state in SyncList", "Failed to return CurrentSource. Size is {0}, current index is {1}", sources_to_sync.Count, current_source_index);
					return null;
				}
			}
		}

		/// <summary>
		/// Returns the first pending track of the current source in TrackKeys order, or null when
		/// none remain or the source has no tracks.
		/// </summary>
		public ObjectKey? CurrentTrackKey {
			get {
				Source source = CurrentSource;
				if (source == null || source.TrackKeys == null || source.TrackKeys.Length == 0) {
					Log.Error (TAG, "CurrentTrackKey called with a bad source. Ignoring.");
					return null;
				}
				foreach(var trackKey in source.TrackKeys) {
					if (track_keys_to_sync.Contains (trackKey)) {
						return trackKey;
					}
				}

				return null;
			}
		}

		public int TotalTracksToSync {
			get;
			private set;
		}

		public int TotalTracksSynced {
			get;
			private set;
		}

		public int TotalTracksToSyncForCurrentSource {
			get {
				Source source = CurrentSource;
				if (source == null || source.TrackKeys == null || source.TrackKeys.Length == 0) {
					Log.Error (TAG, "TracksToSyncForCurrentSource called with a bad source. Returning 0.");
					return 0;
				}

				// Counts the current source's tracks that are still in the pending set.
				return source.TrackKeys.Count (key => track_keys_to_sync.Contains (key));
			}
		}

		/// <summary>
		/// Incremented only for finished tracks belonging to the current source. Reset whenever a
		/// different source becomes current.
		/// </summary>
		public int TotalTracksSyncedForCurrentSource {
			get;
			private set;
		}

		public ListModel<Source> AlbumsAndPlaylists {
			get {
				return sources_to_sync;
			}
		}

		internal HashSet<ObjectKey> RemainingKeysToSync {
			get {
				return keys_to_sync;
			}
		}

		public void Add(IEnumerable<Source> sources, bool asCurrent = true)
		{
			// When the index has run past a non-empty list, every source is done. The whole list
			// is reset, blacklist and failure counts included, before the new batch is added.
			if(current_source_index >= sources_to_sync.Count && sources_to_sync.Count > 0) {
				Clear();
			}
			List<Source> toAdd = new List<Source>(100);
			foreach (var source in sources) {
				if (blacklist.Contains (source.ObjectKey)) {
					continue;
				}

				// The key is recorded first; it is taken back out below for offline-playable
				// artists and for unexpected types.
				keys_to_sync.Add(source.ObjectKey);

				// A source already queued is moved only if it is behind the current index; if it
				// is current or ahead, it stays where it is and Add goes on with the next source.
				if(sources_to_sync_by_key.ContainsKey(source.ObjectKey)) {
					int index = sources_to_sync.IndexOf(source);
					if(index < current_source_index && index != -1) {
						// Remove shifts the index down by one and drops the key, so it is
						// re-added. The source then falls through and is queued again. Example: a
						// source at 1 with current index 3 leaves the index at 2, and asCurrent
						// reinserts the source there.
						Remove(source.ObjectKey);
						keys_to_sync.Add(source.ObjectKey);
					} else if(index == -1) {
						Log.Error(TAG, "Attempted to remove nonexistant source {0}", source);
						// Abandons the rest of the batch, including sources already collected in
						// toAdd.
						return;
					} else {
						continue;
					}
				}
				// Tracks go only into the pending set. They are downloaded only when they appear
				// in the TrackKeys of the current album or playlist.
				if(source is Track) {
					track_keys_to_sync.Add(source.ObjectKey);
					TotalTracksToSync++;
				} else if(source is Artist) {
					var artist = source as Artist;
					if (artist.IsOfflinePlayable) {
						keys_to_sync.Remove(source.ObjectKey);
					}
					continue;
				} else if(source is Playlist || source is Album) {
					sources_to_sync_by_key[source.ObjectKey] = source;
					toAdd.Add(source);
				} else {
					Log.Warning(TAG, "SyncList Add called with unexpected type {0}", source);
					keys_to_sync.Remove(source.ObjectKey);
				}
			}
			// With asCurrent, the batch is inserted at the current index so it is synced next. The
			// per-source counter resets because a new source becomes current. Otherwise the batch
			// is appended.
			if (asCurrent && (current_source_index == 0 || current_source_index < sources_to_sync.Count)) {
				sources_to_sync.InsertRange (current_source_index, toAdd);
				TotalTracksSyncedForCurrentSource = 0;
			} else {
				sources_to_sync.AddRange (toAdd);
			}
		}

		/// <summary>
		/// Example: two retryable failures leave counts 1 and 2 with the track kept; a third gives
		/// 3 &gt; 2 and blacklists it. A non-retryable failure blacklists at once. Counts are
		/// cleared only by Clear.
		/// </summary>
		public void HandleSyncError(ObjectKey? key, bool shouldTryAgain)
		{
			if (key == null) {
				return;
			}
			var nonNullkey = ((ObjectKey)key);
			if (consecutive_track_failures.ContainsKey (nonNullkey)) {
				++consecutive_track_failures [nonNullkey];
			} else {
				consecutive_track_failures [nonNullkey] = 1;
			}

			// we try at least 2x before blacklisting
			if (consecutive_track_failures [nonNullkey] > 2 || !shouldTryAgain) {
				blacklist.Add(nonNullkey);
				Remove (nonNullkey);
			}
		}

		/// <summary>
		/// Resets everything, including the blacklist, so previously failed keys can be added
		/// again.
		/// </summary>
		public void Clear()
		{
			blacklist.Clear ();
			consecutive_track_failures.Clear ();
			keys_to_sync.Clear ();
			track_keys_to_sync.Clear ();
			sources_to_sync.Clear ();
			sources_to_sync_by_key.Clear ();
			current_source_index = 0;
			TotalTracksToSync = 0;
			TotalTracksSynced = 0;
			TotalTracksSyncedForCurrentSource = 0;
		}

		/// <summary>
		/// Removing a source behind the index shifts the index down so the current source stays
		/// current. Removing the current source resets its counter and lets the next one slide into
		/// place.
		/// </summary>
		public void Remove(ObjectKey key)
		{
			keys_to_sync.Remove (key);
			if (track_keys_to_sync.Contains (key)) {
				--TotalTracksToSync;
				track_keys_to_sync.Remove (key);
				Log.Info (TAG, "Removed track {0} from sync list", key);
			} else if (sources_to_sync_by_key.ContainsKey(key)) {
				Source source = sources_to_sync_by_key [key];
				sources_to_sync_by_key.Remove (key);
				int index = sources_to_sync.IndexOf (source);
				if (index != -1) {
					if (index < current_source_index) {
						current_source_index--;
					} else if (index == current_source_index) {
						TotalTracksSyncedForCurrentSource = 0;
					}
					sources_to_sync.RemoveAt (index);
				} else {
					Log.Error (TAG, "Attempted to remove nonexistant source {0}", source);
				}
				Log.Info (TAG, "Removed source {0} from sync list", key);
			}
		}

		public bool Contains(Source source)
		{
			return Contains (source.ObjectKey);
		}

		public bool Contains(ObjectKey key)
		{
			return keys_to_sync.Contains (key);
		}

		/// <summary>
		/// The index stays put, so the following source becomes current. The key map is untouched
		/// because the source remains queued.
		/// </summary>
		public void MoveCurrentSourceToEnd()
		{
			Source source = CurrentSource;
			if(source != null) {
				TotalTracksSyncedForCurrentSource = 0;
				sources_to_sync.RemoveAt(current_source_index);
				sources_to_sync.Add(source);
			}
		}

		/// <summary>
		/// Counters move only if the key was still pending. The per-source counter increases only
		/// if the track belongs to the current source.
		/// </summary>
		public void FinishedSyncingTrack(ObjectKey key)
		{
			keys_to_sync.Remove (key);
			if (track_keys_to_sync.Remove (key)) {
				--TotalTracksToSync;
				++TotalTracksSynced;
				Source source = CurrentSource;
				if (source != null && source.TrackKeys != null && source.TrackKeys.Contains(key)) {
					++TotalTracksSyncedForCurrentSource;
				}
			} else {
				Log.Warning (TAG, "FinishedSyncingTrack called with unexpected key {0}", key);
			}
		}

		/// <summary>
		/// Advances the index even when CurrentSource is null.
		/// </summary>
		public void FinishedSyncingCurrentSource()
		{
			if(CurrentSource != null) {
				keys_to_sync.Remove(CurrentSource.ObjectKey);
			} else {
				Log.Warning(TAG, "FinishedSyncingCurrentSource called with null CurrentSource!?");
			}
			++current_source_index;
			TotalTracksSyncedForCurrentSource = 0;
		}
	}
}
