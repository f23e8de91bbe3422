/*
 * Keeps app settings in a SQLite database and, when the migration hook runs with a stored version
 * below 4, pulls older settings into it. The hook reads the version key and tries the
 * SharedPreferences store first. It reads the older BSON store only if that moved nothing, then
 * always recomputes the device ID, and finally writes version 4. Every step writes through the
 * inherited Set. The preferences file is cleared once read, so a later run finds nothing there to
 * copy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Android.Content;
using Android.Database;
using Android.Telephony;
using Android.Widget;
using Hyena;
using Syroza.Selbevio;
using Syroza.Selbevio.Local.Sqlite;
using Syroza.Selbevio.Local.Sync;
using Syroza.Selbevio.Player;
using Syroza.Selbevio.UI;
using Syroza.Settings;

namespace Selbevio.Android
{
    /// <summary>
    /// Settings live in settings.db inside the directory returned by GetDir("databases", 0), which
    /// Android creates in the app's private storage if it is absent.
    /// </summary>
    public class AndroidSettings : SqliteSettings
    {
        private const string TAG = "AndroidSettings";
        /// <summary>
        /// Raising this value sends every store with a lower stamp down the migration path again
        /// the next time the hook runs; stores already at this value return early.
        /// </summary>
        private const int CURRENT_SETTINGS_VERSION = 4;
        private const string SETTINGS_VERSION_KEY = "AstromechSettingsVersion";
        /// <summary>
        /// Key for the chosen device ID. Migrate_v2 may copy a legacy value into it before
        /// Migrate_v3 reads it back as a fallback.
        /// </summary>
        private const string DEVICE_ID_KEY = "generated_deviceid";

        /// <summary>
        /// Used by every migration step to reach SharedPreferences, secure settings and system
        /// services.
        /// </summary>
        private Context context;
        public AndroidSettings(Context context, bool readOnly)
            : base(Path.Combine(context.GetDir("databases", 0).AbsolutePath, "settings.db"), readOnly, true)
        {
            // The migration helpers dereference context, so it must be assigned before Open()
            // runs.
            this.context = context;
            Open();
        }

        /// <summary>
        /// The version is written only after the steps finish. An exception from Migrate_v2 or
        /// Migrate_v3 therefore leaves the old stamp in place, and the whole sequence runs again
        /// next time.
        /// </summary>
        protected override void OnMigrateSettings()
        {
            // check if we need to migrate
            int version = Get<int>(SETTINGS_VERSION_KEY, 0);
            // Stored version 0 means the key was never written (a fresh install or a store with no
            // recorded version); it counts as needing migration and takes the same path as
            // versions 1 to 3 below.
            bool migrationNeeded = version < CURRENT_SETTINGS_VERSION;
            Log.Info(TAG, "Migration needed: {0} (user={1}, current={2})", migrationNeeded, version, CURRENT_SETTINGS_VERSION);

            // do the migration
            if(!migrationNeeded)
            {
                // Example: a stored value of 4 leaves here with nothing touched.
                return;
            }

            // Versions 0 to 3 all take the same path; any other value below the current version
            // falls through to the version stamp without moving data.
            switch(version)
            {
                case 0:
                case 1:
                case 2:
                case 3:
                    // This is a short-circuit: if Migrate_v2 copied at least one preference,
                    // Migrate_v1 is never called. The BSON store is read only when the
                    // SharedPreferences store had nothing usable.
                    if(Migrate_v2() || Migrate_v1())
                    {
                        Log.Info(TAG, "OnMigrateSettings: migration complete");
                    }
                    else
                    {
                        Log.Info(TAG, "OnMigrateSettings: no migration needed");
                    }
                    // Runs whatever the result above, so the device ID is recomputed on every
                    // migration, including a first run with version 0.
                    Migrate_v3();
                    Log.Info(TAG, "OnMigrateSettings: Migrated DeviceIDs");
                    break;
            }

            // Written after the switch even for a value with no case, such as a negative number,
            // so such a store skips migration from then on.
            Set(SETTINGS_VERSION_KEY, CURRENT_SETTINGS_VERSION);
            Log.Info(TAG, "Migrated to version {0}", CURRENT_SETTINGS_VERSION);
        }

        /// <summary>
        /// Overwrites DEVICE_ID_KEY on every call. Example: if the Android ID is null and
        /// TelephonyManager.DeviceId is null, the saved generated_deviceid is used when it holds a
        /// non-empty string; otherwise a new GUID string is used.
        /// </summary>
        private void Migrate_v3()
        {
            //Update Device ID Handling. Prefer the Android ID; if it is missing or bogus, fall back to the IMEI,
            //then to a previously saved generated_deviceid, and ultimately generate one from a GUID
            string deviceId = global::Android.Provider.Settings.Secure.GetString(context.ContentResolver, global::Android.Provider.Settings.Secure.AndroidId);
            // Empty values and these two fixed strings are treated as unusable, compared without
            // regard to case.
            if (string.IsNullOrEmpty(deviceId) || deviceId.Equals("android_id", System.StringComparison.OrdinalIgnoreCase)
                || deviceId.Equals("9774d56d682e549c", System.StringComparison.OrdinalIgnoreCase))
            {
                Hyena.Log.Warning(TAG, "found null or bogus non-unique DeviceId");
                var telephonyManager = context.GetSystemService(global::Android.Content.Context.TelephonyService) as TelephonyManager;
                // If the service lookup yields null, deviceId keeps the value read above.
                if (telephonyManager != null)
                    deviceId = telephonyManager.DeviceId;
                if (!string.IsNullOrEmpty(deviceId))
                {
                    Hyena.Log.Warning(TAG, "using IMEI as DeviceId: " + deviceId);
                }
                else
                {
                    object savedDeviceID;
                    // The saved value counts only if it is a non-empty string; a value of another
                    // type fails the as-cast and leads to a fresh GUID.
                    if (TryGetValue(DEVICE_ID_KEY, out savedDeviceID) && !string.IsNullOrEmpty(savedDeviceID as string))
                    {
                        deviceId = savedDeviceID as string;
                        Hyena.Log.Warning(TAG, "using saved DeviceId: " + deviceId);
                    }
                    else
                    {
                        // Since the result is written below, the generated value becomes the saved
                        // fallback on the next run.
                        deviceId = System.Guid.NewGuid().ToString();
                        Hyena.Log.Warning(TAG, "no IMEI found, generating random DeviceId: " + deviceId);
                    }
                }
            }
            Set(DEVICE_ID_KEY, deviceId);
        }

        /// <summary>
        /// Copies a fixed list of keys from the preferences file, reading each with the getter for
        /// its declared type. Returns true only when at least one key was set.
        /// </summary>
        private bool Migrate_v2()
        {
            // These are all byte arrays that we encoded manually to strings
            const string ENCODING_PREFIX = "$6c1e1e78-956d-4140-976b-c0701fc403ad$";

            // Mode 0 opens the app-private preferences file. A null result is reported as nothing
            // migrated, and nothing is cleared.
            ISharedPreferences sharedPreferences = context.GetSharedPreferences("com.selbevio.astromech.settings", 0);
            if (sharedPreferences == null)
            {
                return false;
            }

            // Knowing a key and the field type we can do the following per key:
            //   1. Determine if the key already exists in the sharedPreferences.
            //   2. If it does exist, determine the type and get the value accordingly in preferences
            //      using the correct API (GetBoolean, GetInt, GetString, etc) and default value.
            //   3. For byte[] values, we need to strip the ENCODING_PREFIX from the string and
            //      Base64-decode the rest back to a byte[].
            Dictionary<string, Type> keyToTypeMapping = new Dictionary<string, Type>() {
                {"ManualOffline", typeof(bool)},
                {"Email", typeof(string)},
                {"Password", typeof(byte[])},
                {"OAuthAuthorizationString", typeof(byte[])},
                {"eb1486870b7a2adff926a6c2a9401e2e95f6064a26525d4b5eb3ccd4160eee93", typeof(byte[])},
                {"LastDeviceUpdateTimestamp", typeof(long)},
                {"LastCheckForUpdates", typeof(long)},
                {"CurrentUser", typeof(byte[])},
                {"LastSyncCheckTimestamp", typeof(long)},
                {"EnableAutoSyncing", typeof(int)},
                {"EnableHighQualityStreams", typeof(int)},
                {DEVICE_ID_KEY, typeof(string)},
            };

            bool migrated = false;
            foreach(KeyValuePair<string, Type> kv in keyToTypeMapping)
            {
                // Absent keys are skipped here, so getter defaults such as false or 0 are never
                // stored for entries that did not exist.
                if(!sharedPreferences.Contains(kv.Key))
                {
                    Log.Info(TAG, "Migrate_v2: Skipping migration of preference '{0}' (does not exist)", kv.Key);
                    continue;
                }
                object obj = null;
                string debug_encoded = null;
                // A stored value of a different type than declared makes the Android getter throw,
                // and this method does not catch it.
                if(kv.Value == typeof(bool))
                {
                    obj = sharedPreferences.GetBoolean(kv.Key, false);
                }
                else if(kv.Value == typeof(int))
                {
                    obj = sharedPreferences.GetInt(kv.Key, 0);
                }
                else if(kv.Value == typeof(long))
                {
                    obj = sharedPreferences.GetLong(kv.Key, 0);
                }
                else if(kv.Value == typeof(string))
                {
                    obj = sharedPreferences.GetString(kv.Key, null);
                }
                else if(kv.Value == typeof(byte[]))
                {
                    string encoded = sharedPreferences.GetString(kv.Key, null);
                    // Example: the prefix followed by AQID yields the bytes 1, 2, 3. A string
                    // without the prefix leaves obj null and the key is skipped.
                    if(encoded != null && encoded.StartsWith(ENCODING_PREFIX))
                    {
                        debug_encoded = encoded.Substring(ENCODING_PREFIX.Length);
                        // A malformed Base64 payload throws FormatException, which leaves the
                        // method before the preferences are cleared.
                        obj = Convert.FromBase64String(debug_encoded);
                    }
                    else
                    {
                        Log.Warning(TAG, "Migrate_v2: Preference '{0}' declared as byte[] but not encoded as expected", kv.Key);
                    }
                }

                // Reached for a null string value or an unprefixed byte[] entry. Bools, ints and
                // longs read from present keys are boxed and never null.
                if(obj == null)
                {
                    Log.Warning(TAG, "Migrate_v2: Preference '{0}' exists but could not be migrated", kv.Key);
                    continue;
                }

                Set(kv.Key, obj);
                // For byte[] entries debug_encoded is set, so the log shows the word (encoded)
                // instead of the decoded bytes.
                Log.Info(TAG, "Migrate_v2: Migrated preference: {0} ({1}) = {2}", kv.Key, obj.GetType(), debug_encoded != null ? (object)"(encoded)" : obj);
                migrated = true;
            }

            // Clears the whole file, including keys outside the list, even when nothing migrated.
            // Commit writes synchronously.
            sharedPreferences.Edit().Clear().Commit();
            return migrated;
        }

        /// <summary>
        /// Copies every entry of the old BSON store unchanged. Returns true once any entry was set,
        /// even if a later entry throws. A failure partway skips FinishMigration and is logged, not
        /// rethrown.
        /// </summary>
        private bool Migrate_v1()
        {
            // Null means there is no old store to read, reported as nothing migrated.
            ObsoleteAndroidBsonSettings oldSettings = ObsoleteAndroidBsonSettings.GetForMigration();
            if(oldSettings == null)
            {
                return false;
            }

            bool migrated = false;
            try
            {
                foreach(KeyValuePair<string, object> kv in oldSettings)
                {
                    Log.Info(TAG, "Migrate_v1: {0}", kv.Key);
                    // The simple Set call will take the object and store it to the database.
                    // BSON settings have the convenience of automatically dealing with types
                    // and so we can let the sqlite layer do this rather than specify them.
                    Set(kv.Key, kv.Value);
                    migrated = true;
                }
                oldSettings.FinishMigration();
            }
            catch(Exception e)
            {
                Log.Error(TAG, e, "Migrate_v1: exception when migrating");
            }

            return migrated;
        }

        /// <summary>
        /// Maps the earliest preference names onto the current keys and translates numeric codes
        /// into the current enum values. Returns true whenever the preferences object exists,
        /// whether or not any value was found.
        /// </summary>
        private bool Migrate_v0()
        {
            ISharedPreferences sharedPreferences = context.GetSharedPreferences("com.selbevio.android.settings", 0);
            if(sharedPreferences == null)
            {
                return false;
            }

            string userName = sharedPreferences.GetString("userName", null);
            string password = sharedPreferences.GetString("password", null);
            // -1 marks a missing key; it falls outside 0 to 2, so the matching block below is
            // skipped.
            int autoSyncNewPlaylists = sharedPreferences.GetInt("backgroundSync", -1);
            int enableHighQualityStreams = sharedPreferences.GetInt("highQualityStream2", -1);

            // Email and password are copied only as a pair; if either is empty, neither is
            // written.
            if(!string.IsNullOrEmpty(userName) && !string.IsNullOrEmpty(password))
            {
                Set("Email", userName);
                // Stores whatever SecureString returns for the password, not the raw string.
                Set("Password", this.SecureString(password));
                Log.Info(TAG, "Migrate_v0: Migrated Email/Password from Legacy Selbevio: {0}", userName);
            }

            if(autoSyncNewPlaylists >= 0 && autoSyncNewPlaylists <= 2)
            {
                // Every case in the range overwrites this starting value. Example: backgroundSync
                // 1 gives Always.
                AutoSyncSetting autoSyncMigratedValue = AutoSyncSetting.Always;
                switch(autoSyncNewPlaylists)
                {
                    case 0:
                        autoSyncMigratedValue = AutoSyncSetting.Disabled;
                        break;
                    case 1:
                        autoSyncMigratedValue = AutoSyncSetting.Always;
                        break;
                    case 2:
                        autoSyncMigratedValue = AutoSyncSetting.Disabled;
                        break;
                }
                // Stored as the enum's integer value, matching the int type Migrate_v2 declares
                // for this key.
                Set("EnableAutoSyncing", (int)autoSyncMigratedValue);
                Log.Info(TAG, "Migrated Auto Sync Setting from Legacy Selbevio: {0}->{1}", autoSyncNewPlaylists, autoSyncMigratedValue);
            }

            if(enableHighQualityStreams >= 0 && enableHighQualityStreams <= 2)
            {
                // Example: highQualityStream2 of 2 gives Always, which is stored as its integer
                // value below.
                HighQualityStreamSetting highQualityValue = HighQualityStreamSetting.WifiOnly;
                switch(enableHighQualityStreams)
                {
                    case 0:
                        highQualityValue = HighQualityStreamSetting.Disabled;
                        break;
                    case 1:
                        highQualityValue = HighQualityStreamSetting.WifiOnly;
                        break;
                    case 2:
                        highQualityValue = HighQualityStreamSetting.Always;
                        break;
                }
                Set("EnableHighQualityStreams", (int)highQualityValue);
                Log.Info(TAG, "Migrate_v0: Migrated High Quality Stream setting from Legacy Selbevio: {0}->{1}", enableHighQualityStreams, highQualityValue);
            }

            // Cleared after reading, so values already copied are not picked up again from this
            // file.
            sharedPreferences.Edit().Clear().Commit();
            return true;
        }
    }
}
