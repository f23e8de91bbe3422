// Stand-in of the Android platform: android.view.ActionMode, a contextual action bar.
using Android.Runtime;

namespace Android.Views {

	[Register ("android/view/ActionMode", DoNotGenerateAcw=true)]
	public class ActionMode : Java.Lang.Object {

		public virtual string Title { get; set; }

		[Register ("android/view/ActionMode$Callback", "", "")]
		public interface ICallback : IJavaObject {
			bool OnActionItemClicked (ActionMode mode, IMenuItem item);
			bool OnCreateActionMode (ActionMode mode, IMenu menu);
			void OnDestroyActionMode (ActionMode mode);
			bool OnPrepareActionMode (ActionMode mode, IMenu menu);
		}
	}
}
