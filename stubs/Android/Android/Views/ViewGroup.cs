// Stand-in of the Android platform: android.view.ViewGroup, which keeps its children.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;

namespace Android.Views {

	[Register ("android/view/ViewGroup", DoNotGenerateAcw=true)]
	public abstract class ViewGroup : View {

		readonly List<View> children = new List<View> ();

		public ViewGroup (Context context)
			: base (context)
		{
		}

		protected ViewGroup (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public int ChildCount {
			get { return children.Count; }
		}

		public virtual void AddView (View child)
		{
			children.Add (child);
		}

		public virtual void RemoveView (View view)
		{
			children.Remove (view);
		}

		public View GetChildAt (int index)
		{
			return index >= 0 && index < children.Count ? children [index] : null;
		}

		[Register ("android/view/ViewGroup$LayoutParams", DoNotGenerateAcw=true)]
		public class LayoutParams : Java.Lang.Object {

			public LayoutParams (int width, int height)
			{
				Width = width;
				Height = height;
			}

			public int Width { get; set; }
			public int Height { get; set; }
		}
	}
}
