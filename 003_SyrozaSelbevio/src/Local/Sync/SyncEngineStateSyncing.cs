/*
 * Syncs one source at a time from the SyncList. Each HandleSyncingState call does one of three
 * things: it caches images for the current source, starts one track's audio download, or marks the
 * source finished. Each step's outcome is reported through Complete. Only one image fetch or
 * download runs at a time, guarded by waiting_on_async_data; the image callback and the audio
 * events clear that flag. Progress is derived from SyncList counters plus the in-flight download
 * fraction, then written into the source models' SyncProgress and IsSyncing.
 */
using System;
using System.Linq;
using Hyena;
using Syroza.Data;
using Syroza.Selbevio.Data;

namespace Syroza.Selbevio.Local.Sync
{
	internal sealed class SyncEngineStateSyncing : BaseSyncEngineState
	{
		const string TAG = "SyncEngineStateSyncing";

		/// <summary>
		/// Key of the source last marked as syncing. It is compared with ObjectKey.Empty on exit so
		/// that flag can be cleared.
		/// </summary>
		ObjectKey last_source_key;
		/// <summary>
		/// Key of the source whose images finished caching while it was still current. Images are
		/// fetched once per source before any of its tracks.
		/// </summary>
		ObjectKey has_cached_images_for_key;
		/// <summary>
		/// True while an image fetch or audio download is outstanding. New requests are refused
		/// until a callback or audio event clears it.
		/// </summary>
		bool waiting_on_async_data;

		public SyncEngineStateSyncing (SyncController controller, SyncList list,
		                               IObjectModelsInternal objectmodels, IImages images,
		                               IOfflineAudio audio, SyncEngine.SyncStateCompleteCallback transitionCallback)
			: base (SyncState.Syncing, controller, list, objectmodels, images, audio, transitionCallback)
		{
			// These audio events drive the rest of the state: progress updates, and completion or
			// failure, which release the async guard.
			audio.ProgressChanged += OnOfflineAudioDownloadProgress;
			audio.DownloadCompleted += OnOfflineAudioDownloadComplete;
			audio.DownloadFailed += OnOfflineAudioDownloadFailed;
			// Sets Progress from the SyncList counters before any download has reported.
			UpdateOverallProgress ();
		}

		public override void OnEnter (SyncState previousState)
		{
			Log.Info (TAG, "OnEnter");
			HandleSyncingState ();
		}

		public override void OnExit (SyncState newState)
		{
			// Cancels any running download and clears the last source's syncing flag, so no model
			// keeps showing as syncing after the state is left.
			if (Audio.IsDownloading) {
				Log.Info (TAG, "SyncState OnExit cancelling audio download");
				Audio.CancelDownload ();
			}
			if(last_source_key != ObjectKey.Empty) {
				SetSourceSyncing(last_source_key, false);
			}
			Progress = 0;
		}

		void HandleSyncingState ()
		{
			Source currentSource = SyncList.CurrentSource;
			// An empty queue or a null current source means nothing can be synced from this state,
			// so the call is dropped.
			if (SyncList.AlbumsAndPlaylists.Count == 0 || currentSource == null) {
				Log.Error (TAG, "HandleSyncing called at unexpected time. Bug in UpdateState?");
				return;
			} else if (waiting_on_async_data) {
				Log.Info (TAG, "HandleSyncing ignored since async request already in progress");
				return;
			}

			// SetSourceSyncing ignores ObjectKey.Empty, so the first source's arrival clears
			// nothing.
			if(currentSource.ObjectKey != last_source_key) {
				Log.Info (TAG, "Syncing advanced to a new source: {0}", currentSource.ObjectKey);
				SetSourceSyncing (currentSource.ObjectKey, true);
				SetSourceSyncing (last_source_key, false);
				last_source_key = currentSource.ObjectKey;
			}
			UpdateCurrentSourceProgress ();

			// Images come first. Returning here defers the track download; after the callback
			// records the key, a later call passes this check.
			if(currentSource.ObjectKey != has_cached_images_for_key) {
				CacheImagesForSource(currentSource);
				return;
			}
			// Null means no track of this source is still pending, so the source is done and the
			// index advances.
			ObjectKey? currentKey = SyncList.CurrentTrackKey;
			if (currentKey != null) {
				StartTrackDownload (currentSource, (ObjectKey)currentKey);
			} else {
				Log.Info(TAG, "Finished syncing {0}", currentSource.ObjectKey);
				SyncList.FinishedSyncingCurrentSource();
				ThreadAssist.ProxyToMainAlways(() => Complete(true));
			}
		}

