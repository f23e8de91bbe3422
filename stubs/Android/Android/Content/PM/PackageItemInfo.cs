// Stand-in of the Android platform: android.content.pm.PackageItemInfo, what a package declares of an item.
using Android.OS;

namespace Android.Content.PM {

	public class PackageItemInfo : Java.Lang.Object {

		public Bundle MetaData { get; set; }
		public string PackageName { get; set; }
	}
}
