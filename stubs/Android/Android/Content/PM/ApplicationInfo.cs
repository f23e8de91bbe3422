// Stand-in of the Android platform: android.content.pm.ApplicationInfo, what the host knows of an installed app.
namespace Android.Content.PM {

	public class ApplicationInfo : PackageItemInfo {
	}
}
