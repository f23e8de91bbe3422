// Stand-in of the Android platform: android.content.res.Resources.
namespace Android.Content.Res {

	public class Resources : Java.Lang.Object {
	}
}
