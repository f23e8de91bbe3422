/*
 * Keeps a queue of JSON event objects in memory and uploads it to the web service in encrypted
 * batches of up to thirty. When an upload can't start or fails, it saves the queue to internal
 * file storage as BSON instead. Each upload completion removes the uploaded front of the queue and
 * starts the next batch. One lock object guards the array and the state flags. Saved events are
 * read back once, on a thread-pool thread, after storage is available and the session is
 * authenticated. Persisting stays set during that read, so no save can overwrite the file before
 * its contents are merged back.
 */
using System;
using Syroza.Crypto;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Local;
using Hyena;
using Hyena.Json;
using Hyena.Json.Bson;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Syroza.Selbevio.Net.Secret;
using System.Threading;
using Syroza.Selbevio.Data;

namespace Syroza.Selbevio.Reporting
{
	public class UserEventLog
	{
		const string TAG = "UserEventLog";
		const string FILESTORE_STORAGE_NAME = "eventlog";
		const int   UPLOAD_BATCH_SIZE = 30;
		const string EVENTS_ARRAY_KEY = "events";

		FileStorage filestore;
		/// <summary>
		/// When a separate background process exists and this is not it, the key gets a suffix, so
		/// the two processes write to different files.
		/// </summary>
		readonly string FILESTORE_EVENTLOG_KEY = "events-v2" + (Session.HasBackgroundProcess && !Session.IsInBackgroundProcess ? "-foreground" : string.Empty);
		readonly object monitor = new object ();

		/// <summary>
		/// Ordered queue: uploads take from the front, completions remove from the front, and new
		/// events are appended at the end.
		/// </summary>
		JsonArray events = new JsonArray ();

		public UserEventLog ()
		{
			filestore = FileStorage.GetStorage(FileStorageType.Internal, FILESTORE_STORAGE_NAME);
			filestore.StateChanged += OnFileStoreStateChanged;
			// Calls the handler directly so saved events load now instead of waiting for a later
			// state change.
			if (filestore.IsAvailable) {
				OnFileStoreStateChanged (filestore, EventArgs.Empty);
			}

			Session.ConnectionStatusChanged += OnConnectionStatusChanged;
		}

		/// <summary>
		/// True while a batch is in flight, so a second upload isn't started.
		/// </summary>
		bool Uploading {
			get; set;
		}

		/// <summary>
		/// Set as soon as loading starts, not when it ends; PersistEvents refuses to run while it
		/// is false.
		/// </summary>
		bool LoadedFromDisk {
			get; set;
		}

		/// <summary>
		/// Also covers the initial load, which keeps PersistEvents from writing until the file has
		/// been read.
		/// </summary>
		bool Persisting {
			get; set;
		}

		/// <summary>
		/// Whether the queue has changed since the last successful save; PersistEvents skips the
		/// write when it is false.
		/// </summary>
		bool HasNewEvents {
			get; set;
		}

		void OnConnectionStatusChanged (object sender, ConnectionStatusArgs e)
		{
			// Reacts only to the change from unreachable to reachable, not to every status change.
			if ((e.PreviousStatus & ConnectionStatus.SelbevioServiceAccessible) == 0 && (e.CurrentStatus & ConnectionStatus.SelbevioServiceAccessible) != 0) {
				UploadEvents (false);
			}
		}

		/// <summary>
		/// Returns true when an upload started or a background save was scheduled, and false when
		/// neither happened or an exception was thrown.
		/// </summary>
		public virtual bool EnqueueEvent (JsonObject eventDescription)
		{
			Log.Info(TAG, "EnqueueEvent {0}", eventDescription);

			lock (monitor) {
				HasNewEvents = true;
				events.Add (eventDescription);

				try {
					return UploadEvents (true);
				} catch (Exception ex) {
					Log.Error (TAG, ex, "EnqueueEvent: Error while trying to persist/enqueue events");
					return false;
				}
			}
		}

