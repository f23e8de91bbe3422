// Stand-in of the Android platform: the string forms of android.view.ContextMenu's methods.
namespace Android.Views {

	public static class IContextMenuExtensions {

		public static IContextMenu SetHeaderTitle (this IContextMenu self, string title)
		{
			return self.SetHeaderTitle (title == null ? null : new Java.Lang.String (title));
		}
	}
}
