// Stand-in of the Android platform: android.view.View.
using System;
using Android.Content;
using Android.Runtime;

namespace Android.Views {

	[Register ("android/view/View", DoNotGenerateAcw=true)]
	public class View : Java.Lang.Object {

		Context context;

		public View (Context context)
		{
			this.context = context;
		}

		protected View (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public Context Context {
			get { return context; }
		}

		public virtual int Id { get; set; } = -1;

		// This view or the first one below it with the id, else null.
		public View FindViewById (int id)
		{
			if (Id == id)
				return this;
			var group = this as ViewGroup;
			for (int i = 0; group != null && i < group.ChildCount; i++) {
				View found = group.GetChildAt (i).FindViewById (id);
				if (found != null)
					return found;
			}
			return null;
		}
	}
}