		void CacheImagesForSource(Source source)
		{
			if(waiting_on_async_data) {
				Log.Warning(TAG, "StoreImagesForSource called in unexpected state");
				return;
			}
			Log.Info(TAG, "Getting images for {0}", source.ObjectKey);
			waiting_on_async_data = true;
			// If the source is no longer current when the callback runs, its key is not recorded,
			// so the next current source still gets its images fetched.
			Images.StoreImagesForSource(source, (cached_source, success) =>
				{
					ThreadAssist.AssertInMainThread();
					Log.Info(TAG, "{0} getting {1} for {2}", success ? "Finished" : "Failed",
					         success ? "images" :"one or more images",
					         source.ObjectKey);
					if(source == SyncList.CurrentSource) {
						has_cached_images_for_key = source.ObjectKey;
					} else {
						Log.Warning(TAG, "StoreImagesForSource finished, but expected currentsource was no longer there.");
					}
					waiting_on_async_data = false;
					Complete(true);
				});
		}

		void StartTrackDownload(Source source, ObjectKey trackKey)
		{
			if(waiting_on_async_data) {
				Log.Warning(TAG, "StartTrackDownload called in unexpected state");
				return;
			}
			Log.Info(TAG, "Getting audio track {0} for source {1}", trackKey, source);
			waiting_on_async_data = true;
			// Defensive only: a download left running from elsewhere is cancelled before the new
			// one starts.
			if (Audio.IsDownloading) {
				Log.Warning (TAG, "Audiostore already downloading? Unexpected.");
				Audio.CancelDownload();
			}
			Audio.StartDownloadForTrackKey(trackKey);
		}

		/// <summary>
		/// Both arguments are ignored; progress is read from Audio.Progress and
		/// Audio.IsDownloading.
		/// </summary>
		void OnOfflineAudioDownloadProgress (ObjectKey trackKey, double progress)
		{
			UpdateCurrentTrackProgress ();
			UpdateCurrentSourceProgress ();
		}

		void OnOfflineAudioDownloadComplete (ObjectKey trackKey)
		{
			ThreadAssist.AssertInMainThread ();
			waiting_on_async_data = false;
			Source currentSource = SyncList.CurrentSource;
			if (currentSource == null) {
				Log.Error (TAG, "No currentsource on OnOfflineAudioDownloadComplete!");
				SetSourceSyncing (trackKey, false);
				SyncList.FinishedSyncingTrack (trackKey);
				Complete (true);
				return;
			}
			Log.Info (TAG, "Finished downloading audio for {0} from source {1}", trackKey, currentSource.ObjectKey);
			ObjectModels.UpdateSourcePlayableOffline(trackKey);
			SetSourceSyncing (trackKey, false);
			// The counter is still zero here because FinishedSyncingTrack runs below. It is
			// therefore zero only right after an album's first track completes. At that point the
			// album's artist is marked offline-playable and dropped from the list.
			if (SyncList.TotalTracksSyncedForCurrentSource == 0 && currentSource is Album) {
				Album album = (Album)currentSource;
				ObjectKey artistKey = album.ArtistKey;
				ObjectModels.UpdateSourcePlayableOffline(artistKey);
				SyncList.Remove(artistKey);
			}
			ObjectModels.UpdateSourcePlayableOffline(currentSource);
			SyncList.FinishedSyncingTrack (trackKey);
			Complete (true);
		}

