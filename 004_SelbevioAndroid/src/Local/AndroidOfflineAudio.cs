using System;

using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Hyena;
using Syroza.Data;
using Syroza.Selbevio.Local;

using System.IO;
using Syroza.Selbevio.Player;

namespace Selbevio.Android.Local
{
	/// <summary>
	/// Offline track store that, on older-app installs, frees space before downloads and serves
	/// old-app files through the local audio proxy instead of re-downloading them.
	/// </summary>
	class AndroidOfflineAudio : OfflineAudio
	{
		const string TAG = "AndroidAudioStore";
		
		/// <summary>
		/// Number of bytes of free space we'll force the user to have before being allowed to start a new download
		/// </summary>
		private static readonly long REMAINING_BYTE_SIZE_OUTOFSPACE = 350L * 1024 * 1024;
	
        private Stream local_stream;
		
		public AndroidOfflineAudio () : base ()
		{
		}
		
		protected override void UpdateState()
		{
			if (OldAppFileMigrationHelper.Instance.CanMigrate() && Storage.IsAvailable && !Session.IsInBackgroundProcess)
			{
				long bytes_remaining = Storage.AvailableFreeSpace;
				long deleted = 0;
				
				// If we're low on space, free up space by deleting things.
				if (bytes_remaining <= REMAINING_BYTE_SIZE_OUTOFSPACE)
				{
					Log.Warning(TAG, "Removing old files to free up some space. Only {0} available.", bytes_remaining);
					// Deletes in batches of 9 until the floor is cleared or a batch frees nothing;
					// the deleted > 0 check keeps this loop from spinning forever once nothing is
					// left to remove.
					do
					{
						deleted = OldAppFileMigrationHelper.Instance.RepoMan(9);
						bytes_remaining += deleted;
					} while(bytes_remaining <= REMAINING_BYTE_SIZE_OUTOFSPACE && deleted > 0);
					
					// Get bytest_remaining again to make sure we got it right
					bytes_remaining = Storage.AvailableFreeSpace;
					if (bytes_remaining < REMAINING_BYTE_SIZE_OUTOFSPACE)
					{
						Log.Warning(TAG, "Still not enough space after repo-man. Only {0} available.", bytes_remaining);
					}
					else
					{
						// We cleared up some space
						Storage.CheckAvailableSpace();
					}
				}
			}
			
			// Runs whether or not cleanup happened, so the base state logic always sees the
			// current storage state.
			base.UpdateState ();
		}
		
		/// <summary>
		/// Points the current download at the old-app file, if one exists, so the track is copied
		/// locally rather than fetched again. It only acts when the track info matches the key
		/// being downloaded.
		/// </summary>
		private void CheckMigrateOldFile()
		{
		    if (null == DownloadingTrackInfo || DownloadingTrackInfo.TrackKey != DownloadingTrackKey)
		    {
		        Hyena.Log.Error(TAG, "CheckMigrateOldFile called with incorrect downloading_track_info");
		        return;
		    }
			
		    FileStream stream = OldAppFileMigrationHelper.Instance.GetOldFileForTrack(DownloadingTrackInfo.TrackKey, DownloadingTrackInfo.PlaybackKeyVersion);
		    if (stream != null)
		    {
		        // Use the proxy to send the audio data, except don't chunk.
		        AudioStreamHttpProxy.Instance.SendChunked = false;
		        AudioStreamHttpProxy.Instance.Start();
		        // A stream left over from an earlier migration is closed before being replaced so
		        // its file handle is not leaked.
		        if (local_stream != null)
		        {
		            Hyena.Log.Warning(TAG, "Existing local_stream found during migration. Unexpected.");
		            local_stream.Close();
		        }
		        local_stream = stream;
		        // The stream length is cast to int, so this path assumes old files under 2 GiB.
		        Uri uri = AudioStreamHttpProxy.Instance.RegisterStream(DownloadingTrackInfo.TrackKey, stream, MediaType.Unknown, (int)stream.Length, true);
		        DownloadingTrackInfo.TrackUri = uri;
		    }
		}
		
		/// <summary>
		/// Closes the migration stream. The old file is removed only on success, so a failed
		/// download can retry from it.
		/// </summary>
		private void FinishedMigratingOldFile(bool delete)
		{
			if (local_stream != null)
			{
				local_stream.Close();
				local_stream = null;
				if (delete)
				{
					if (null != DownloadingTrackInfo)
					{
						// Just delete the old file, but not the new one, since that could have been copied in full now.
						OldAppFileMigrationHelper.Instance.RemoveOldFileForTrack(DownloadingTrackInfo.TrackKey, DownloadingTrackInfo.PlaybackKeyVersion);
					}
					else
					{
					    Hyena.Log.Error(TAG, "Could not remove old file, as no track info was found");
					}
				}
			}
		}
		
		protected override void StartAudioDownload(int currentRequestSerial)
		{
			// Must run before the base download starts so the download picks up the proxy URI
			// instead of the remote one.
			CheckMigrateOldFile();
			base.StartAudioDownload(currentRequestSerial);
		}
		
		protected override void OnDownloadCompleted()
		{
			// Closes and deletes before the base completion handler moves on to the next track.
			FinishedMigratingOldFile(true);
			base.OnDownloadCompleted();
		}
		
		protected override void OnDownloadFailed(bool tryAgain)
		{
			FinishedMigratingOldFile(false);
			base.OnDownloadFailed(tryAgain);
		}
	}
}
