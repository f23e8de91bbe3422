/*
 * Gives access to a legacy BSON settings file in the domain's isolated storage so its contents can
 * be migrated and the file then deleted. GetForMigration yields an instance only when the file
 * exists, OpenStream supplies the file stream for the inherited settings code, and FinishMigration
 * removes the file.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;

using Hyena;
using Syroza.Selbevio;

namespace Selbevio.Android
{
	sealed class ObsoleteAndroidBsonSettings : BsonStreamSettings
	{
		const string TAG = "ObsoleteAndroidBsonSettings";
		const string SETTINGS_PATH = "selbevio.txt";
		
		private ObsoleteAndroidBsonSettings()
		{
		}

		/// <summary>
		/// Returns null when no legacy file exists, which lets callers skip migration.
		/// </summary>
		public static ObsoleteAndroidBsonSettings GetForMigration()
		{
			if (IsolatedStorageFile.GetUserStoreForDomain().FileExists(SETTINGS_PATH)) {
				return new ObsoleteAndroidBsonSettings();
			}
			return null;
		}
		
		public void FinishMigration()
		{
			try {
				// A failed delete is logged rather than thrown.
				IsolatedStorageFile.GetUserStoreForDomain().DeleteFile(SETTINGS_PATH);
				Log.Info(TAG, "Legacy BSON settings file deleted");
			} catch (Exception e) {
				Log.Error(TAG, e, "Unable to delete legacy BSON settings file");
			}
		}
		
		protected override System.IO.Stream OpenStream(FileMode mode, FileAccess access)
		{
			return new IsolatedStorageFileStream(SETTINGS_PATH, mode, access);
		}
	}
}
