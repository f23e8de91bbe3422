/*
 * Maps each track key to its playback key, key version, media type and quality for offline audio.
 * The map is kept in memory under a lock on the dictionary and saved as one BSON document at
 * `INDEX_PATH` in storage. `Load` has to run first, because it records the storage and reads any
 * existing index on the thread pool, reporting Error, BuildIndex or Success. Every change queues a
 * flush through `Future.Debounce` with a 15-second delay. The flush serializes a snapshot taken
 * under the lock. Read-only instances never flush.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Player;
using Hyena;
using Hyena.Json.Bson;

namespace Syroza.Selbevio.Local
{
	public class BsonOfflineAudioDatabase : IOfflineAudioDatabase
	{
		const string TAG = "BsonOfflineAudioDatabase";
		const string INDEX_PATH = "bson-audio.index";

		FileStorage storage;
		/// <summary>
		/// This dictionary is also the lock object for all access to its contents.
		/// </summary>
		Dictionary<ObjectKey, OfflineAudioDatabaseTrack> tracks =
			new Dictionary<ObjectKey, OfflineAudioDatabaseTrack> ();
		/// <summary>
		/// This lock only guards replacing `debounced_flush`, not the track map.
		/// </summary>
		readonly object database_flush_monitor = new object ();
		bool is_read_only;
		ICancelable debounced_flush;

		/// <summary>
		/// The parameterless constructor creates a read-only instance, while the other constructor
		/// defaults to writable.
		/// </summary>
		public BsonOfflineAudioDatabase () : this (true) {
		}

		public BsonOfflineAudioDatabase (bool isReadOnly = false) {
			is_read_only = isReadOnly;
		}

		/// <summary>
		/// Subscriptions are ignored, so this event is never raised.
		/// </summary>
		event EventHandler IOfflineAudioDatabase.StateChanged {
			add { }
			remove { }
		}

		public bool IsAvailable {
			get { return true; }
		}

		public void Load (FileStorage storage, Action<OfflineAudioDatabaseLoadResult> finishedCallback) {
			ThreadAssist.SpawnThreadPool (() => {
				// The result is delivered on the thread-pool thread, not the caller's thread.
				finishedCallback (BlockingLoad (storage));
			});
		}

		public bool Exists (ObjectKey trackKey) {
			lock (tracks) {
				return tracks.ContainsKey (trackKey);
			}
		}

		public bool Select (ObjectKey trackKey, out int version) {
			byte [] key;
			string mt;
			StreamQuality mq;
			return Select (trackKey, out version, out key, out mt, out mq);
		}

		public bool Select (ObjectKey trackKey, out int version, out byte [] playbackKey, out string mediaType,
							out StreamQuality mediaQuality) {
			lock (tracks) {
				OfflineAudioDatabaseTrack track;
				// For an unknown key, every output is reset, quality is set to Unknown, and the
				// method returns false.
				if (!tracks.TryGetValue (trackKey, out track)) {
					version = 0;
					playbackKey = null;
					mediaType = null;
					mediaQuality = StreamQuality.Unknown;
					return false;
				}

				version = track.PlaybackKeyVersion;
				playbackKey = track.PlaybackKey;
				mediaType = track.MediaType;
				mediaQuality = track.MediaQuality;
				return true;
			}
		}

		public IEnumerable<OfflineAudioDatabaseTrack> SelectAll () {
			lock (tracks) {
				// Since this is an iterator, the lock is taken when enumeration starts and held
				// while the caller handles each item, until enumeration ends or is disposed.
				foreach (var track in tracks) {
					yield return track.Value;
				}
			}
		}

		public void Insert (ObjectKey trackKey, int version, byte [] playbackKey, string mediaType, StreamQuality mediaQuality) {
			lock (tracks) {
				// Replaces any existing entry for the same key.
				tracks [trackKey] = new OfflineAudioDatabaseTrack () { TrackKey = trackKey, PlaybackKeyVersion = version,
					PlaybackKey = playbackKey, MediaType = mediaType, MediaQuality = mediaQuality
				};
			}

			QueueFlushDatabase ();
		}

		public void Insert (IEnumerable<OfflineAudioDatabaseTrack> tracks) {
			lock (this.tracks) {
				foreach (var track in tracks) {
					this.tracks [track.TrackKey] = track;
				}
			}

			QueueFlushDatabase ();
		}

		public bool Delete (ObjectKey trackKey) {
			bool removed;
			lock (tracks) {
				removed = tracks.Remove (trackKey);
			}

			if (removed) {
				QueueFlushDatabase ();
			}

			return removed;
		}

		public void Delete (IEnumerable<ObjectKey> trackKeys) {
			bool removed = false;
			lock (tracks) {
				foreach (var key in trackKeys) {
					// The `|=` keeps the loop removing every key and records whether any removal
					// succeeded.
					removed |= tracks.Remove (key);
				}
			}

			if (removed) {
				QueueFlushDatabase ();
			}
		}

		public void DeleteAll () {
			lock (tracks){
				tracks.Clear ();
			}
			// The index file is removed at once instead of waiting for a debounced flush.
			storage.Remove (INDEX_PATH);
		}

		public bool ShouldRefreshModelsForUpgrade () {
			return false;
		}

		public IEnumerable<string> GetSyncKeysWithNoTimestamp () {
			throw new System.NotSupportedException ();
		}

		public void UpdateSyncedMeta (IEnumerable<CollectionEntry> keys) {
			throw new System.NotSupportedException ();
		}

		void QueueFlushDatabase () {
			if (is_read_only) {
				return;
			}

			lock (database_flush_monitor) {
				// The previous handle is passed to `Future.Debounce` and replaced with the new
				// one, with `FlushDatabase` run on the thread pool.
				debounced_flush = Future.Debounce (debounced_flush, TimeSpan.FromSeconds (15), FlushDatabase, (action) => {
					ThreadAssist.SpawnThreadPool (action);
				});
			}
		}

		Dictionary<string, Dictionary<string, object>> SnapshotDatabase () {
			lock (tracks) {
				Dictionary<string, Dictionary<string, object>> snapshot =
					new Dictionary<string, Dictionary<string, object>> (tracks.Count);
				foreach (var track in tracks) {
					// Keys become strings, and these field names must match the ones
					// `BlockingLoad` switches on. Byte arrays are referenced, not copied, but the
					// dictionary itself is copied so serialization happens outside the lock.
					snapshot [(string)track.Key] = new Dictionary<string, object> () {
						{ "version", track.Value.PlaybackKeyVersion }, { "playback-key", track.Value.PlaybackKey }, { "media-type", track.Value.MediaType }, { "media-quality", track.Value.MediaQuality }
					};
				}

				return snapshot;
			}
		}

		void FlushDatabase () {
			if (is_read_only) {
				return;
			}
			var snapshot = SnapshotDatabase ();

			storage.GetReadWriteStream (INDEX_PATH, (k, stream) => {
				using (var writer = new BinaryWriter (stream)) {
					new SelbevioBsonSerializer ().Serialize (snapshot, writer);
				}
			});
		}

		internal OfflineAudioDatabaseLoadResult BlockingLoad (FileStorage storage) {
			// Storage is recorded before the availability check, so later flushes and `DeleteAll`
			// use it even after an Error result.
			this.storage = storage;

			if (!storage.IsAvailable) {
				Log.Warning (TAG, "storage is not available");
				return OfflineAudioDatabaseLoadResult.Error;
			}

			if (!storage.Has (INDEX_PATH)) {
				Log.Info (TAG, "no existing index, requesting index construction");
				// The map is left unchanged, and the caller is expected to rebuild the index.
				return OfflineAudioDatabaseLoadResult.BuildIndex;
			}

			storage.GetReadOnlyStream (INDEX_PATH, (k, stream) => {
				using (var reader = new BinaryReader (stream)) {
					var object_elements = new SelbevioBsonSerializer ().Deserialize (reader);
					foreach (var object_element in object_elements) {
						// Each top-level element name is a track key, and its value is a list of
						// nested field elements.
						var track_key = (ObjectKey)object_element.Name;
						var track = new OfflineAudioDatabaseTrack { TrackKey = track_key };
						foreach (var element in (IEnumerable<BsonElement>)object_element.Value) {
							// Unknown field names are skipped, and missing fields keep their
							// default values.
							switch (element.Name) {
							case "version":
								track.PlaybackKeyVersion = (int)element.Value;
								break;
							case "playback-key":
								track.PlaybackKey = (byte [])element.Value;
								break;
							case "media-type":
								track.MediaType = (string)element.Value;
								break;
							case "media-quality":
								track.MediaQuality = (StreamQuality)element.Value;
								break;
							}
						}

						// Loaded entries are merged into the existing map one track at a time,
						// taking the lock once per track.
						lock (tracks) {
							tracks [track_key] = track;
						}
					}
				}
			});

			return OfflineAudioDatabaseLoadResult.Success;
		}
	}
}
