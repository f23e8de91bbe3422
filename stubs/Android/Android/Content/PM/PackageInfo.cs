// Stand-in of the Android platform: android.content.pm.PackageInfo, what the host knows of an
// installed package.
namespace Android.Content.PM {

	public class PackageInfo : Java.Lang.Object {

		public string VersionName { get; set; }
	}
}
