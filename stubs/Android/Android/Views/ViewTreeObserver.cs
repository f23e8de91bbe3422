// Stand-in of the Android platform: android.view.ViewTreeObserver, which tells its listeners when the tree's
// layout is done (DispatchOnGlobalLayout, the host's call after a layout pass).
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Views {

	[Register ("android/view/ViewTreeObserver", DoNotGenerateAcw=true)]
	public sealed class ViewTreeObserver : Java.Lang.Object {

		readonly List<IOnGlobalLayoutListener> listeners = new List<IOnGlobalLayoutListener> ();

		public event EventHandler GlobalLayout;

		public void AddOnGlobalLayoutListener (IOnGlobalLayoutListener listener)
		{
			listeners.Add (listener);
		}

		public void RemoveOnGlobalLayoutListener (IOnGlobalLayoutListener victim)
		{
			listeners.Remove (victim);
		}

		public void RemoveGlobalOnLayoutListener (IOnGlobalLayoutListener victim)
		{
			RemoveOnGlobalLayoutListener (victim);
		}

		public void DispatchOnGlobalLayout ()
		{
			foreach (var listener in listeners.ToArray ())
				listener.OnGlobalLayout ();
			var h = GlobalLayout;
			if (h != null)
				h (this, EventArgs.Empty);
		}

		[Register ("android/view/ViewTreeObserver$OnGlobalLayoutListener", "", "")]
		public interface IOnGlobalLayoutListener : IJavaObject {
			void OnGlobalLayout ();
		}
	}
}