		/// <summary>
		/// The final branch is reached when an upload is already running, the service is
		/// unreachable, the queue is empty, or the upload threw; only then does it fall back to
		/// saving.
		/// </summary>
		bool UploadEvents (bool fallbackToPersist)
		{
			lock (monitor) {
				if (Uploading) {
					Log.Warning (TAG, "Already uploading");
				} else if (!Session.IsSelbevioServiceAccessible) {
					Log.Error (TAG, "Selbevio service is not accessible, shouldn't be uploading");
				} else if (events.Count > 0) {
					try {
						Uploading = true;

						// Takes the first min(count, 30) events; with 45 queued, 30 go now and the
						// other 15 go in the round that OnUploadComplete starts.
						var batch = new JsonArray (events.Take (Math.Min (events.Count, UPLOAD_BATCH_SIZE)));
						var payload = batch.ToString ();
						Log.Info (TAG, "Uploading {0} events", batch.Count);

						var encryptedPayload = CryptoHelper.Encrypt (Session.UserKey, System.Text.Encoding.UTF8.GetBytes (payload));
						// The callback captures the batch size, so the completion removes exactly
						// those events even if more were appended in the meantime.
						SelbevioServices.WebService.UploadEvents (response => OnUploadComplete (batch.Count, response), encryptedPayload);
						return true;
					} catch (Exception ex) {
						Uploading = false;
						Log.Error (TAG, ex, "Exception trying to upload events");
					}
				}

				return fallbackToPersist ? PersistEvents () : false;
			}
		}

		void OnUploadComplete (int uploadCount, SelbevioResult<bool> response)
		{
			lock (monitor) {
				Uploading = false;

				if (response.Success && response.Result) {
					Log.Info (TAG, "Events submitted, total: {0}", uploadCount);

					if (uploadCount > 0) {
						// Example: 30 uploaded out of 45 removes 30 and leaves 15; 30 out of 30
						// clears the queue. Setting HasNewEvents then lets the follow-up
						// UploadEvents(true) save the shrunken queue once it falls back to
						// persisting, so uploaded events are not reloaded later.
						if (uploadCount == events.Count) {
							events.Clear ();
						} else if (uploadCount < events.Count) {
							for (var i = 0; i < uploadCount; i++) {
								events.RemoveAt (0);
							}
						} else {
							Log.Wtf (TAG, "Unexpected upload count {0}", uploadCount);
						}

						HasNewEvents = true;
						UploadEvents (true);
					}
				} else {
					Log.Error (TAG, "Failed to submit events");
					// On failure the events stay in memory and a save is attempted, so they
					// survive a restart.
					PersistEvents ();
				}
			}
		}

		void OnFileStoreStateChanged (object sender, EventArgs e)
		{
			LoadPersistedEvents(sender as FileStorage);
		}

		void LoadPersistedEvents (FileStorage filestore)
		{
			// Returns without setting LoadedFromDisk, so a later storage state change can try
			// again.
			if (filestore == null || !filestore.IsAvailable || !Session.IsAuthenticated) {
				return;
			}

			lock (monitor) {
				if (LoadedFromDisk) {
					return;
				}

				// Both flags are set under the lock, so only the first caller starts a load, and
				// saves are blocked until it finishes.
				LoadedFromDisk = true;
				Persisting = true;
			}

			ThreadAssist.SpawnThreadPool (LoadPersistedEventsInBackground, filestore);
		}

		void LoadPersistedEventsInBackground (object state)
		{
			ThreadAssist.AssertNotInMainThread ();
			var filestore = state as FileStorage;

			try {
				var allEvents = new JsonArray ();

				var loadedEvents = LoadEvents (filestore, FILESTORE_EVENTLOG_KEY);
				if (loadedEvents != null) {
					allEvents.AddRange (loadedEvents);
				}

				if (allEvents.Count > 0) {
					Log.Info (TAG, "LoadPersistedEventsInBackground: Loaded {0} old events", allEvents.Count);

					lock (monitor) {
						// Loaded events go after any events enqueued since startup, so older
						// events are uploaded after newer ones.
						events.AddRange (allEvents);
						HasNewEvents = true;

						// Starts the upload on the main thread only when the service is reachable;
						// otherwise the connection-status handler does it later.
						ThreadAssist.ProxyToMainIf (Session.IsSelbevioServiceAccessible, () => UploadEvents (false));
					}
				}

				Log.Info (TAG, "LoadPersistedEventsInBackground: Finished loading events");
			} catch (Exception ex) {
				Log.Error (TAG, ex, "LoadPersistedEventsInBackground: Failed to load events from storage");
			} finally {
				// Runs on success and failure alike, which unblocks PersistEvents.
				Persisting = false;
			}
		}

