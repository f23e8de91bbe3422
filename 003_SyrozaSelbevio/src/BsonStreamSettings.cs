/*
 * Persists settings as BSON through a stream that subclasses open, wrapping each load and save in
 * a named system mutex so holders of the same name do not touch the file at once. A missing or
 * unreadable file loads as an empty dictionary flagged as a migration.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

using Hyena;
using Hyena.Json.Bson;

using Syroza.Selbevio.Data;
using Syroza.Settings;

namespace Syroza.Selbevio
{
	public abstract class BsonStreamSettings : Syroza.Settings.Settings
	{
		const string TAG = "BsonStreamSettings";

		Mutex mutex = new Mutex (false, "Selbevio.BsonStreamSettings");

		public BsonStreamSettings () : base ()
		{
			InvalidateCache ();
		}

		protected void MutexWait ()
		{
			mutex.WaitOne ();
		}

		protected void MutexRelease ()
		{
			mutex.ReleaseMutex ();
		}

		protected override void OnReloadFromDisk (out IDictionary<string, object> settings, out bool isMigration)
		{
			using (Log.DebugTimer (TAG, "OnLoad")) {
				MutexWait ();
				try {
					// The return runs inside try, so finally still releases the mutex on success.
					using (Stream stream = OpenStream (FileMode.Open, FileAccess.Read))
						settings = new BsonObject<SelbevioBsonSerializer> (new BinaryReader (stream));
					isMigration = false;
					return;
				} catch (FileNotFoundException) {
				} catch (Exception e) {
					Log.Error (TAG, e, "Unable to deserialize settings. Clearing all.");
				} finally {
					MutexRelease ();
				}

				settings = new Dictionary<string, object> ();
				isMigration = true;
			}
		}

		protected override void OnSave ()
		{
			using (Log.DebugTimer (TAG, "OnSave")) {
				MutexWait ();
				try {
					// FileMode.Create truncates any existing file before the snapshot is written.
					using (Stream stream = OpenStream (FileMode.Create, FileAccess.Write))
						new SelbevioBsonSerializer ().Serialize ((Dictionary<string, object>)Snapshot (), new BinaryWriter (stream));
				} catch (Exception e) {
					Log.Error (TAG, e, "Unable to serialize settings.");
				} finally {
					MutexRelease ();
				}
			}
		}

		protected abstract Stream OpenStream (FileMode mode, FileAccess access);
	}
}
