// Stand-in of the Android platform: android.content.ContentValues, the column values of an insert or
// update (the app's providers take none).
using Android.Runtime;

namespace Android.Content {

	[Register ("android/content/ContentValues", DoNotGenerateAcw=true)]
	public sealed class ContentValues : Java.Lang.Object {
	}
}