		/// <summary>
		/// HandleSyncError may blacklist and remove the track. Complete(false) then reports the
		/// failure.
		/// </summary>
		void OnOfflineAudioDownloadFailed (ObjectKey trackKey, bool shouldTryAgain)
		{
			Log.Warning (TAG, "Failed to download audio for {0}, {1} try again", trackKey, shouldTryAgain ? "should" : "will not");
			waiting_on_async_data = false;
			SetSourceSyncing (trackKey, false);
			SyncList.HandleSyncError ((ObjectKey?)trackKey, shouldTryAgain);
			Complete (false);
		}

		/// <summary>
		/// Clearing a non-track source also clears each of its tracks. An AlbumFromCollection
		/// passes the same flag to its root object and artist. Empty keys and sources
		/// GetWeakInstance does not return are skipped.
		/// </summary>
		void SetSourceSyncing (ObjectKey key, bool syncing)
		{
			if (key == ObjectKey.Empty) {
				return;
			}
			Source source = ObjectModels.GetWeakInstance<Source> (key);
			if (source != null) {
				source.IsSyncing = syncing;
				if (!syncing && !(source is Track) && source.TrackKeys != null) {
					foreach(ObjectKey trackKey in source.TrackKeys) {
						SetSourceSyncing(trackKey, false);
					}
				}
				AlbumFromCollection album = source as AlbumFromCollection;
				if(album != null) {
					SetSourceSyncing(album.RootObjectKey, syncing);
					SetSourceSyncing(album.ArtistKey, syncing);
				}
			}
		}

		/// <summary>
		/// Setting progress also marks the source as syncing. An AlbumFromCollection pushes the
		/// same percentage up to its root object.
		/// </summary>
		private void UpdateSourceProgress (ObjectKey key, int progress)
		{
			Source source = ObjectModels.GetWeakInstance<Source>(key);
			if (source != null) {
				source.SyncProgress = progress;
				SetSourceSyncing (key, true);
				if (source is AlbumFromCollection) {
					UpdateSourceProgress(source.RootObjectKey, progress);
				}
			}
		}

		/// <summary>
		/// Example: 3 tracks synced, 2 pending, and a download at 0.5 give (3 + 0.5) * 100 / 5 =
		/// 70. Results above 100 are clamped.
		/// </summary>
		private void UpdateCurrentSourceProgress ()
		{
			int progress = 0;
			int alreadySynced = SyncList.TotalTracksSyncedForCurrentSource;
			int allTracks = SyncList.TotalTracksToSyncForCurrentSource + alreadySynced;
			if (allTracks > 0) {
				progress = (int)(((float)alreadySynced + Audio.Progress) * 100 / allTracks);
				if (progress > 100) {
					Log.Warning (TAG, "Current source progress almost set to >100?, synced:{0} total:{1} download:{2}",
					             alreadySynced, allTracks, Audio.Progress);
					progress = 100;
				}
			}

			UpdateSourceProgress (last_source_key, progress);
			UpdateOverallProgress ();
		}

		/// <summary>
		/// Example: Audio.Progress 0.42 gives 42 on the downloading track's model. A null key
		/// becomes the default ObjectKey.
		/// </summary>
		private void UpdateCurrentTrackProgress()
		{
			if (Audio.IsDownloading) {
				int progress = (int)(Audio.Progress * 100);
				UpdateSourceProgress (Audio.DownloadingTrackKey.GetValueOrDefault (), progress);
			}
		}

		/// <summary>
		/// Example: 10 synced, 30 pending and a download at 0.25 give 10.25 * 100 / 40 = 25.6,
		/// truncated to 25. Out-of-range values are logged but still assigned.
		/// </summary>
		private void UpdateOverallProgress ()
		{
			int allTracks = SyncList.TotalTracksToSync + SyncList.TotalTracksSynced;
			if (allTracks > 0) {
				int progress = (int)((float)(SyncList.TotalTracksSynced + Audio.Progress) * 100 / allTracks);
				if (progress > 100 || progress < 0) {
					Log.Warning (TAG, "Crazy progress values! %{0}", progress);
				}
				Progress = progress;
			} else {
				Progress = 0;
			}
		}
	}
}