		/// <summary>
		/// Blocks until the storage callback has run, using the event as the signal. It returns
		/// null when the file is missing or can't be read; the finally clause sets the event so the
		/// wait ends even on errors.
		/// </summary>
		JsonArray LoadEvents (FileStorage filestore, string filename)
		{
			if (!filestore.Has (filename)) {
				Log.Info (TAG, "LoadEvents: No existing events file: {0}", filename);
				return null;
			}

			var wait = new ManualResetEvent (false);
			JsonArray loadedEvents = null;
			filestore.GetReadOnlyStream (filename, (key, stream) => {
				try {
					using (stream) {
						using (var reader = new BinaryReader (stream)) {
							using (new SelbevioBsonSerializer ()) {
								var document = new BsonObject<BsonSerializer> (reader);
								// Expects the stored document's events entry to be a JSON array;
								// any other shape throws, is logged, and leaves the result null.
								loadedEvents = (JsonArray)document[EVENTS_ARRAY_KEY];
							}
						}
					}
					return;
				} catch (Exception ex) {
					Log.Error (TAG, ex, "LoadEvents: Failed to load events events for {0}", filename);
					return;
				} finally {
					wait.Set ();
				}
			});

			wait.WaitOne ();

			if (loadedEvents != null && loadedEvents.Count > 0) {
				Log.Info(TAG, "LoadEvents: Loaded {0} events from {1}", loadedEvents.Count, filename);
			}

			return loadedEvents;
		}

		/// <summary>
		/// Returns true only when a background write was scheduled.
		/// </summary>
		bool PersistEvents ()
		{
			lock (monitor) {
				if (!LoadedFromDisk || !filestore.IsAvailable) {
					Log.Warning (TAG, "PersistEvents: Can't persist events right now");
					return false;
				}

				if (!HasNewEvents) {
					Log.Info (TAG, "PersistEvents: No new events to persist");
					return false;
				}

				if (Persisting) {
					Log.Warning (TAG, "PersistEvents: Already persisting. Ignoring request.");
					return false;
				}

				Persisting = true;
				ThreadAssist.SpawnThreadPool (PersistEventsInBackground);
				return true;
			}
		}

		void PersistEventsInBackground (object state)
		{
			ThreadAssist.AssertNotInMainThread ();

			try {
				var container = new JsonObject ();
				var fullEventsCount = 0;

				lock (monitor) {
					// Copies the queue under the lock so serialization and file I/O run without
					// holding it.
					var eventsToPersist = new JsonArray ();
					eventsToPersist.AddRange (events);
					fullEventsCount = eventsToPersist.Count;
					container[EVENTS_ARRAY_KEY] = eventsToPersist;
				}

				filestore.GetReadWriteStream (FILESTORE_EVENTLOG_KEY, (key, stream) => {
					try {
						using (stream) {
							using (var writer = new BinaryWriter (stream)) {
								using (var serializer = new SelbevioBsonSerializer ()) {
									serializer.Serialize (container, writer);
								}
							}
						}

						lock (monitor) {
							// Example: 10 events written while the queue has grown to 12 leaves
							// HasNewEvents true, so the next save writes again.
							HasNewEvents = fullEventsCount < events.Count;
							Persisting = false;
						}

						Log.Info (TAG, "PersistEventsInBackground: Finished persisting {0} events", fullEventsCount);
						return;
					} catch (Exception ex) {
						Log.Wtf (TAG, ex, "PersistEventsInBackground", "Failed to complete persisting events");

						lock (monitor) {
							Persisting = false;
						}
					}
				});
			} catch (Exception ex) {
				// Catches exceptions thrown by GetReadWriteStream itself, outside the stream
				// callback, so Persisting is still cleared.
				Log.Wtf (TAG, ex, "PersistEventsInBackground", "Failed to persist events");

				lock (monitor) {
					Persisting = false;
				}
			}
		}

		[Obsolete("Tests")]
		public bool IsPersisting {
			get { return Persisting; }
		}
	}
}
