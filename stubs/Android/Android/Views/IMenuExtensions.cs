// Stand-in of the Android platform: the string forms of android.view.Menu's methods.
namespace Android.Views {

	public static class IMenuExtensions {

		public static IMenuItem Add (this IMenu self, string title)
		{
			return self.Add (title == null ? null : new Java.Lang.String (title));
		}

		public static IMenuItem Add (this IMenu self, int groupId, int itemId, int order, string title)
		{
			return self.Add (groupId, itemId, order, title == null ? null : new Java.Lang.String (title));
		}
	}
}
