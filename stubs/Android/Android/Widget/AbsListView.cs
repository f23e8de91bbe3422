// Stand-in of the Android platform: android.widget.AbsListView. A scroll to a position makes it the first
// visible one and tells the scroll listener. A change of its adapter's data lays the rows out again.
using System;
using Android.Content;
using Android.Database;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget {

	[Register ("android/widget/AbsListView", DoNotGenerateAcw=true)]
	public abstract class AbsListView : AdapterView<IListAdapter>, ViewTreeObserver.IOnGlobalLayoutListener {

		IOnScrollListener scroll_listener;
		DataSetObserver data_observer;
		// A phone's screenful of rows, until the device lays the list out.
		int shown_rows = 8, row_height = 60;

		protected AbsListView (Context context)
			: base (context)
		{
		}

		protected AbsListView (Context context, IAttributeSet attrs)
			: base (context, attrs)
		{
		}

		protected AbsListView (Context context, IAttributeSet attrs, int defStyleAttr)
			: base (context, attrs, defStyleAttr)
		{
		}

		protected AbsListView (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public virtual bool FastScrollAlwaysVisible { get; set; }
		public virtual TranscriptMode TranscriptMode { get; set; }

		public virtual void SetOnScrollListener (IOnScrollListener l)
		{
			scroll_listener = l;
		}

		public virtual void OnGlobalLayout ()
		{
		}

		// A layout pass, as the device makes before a touch lands on a row: the rows shown from the first
		// visible one become the list's children, one under another, each the given height.
		internal void LayOutRows (int rows, int height)
		{
			shown_rows = rows;
			row_height = height;
			RemoveAllViews ();
			var adapter = RawAdapter;
			int first = FirstVisiblePosition;
			for (int i = first; adapter != null && i < Math.Min (Count, first + rows); i++) {
				var row = adapter.GetView (i, null, this);
				AddView (row);
				row.Layout (0, (i - first) * height, 480, (i - first + 1) * height);
			}
		}

		// Follows the data of the list's adapter.
		internal void WatchAdapter (IAdapter old_adapter, IAdapter adapter)
		{
			if (data_observer == null)
				data_observer = new DataObserver (this);
			if (old_adapter != null)
				old_adapter.UnregisterDataSetObserver (data_observer);
			if (adapter != null)
				adapter.RegisterDataSetObserver (data_observer);
		}

		// As on a device, the layout pass a data change asks for comes before what the app posts after it:
		// a list whose rows were laid out shows the new rows; one that always scrolls shows its last rows.
		void OnDataChanged ()
		{
			if (ChildCount == 0 && TranscriptMode != TranscriptMode.AlwaysScroll)
				return;
			Post (() => {
				if (TranscriptMode == TranscriptMode.AlwaysScroll)
					FirstVisiblePosition = Math.Max (0, Count - shown_rows);
				LayOutRows (shown_rows, row_height);
			});
		}

		sealed class DataObserver : DataSetObserver {

			readonly AbsListView list;

			public DataObserver (AbsListView list)
			{
				this.list = list;
			}

			public override void OnChanged ()
			{
				list.OnDataChanged ();
			}
		}

		// A finger that moves over the rows scrolls the list: it takes the touch from the row it went down on.
		public override bool OnInterceptTouchEvent (MotionEvent ev)
		{
			return ev.ActionMasked == MotionEventActions.Move;
		}

		// Drawing only.
		// The position of the child whose bounds hold the point, or InvalidPosition.
		public virtual int PointToPosition (int x, int y)
		{
			for (int i = ChildCount - 1; i >= 0; i--) {
				var child = GetChildAt (i);
				if (child.Visibility == ViewStates.Visible && x >= child.Left && x < child.Right && y >= child.Top && y < child.Bottom)
					return FirstVisiblePosition + i;
			}
			return InvalidPosition;
		}

		public virtual void InvalidateViews ()
		{
		}

		// A distance in pixels: nothing is laid out to move.
		public virtual void SmoothScrollBy (int distance, int duration)
		{
		}

		public virtual void SmoothScrollToPosition (int position)
		{
			ScrollToPosition (position);
		}

		public virtual void SmoothScrollToPositionFromTop (int position, int offset)
		{
			ScrollToPosition (position);
		}

		public virtual void SmoothScrollToPositionFromTop (int position, int offset, int duration)
		{
			ScrollToPosition (position);
		}

		void ScrollToPosition (int position)
		{
			position = Math.Max (0, Math.Min (position, Count - 1));
			if (position == FirstVisiblePosition)
				return;
			FirstVisiblePosition = position;
			if (scroll_listener != null)
				scroll_listener.OnScroll (this, position, ChildCount, Count);
		}

		// A person's fling to the end of the list (the device's scroll): the last screenful of rows shows.
		internal void ScrollToEnd (int screenful)
		{
			int total = Count;
			int visible = Math.Min (screenful, total);
			FirstVisiblePosition = total - visible;
			if (scroll_listener == null)
				return;
			scroll_listener.OnScrollStateChanged (this, ScrollState.TouchScroll);
			scroll_listener.OnScroll (this, FirstVisiblePosition, visible, total);
			scroll_listener.OnScrollStateChanged (this, ScrollState.Idle);
		}

		[Register ("android/widget/AbsListView$OnScrollListener", "", "")]
		public interface IOnScrollListener : IJavaObject {
			void OnScroll (AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount);
			void OnScrollStateChanged (AbsListView view, ScrollState scrollState);
		}

		[Register ("android/widget/AbsListView$LayoutParams", DoNotGenerateAcw=true)]
		public new class LayoutParams : ViewGroup.LayoutParams {

			public LayoutParams (int w, int h)
				: base (w, h)
			{
			}
		}
	}
}
