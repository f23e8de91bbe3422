// Stand-in of the Android platform: android.content.Context.
using Android.Content.Res;

namespace Android.Content {

	public abstract class Context : Java.Lang.Object {

		Resources resources;

		public virtual Resources Resources {
			get { return resources ?? (resources = new Resources ()); }
		}
	}
}
