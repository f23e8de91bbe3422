// Stand-in of the Android platform: android.provider.Settings, the device's settings.
using System;
using System.IO;
using Android.Content;
using Android.Runtime;

namespace Android.Provider {

	[Register ("android/provider/Settings", DoNotGenerateAcw=true)]
	public sealed class Settings : Java.Lang.Object {

		// The secure system settings. The device's ANDROID_ID is 64 random bits in hex, made on first
		// use and kept in $ANDROID_DATA/system/android_id for the life of the device.
		[Register ("android/provider/Settings$Secure", DoNotGenerateAcw=true)]
		public sealed class Secure : Java.Lang.Object {

			public const string AndroidId = "android_id";

			static readonly object sync = new object ();

			public static string GetString (ContentResolver resolver, string name)
			{
				if (name != AndroidId)
					return null;
				string file = Path.Combine (Context.DataRoot, "system", AndroidId);
				lock (sync) {
					if (!File.Exists (file)) {
						var bytes = new byte [8];
						System.Security.Cryptography.RandomNumberGenerator.Fill (bytes);
						Directory.CreateDirectory (Path.GetDirectoryName (file));
						File.WriteAllText (file, Convert.ToHexString (bytes).ToLowerInvariant ());
					}
					return File.ReadAllText (file).Trim ();
				}
			}
		}
	}
}
