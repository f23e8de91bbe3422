// Stand-in of the Android platform: android.view.ActionMode, a contextual action bar: shown over the
// activity's action bar with its callback's menu until it is finished (its done button or back).
using Android.Runtime;

namespace Android.Views {

	[Register ("android/view/ActionMode", DoNotGenerateAcw=true)]
	public class ActionMode : Java.Lang.Object {

		public virtual string Title { get; set; }

		internal App.Activity Activity;
		internal ICallback Callback;
		internal MenuBuilder Menu;

		public virtual void Finish ()
		{
			if (Activity == null || Activity.ShownActionMode != this)
				return;
			Activity.ShownActionMode = null;
			Callback.OnDestroyActionMode (this);
		}

		[Register ("android/view/ActionMode$Callback", "", "")]
		public interface ICallback : IJavaObject {
			bool OnActionItemClicked (ActionMode mode, IMenuItem item);
			bool OnCreateActionMode (ActionMode mode, IMenu menu);
			void OnDestroyActionMode (ActionMode mode);
			bool OnPrepareActionMode (ActionMode mode, IMenu menu);
		}
	}
}
