// Stand-in of the Android platform: the string forms of android.view.MenuItem's methods.
namespace Android.Views {

	public static class IMenuItemExtensions {

		public static IMenuItem SetTitle (this IMenuItem self, string title)
		{
			return self.SetTitle (title == null ? null : new Java.Lang.String (title));
		}
	}
}
