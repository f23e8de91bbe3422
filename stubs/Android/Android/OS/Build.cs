// Stand-in of the Android platform: android.os.Build, the device's identity. A field the host
// does not know reads "unknown", as Build.UNKNOWN does on a device.
namespace Android.OS {

	public class Build : Java.Lang.Object {

		public const string Unknown = "unknown";

		public static readonly string Manufacturer = Unknown;
	}
}
