using System;
using System.IO;
using System.Linq;
using Hyena;
using Syroza.Data;

namespace Selbevio.Android.Local
{
	/// <summary>
	/// Finds the tracks an earlier version of the app downloaded (one file per track key and
	/// playback key version, named "key.version", in its "sync" folder on the external storage),
	/// so they can be converted instead of downloaded again, and removes them afterwards.
	/// </summary>
	public class OldAppFileMigrationHelper
	{
		private const string TAG = "OldAppFileMigrationHelper";
		private static readonly Lazy<OldAppFileMigrationHelper> instance =
			new Lazy<OldAppFileMigrationHelper> (() => new OldAppFileMigrationHelper ());

		public static OldAppFileMigrationHelper Instance {
			get { return instance.Value; }
		}

		private readonly string old_files_path;

		private OldAppFileMigrationHelper ()
		{
			var external = Application.Instance.GetExternalFilesDir (null);
			old_files_path = external == null ? null : Path.Combine (external.AbsolutePath, "sync");
		}

		private string GetOldFilePath (ObjectKey trackKey, long playbackKeyVersion)
		{
			return Path.Combine (old_files_path, String.Format ("{0}.{1}", (string)trackKey, playbackKeyVersion));
		}

		public bool CanMigrate ()
		{
			return old_files_path != null && Directory.Exists (old_files_path)
				&& Directory.EnumerateFiles (old_files_path).Any ();
		}

		public FileStream GetOldFileForTrack (ObjectKey trackKey, long playbackKeyVersion)
		{
			if (!CanMigrate ()) {
				return null;
			}
			var path = GetOldFilePath (trackKey, playbackKeyVersion);
			return File.Exists (path) ? File.OpenRead (path) : null;
		}

		public void RemoveOldFileForTrack (ObjectKey trackKey, long playbackKeyVersion)
		{
			if (old_files_path != null) {
				File.Delete (GetOldFilePath (trackKey, playbackKeyVersion));
			}
		}

		/// <summary>
		/// Deletes up to count old files, oldest first, and returns the bytes freed.
		/// </summary>
		public long RepoMan (int count)
		{
			if (!CanMigrate ()) {
				return 0;
			}
			long freed = 0;
			foreach (var file in new DirectoryInfo (old_files_path).GetFiles ().OrderBy (f => f.LastWriteTimeUtc).Take (count)) {
				freed += file.Length;
				file.Delete ();
			}
			return freed;
		}

		/// <summary>
		/// Deletes the old files once every track was synced again.
		/// </summary>
		public void CleanUpOldFiles ()
		{
			if (old_files_path != null && Directory.Exists (old_files_path)) {
				try {
					Directory.Delete (old_files_path, true);
				} catch (IOException e) {
					Log.Error (TAG, e, "Could not delete the old files");
				}
			}
		}
	}
}
