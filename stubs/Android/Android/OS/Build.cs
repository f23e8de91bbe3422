// Stand-in of the Android platform: android.os.Build, the device's identity. A field the host
// does not know reads "unknown", as Build.UNKNOWN does on a device. The platform stood in for is
// Android 4.4 (API level 19).
namespace Android.OS {

	public class Build : Java.Lang.Object {

		public const string Unknown = "unknown";

		public static readonly string Manufacturer = Unknown;
		public static readonly string Brand = Unknown;
		public static readonly string Device = Unknown;
		public static readonly string Display = Unknown;
		public static readonly string Fingerprint = Unknown;
		public static readonly string Hardware = Unknown;
		public static readonly string Host = Unknown;
		public static readonly string Model = Unknown;
		public static readonly string Product = Unknown;

		public static class VERSION {

			public static readonly string Release = "4.4";
			public static readonly BuildVersionCodes SdkInt = BuildVersionCodes.Kitkat;
		}
	}
}
