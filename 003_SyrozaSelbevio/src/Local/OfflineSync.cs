/*
 * Keeps offline content in step with the user's collection by routing session, connection,
 * collection and offline audio events into a SyncEngine and a CollectionSyncMonitor. The
 * constructor builds both objects and subscribes all handlers. CheckSyncNeeded runs a check only
 * when the session is authenticated, the service is accessible, the audio is ready and the engine
 * is not disabled; the monitor compares the keys from GetSyncedKeys and reports added, removed and
 * changed keys back to the engine. When the engine moves from Disabled to Idle, timestamps missing
 * from sync keys are fetched from the web service in batches of 100, waiting at most 60 seconds,
 * before a sync check is requested.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Hyena;
using Hyena.Json;

using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Local;
using Syroza.Selbevio.Local.Sync;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Net.Secret;

namespace Syroza.Selbevio.Local
{
	public class OfflineSync
	{
		const string TAG = "OfflineStore";

		public SyncEngine SyncEngine { get; private set; }
		IOfflineAudio Audio { get; set; }
		CollectionSyncMonitor SyncMonitor { get; set; }
		public DateTime LastSyncTime { get { return SyncMonitor.LastSyncTime; } }

		public OfflineSync (IOfflineAudio audio)
		{
			this.Audio = audio;

			var controller = new SyncController (Session.Implementation, audio, FileStorage.ExternalStorageProvider);
			SyncEngine = new SyncEngine (controller, Session.ObjectModels as IObjectModelsInternal, Audio, Session.Images);

			// The monitor calls GetSyncedKeys to learn the current key set it compares against.
			SyncMonitor = new CollectionSyncMonitor (GetSyncedKeys);
			SyncMonitor.SyncStateChanged += OnSyncMonitorCallback;
			SyncEngine.SyncStateChanged += OnSyncEngineStateChanged;

			Session.SessionStatusChanged += OnSessionStatusChanged;
			Session.ConnectionStatusChanged += OnConnectionStatusChanged;

			Audio.ReadyStateChanged += OnOfflineAudioStateChanged;
		}

		/// <summary>
		/// When not ready, a given callback is invoked at once with false. A non-null callback
		/// while the engine is Idle clears the sync list first, and immediately chooses Check over
		/// DeferCheck.
		/// </summary>
		public void CheckSyncNeeded (Action<bool> completeCallback = null, bool immediately = false)
		{
			if ((Session.IsAuthenticated && Session.IsSelbevioServiceAccessible && Audio.IsReady && SyncEngine.State != SyncState.Disabled)) {
				if (completeCallback != null && SyncEngine.State == SyncState.Idle) {
					SyncEngine.ClearSyncList ();
				}
				if (immediately) {
					SyncMonitor.Check (completeCallback);
				} else {
					SyncMonitor.DeferCheck (completeCallback);
				}
			} else {
				Log.Warning (TAG, "Asked to run sync check, but not ready yet");
				if (completeCallback != null) {
					completeCallback (false);
				}
			}
		}

		/// <summary>
		/// Every Source model instance recomputes its offline-playable state, because readiness of
		/// the audio store changes what can be played offline.
		/// </summary>
		void OnOfflineAudioStateChanged()
		{
			Log.Info (TAG, "OfflineAudio state changed, invalidating offline state for all models");
			
			var instances = ModelFactory.GetAllInstances();

			foreach (var model in instances) {
				if (model is Source) {
					((Source)model).InvalidateOfflinePlayable();
				}
			}
		}

		/// <summary>
		/// Declared async void, so the event raiser does not wait for the timestamp fetch; the sync
		/// check below runs only after that fetch returns.
		/// </summary>
		protected virtual async void OnSyncEngineStateChanged (SyncState oldstate, SyncState newstate)
		{
			if (oldstate == SyncState.Disabled && newstate == SyncState.Idle) {
				await UpdateSyncKeysTimestamp();
				
				bool clear = Audio.ShouldRefreshModelsForUpgrade();

				Log.Info (TAG,
				          clear
					? "Forcing a sync check because of the upgrade"
					: "Not an upgrade - not going to force a sync check right away");

				// The no-op callback is non-null, so an Idle engine has its sync list cleared;
				// clear decides whether the check runs immediately or deferred.
				CheckSyncNeeded (x => { }, clear);

			} else if (oldstate == SyncState.Syncing && newstate == SyncState.Idle) {
				Log.Info (TAG, "Finished syncing. Logging last sync time");
				// Stores the monitor's server timestamp as the session's last sync time, but only
				// when a sync pass finishes.
				Session.LastSyncTimestamp = SyncMonitor.LastSyncServerTimestamp;
			}
		}

		void GetSyncedKeys (Action<IEnumerable<ObjectKey>> callback)
		{
			// The HashSet merges the engine's keys with the offline-playable keys, so a key
			// present in both sets is reported once.
			var syncKeys = new HashSet<ObjectKey> (SyncEngine.AllKeysToSync);
			syncKeys.UnionWith (Session.ObjectModels.Offline.Queries.GetOfflinePlayableKeys ());
			callback (syncKeys);
		}

		void OnSyncMonitorCallback (IEnumerable<ObjectKey> added, IEnumerable<ObjectKey> removed, IEnumerable<ObjectKey> changed)
		{
			// Changed keys are passed first, then removed keys, then added keys, each as a
			// separate call into the engine.
			SyncEngine.Changed (changed);
			SyncEngine.Remove (removed);
			SyncEngine.Add (added, false);
		}

		void OnConnectionStatusChanged (object sender, ConnectionStatusArgs e)
		{
			// The bit tests match only a transition from service inaccessible to accessible, so
			// repeated status events while online do not trigger a check.
			if ((e.PreviousStatus & ConnectionStatus.SelbevioServiceAccessible) == ConnectionStatus.None
				&& (e.CurrentStatus & ConnectionStatus.SelbevioServiceAccessible) != ConnectionStatus.None) {
				// just went online
				if (Audio.IsReady && SyncEngine.State != SyncState.Disabled) {
					Log.Info (TAG, "Just went online. Checking if sync needed shortly.");
					CheckSyncNeeded ();
				}
				UpdateCollectionChangedListener ();
			}
		}

		void OnSessionStatusChanged (object sender, SessionStatusArgs e)
		{
			UpdateCollectionChangedListener ();
		}

		void UpdateCollectionChangedListener ()
		{
			if (Session.CurrentSessionStatus == SessionStatus.Ready && Session.IsAuthenticated && Session.IsSelbevioServiceAccessible) {
				// Unsubscribing before subscribing keeps a single handler from this instance even
				// though session and connection events call this repeatedly.
				Session.CurrentUser.Collection.CollectionChanged -= OnCollectionChanged;
				Session.CurrentUser.Collection.CollectionChanged += OnCollectionChanged;
			}
		}

		void OnCollectionChanged (object sender, CollectionEventArgs e)
		{
			// Either key list may be null; each non-null list updates the engine and schedules a
			// deferred monitor check.
			if (e.RemovedKeys != null) {
				SyncEngine.Remove (e.RemovedKeys);
				SyncMonitor.DeferCheck ();
			}
			if (e.AddedKeys != null) {
				SyncEngine.Add (e.AddedKeys);
				SyncMonitor.DeferCheck ();
			}
			
			if (Audio.IsReady && SyncEngine.State != SyncState.Disabled) {
				Log.Info (TAG, "Collection changed. Checking if sync needed.");
				CheckSyncNeeded ();
			}
		}

		/// Attempts to find its own sync keys that require Timestamps and call
		/// the GetSetContentsWithMetadata service in chunks and update the database

		private async Task<bool> UpdateSyncKeysTimestamp()
		{
			// Returns false without contacting the service when not ready or when no keys lack a
			// timestamp; otherwise returns true after applying whatever batches finished.
			if (!Session.IsAuthenticated || !Session.IsSelbevioServiceAccessible || !Audio.IsReady) {
				Log.Info (TAG, "UpdateSyncKeysTimestamp cannot run: IsAuthenticated: {0}, ServiceAccessible: {1}, IsReady: {2}",
					   Session.IsAuthenticated,
					   Session.IsSelbevioServiceAccessible,
					   Audio.IsReady);

				return false;
			}
			
			var downloadSetKeys = Audio.GetSyncKeysWithNoTimestamp();
			if (downloadSetKeys.Count () == 0) {
				Log.Info (TAG,"UpdateSyncKeysTimestamp: no sync keys to update");
				return false;
			}

			var chunkSize = 100;
			var timeout = TimeSpan.FromSeconds (60);
			var currentBatchIndex = 0;
			// For example, 250 keys give ceil(250 / 100) = 3 batches of 100, 100 and 50 keys, and
			// the loop below fills one task slot per batch.
			var batchCount = (int)Math.Ceiling((double)downloadSetKeys.Count()/(double)chunkSize);
			var getSyncMetaTasks = new Task<Dictionary<ObjectKey, SyncSortMeta>>[batchCount];
			var listOfKeys = downloadSetKeys.ToList();
			Log.Info (TAG,"UpdateSyncKeysTimestamp: batchCount = {0}",batchCount);
			

			//UI is not supposed to start before sync state is reset to Idle.
			//Reaching here means UI must be in the sync page and 
			//we don't want to wait for the result of the meta service before we return Idle.
			//Thus we make these service calls in the background and wait for up to 1 minute

			while(currentBatchIndex * chunkSize < downloadSetKeys.Count())
			{
				Log.Info(TAG, "UpdateSyncKeysTimestamp: currentBatchIndex = {0}", currentBatchIndex);

				var batchKeys = 
					listOfKeys
						.Skip(currentBatchIndex * chunkSize)
						.Take(chunkSize)
						.Select(i => new ObjectKey(i));

				getSyncMetaTasks[currentBatchIndex] = GetSetContentsWithMetadata(batchKeys);
				currentBatchIndex++;
			}

			// Waiting through WhenAny does not rethrow a batch failure, so a faulted batch cannot
			// abort the method; the timeout bounds the wait at 60 seconds.
			var getSyncMetaTask = Task.WhenAll (getSyncMetaTasks);
			var timeoutTask = Task.Delay (timeout);

			//the first one to complete
			await Task.WhenAny (getSyncMetaTask, timeoutTask);
			
			if (timeoutTask.IsCompleted) {
				Log.Warning (TAG, "UpdateSyncKeysTimestamp: Timeout after {0} seconds",(int)timeout.TotalSeconds);
			};
			if (getSyncMetaTask.IsCompleted) {
				Log.Info (TAG, "UpdateSyncKeysTimestamp: Update tasks completed");
			}

			// Batches still running after the timeout, or that faulted, are skipped; only
			// completed results with at least one entry are written through UpdateSyncedMeta.
			for (var i = 0; i < getSyncMetaTasks.Length; i++) {

				var batchTask = getSyncMetaTasks[i];
				// Only batches that ran to completion are read; a faulted batch, such as a
				// DeserializeSyncMeta failure, is skipped.
				if (batchTask != null && batchTask.Status == TaskStatus.RanToCompletion) {

					var syncMetas = batchTask.Result;

					if (syncMetas != null && syncMetas.Count > 0) {

						Audio.UpdateSyncedMeta (syncMetas);

						Log.Info (TAG, "UpdateSyncKeysTimestamp: Update synced meta for batch {0}: {1}",
							i, 
							String.Join(",",syncMetas.Select(kvp => "{" + (string)kvp.Key +"="+ kvp.Value.DateTimeAdded +","+ kvp.Value.SortId + "}")));
					} 
				} 
			}

			return true;
		}

		/// <summary>
		/// Wraps the callback-based service call in a Task. A null response completes the task with
		/// null, which the batch loop ignores, and a deserialization error faults only this batch.
		/// </summary>
		Task<Dictionary<ObjectKey, SyncSortMeta>> GetSetContentsWithMetadata(IEnumerable<ObjectKey> keys)
		{
			Log.Info (TAG,"GetSetContentsWithMetadata: Set contents meta data for {0} keys", keys.Count());
			// Field filter string passed unchanged to the service with the request.
			var contentMetadataAdditionalFields = "-Album.*,-Playlist.*,-Track.*";
			var taskCompletionSource = new TaskCompletionSource<Dictionary<ObjectKey, SyncSortMeta>>();

			SelbevioServices.WebService.GetSetContentsWithMetadata(response =>  {

				Log.Info (TAG,"GetSetContentsWithMetadata: Meta data returned");

				if (response == null) { 
					taskCompletionSource.TrySetResult(null);

				} else {
					try{
						var syncMeta = DeserializeSyncMeta (response.Result, keys);
						taskCompletionSource.TrySetResult(syncMeta);
					} 
					catch (Exception exception) {
						taskCompletionSource.SetException(exception);
					}				
				}
			},
			Audio.GetDownloadSetType(),
			keys,
			Audio.GetCurrentUserKey(),
			contentMetadataAdditionalFields);
			
			return taskCompletionSource.Task;
		}

		/// <summary>
		/// Builds metadata only for the requested keys that appear in the response with a non-null
		/// object; a null response yields an empty dictionary.
		/// </summary>
		Dictionary<ObjectKey, SyncSortMeta> DeserializeSyncMeta(JsonObject json, IEnumerable<ObjectKey> keys)
		{
			var updates = new Dictionary<ObjectKey, SyncSortMeta>();

			if (json != null) {

				foreach (var key in keys) {

					JsonObject metaData;

					if (json.TryGetValue<JsonObject>((string)key, out metaData)) {
						if (metaData == null)
							continue;

						// The parsed timestamp is tagged as UTC without any conversion of its
						// value.
						var dateTimeAdded = DateTime.SpecifyKind(metaData.GetDateTime("timestamp"), DateTimeKind.Utc);

						int intTimeStamp;
						// sortId is optional; for example, an entry without it gets SortId null
						// while DateTimeAdded is still set.
						var success = metaData.TryGetValue<int>("sortId", out intTimeStamp);
						int? timeStamp = null;
						if (success) timeStamp = intTimeStamp;

						updates.Add(key, new SyncSortMeta {
							DateTimeAdded = dateTimeAdded,
							SortId = timeStamp
						});
					}
				}
			} 

			return updates;
		}
	}
}
