// Stand-in of the Android platform: android.content.res.Configuration, the device's current setup.
using Android.Runtime;

namespace Android.Content.Res {

	[Register ("android/content/res/Configuration", DoNotGenerateAcw=true)]
	public sealed class Configuration : Java.Lang.Object {

		public Orientation Orientation { get; set; }
	}
}
