// Stand-in of the Android platform: android.widget.GridView; its spacing only changes the layout.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Widget {

	[Register ("android/widget/GridView", DoNotGenerateAcw=true)]
	public class GridView : AbsListView {

		IListAdapter adapter;

		public GridView (Context context)
			: base (context)
		{
		}

		public GridView (Context context, IAttributeSet attrs)
			: base (context, attrs)
		{
		}

		public GridView (Context context, IAttributeSet attrs, int defStyleAttr)
			: base (context, attrs, defStyleAttr)
		{
		}

		protected GridView (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public override IListAdapter Adapter {
			get { return adapter; }
			set { adapter = value; }
		}

		public virtual int NumColumns { get; set; } = -1;

		public virtual void SetNumColumns (int numColumns)
		{
			// Read straight back here; in Android, NumColumns gives the count from the last
			// layout, and AUTO_FIT (-1) before one.
			NumColumns = numColumns;
		}

		public virtual void SetHorizontalSpacing (int horizontalSpacing)
		{
		}

		public virtual void SetVerticalSpacing (int verticalSpacing)
		{
		}
	}
}
