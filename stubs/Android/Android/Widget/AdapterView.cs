// Stand-in of the Android platform: android.widget.AdapterView, a view whose items come from an adapter,
// and Xamarin's AdapterView<T>. Nothing is laid out, so no item is on screen: the first visible position
// is where the view was last scrolled to.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget {

	[Register ("android/widget/AdapterView", DoNotGenerateAcw=true)]
	public abstract class AdapterView : ViewGroup {

		public const int ItemViewTypeHeaderOrFooter = -2;
		public const int InvalidPosition = -1;

		int selection = -1;

		protected AdapterView (Context context)
			: base (context)
		{
		}

		protected AdapterView (Context context, IAttributeSet attrs)
			: base (context, attrs)
		{
		}

		protected AdapterView (Context context, IAttributeSet attrs, int defStyleAttr)
			: base (context, attrs, defStyleAttr)
		{
		}

		protected AdapterView (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		internal abstract IAdapter RawAdapter { get; }

		public virtual int Count {
			get { return RawAdapter == null ? 0 : RawAdapter.Count; }
		}

		public virtual int FirstVisiblePosition { get; internal set; }

		public virtual int LastVisiblePosition {
			get { return FirstVisiblePosition + ChildCount - 1; }
		}

		public virtual int SelectedItemPosition {
			get { return selection; }
		}

		public virtual Java.Lang.Object GetItemAtPosition (int position)
		{
			return RawAdapter == null || position < 0 ? null : RawAdapter.GetItem (position);
		}

		// The position of the item shown by view or one of its descendants among the children.
		public virtual int GetPositionForView (View view)
		{
			while (view != null && view.Parent != this)
				view = view.Parent as View;
			if (view == null)
				return InvalidPosition;
			for (int i = 0; i < ChildCount; i++) {
				if (GetChildAt (i) == view)
					return FirstVisiblePosition + i;
			}
			return InvalidPosition;
		}

		// Raised when the selection moves to another item.
		public event EventHandler<ItemSelectedEventArgs> ItemSelected;

		public virtual void SetSelection (int position)
		{
			bool changed = selection != position;
			selection = position;
			FirstVisiblePosition = Math.Max (0, position);
			var handler = ItemSelected;
			if (changed && position >= 0 && handler != null)
				handler (this, new ItemSelectedEventArgs (this, null, position, position));
		}

		// Raised when a tap on a row is taken by no view in it.
		public event EventHandler<ItemClickEventArgs> ItemClick;

		public virtual bool PerformItemClick (View view, int position, long id)
		{
			var handler = ItemClick;
			if (handler == null)
				return false;
			handler (this, new ItemClickEventArgs (this, view, position, id));
			return true;
		}

		public class ItemClickEventArgs : EventArgs {

			public ItemClickEventArgs (AdapterView parent, View view, int position, long id)
			{
				Parent = parent;
				View = view;
				Position = position;
				Id = id;
			}

			public AdapterView Parent { get; private set; }
			public View View { get; private set; }
			public int Position { get; private set; }
			public long Id { get; private set; }
		}

		public class ItemSelectedEventArgs : EventArgs {

			public ItemSelectedEventArgs (AdapterView parent, View view, int position, long id)
			{
				Parent = parent;
				View = view;
				Position = position;
				Id = id;
			}

			public AdapterView Parent { get; private set; }
			public View View { get; private set; }
			public int Position { get; private set; }
			public long Id { get; private set; }
		}
	}

	public abstract class AdapterView<T> : AdapterView
		where T : class, IAdapter {

		protected AdapterView (Context context)
			: base (context)
		{
		}

		protected AdapterView (Context context, IAttributeSet attrs)
			: base (context, attrs)
		{
		}

		protected AdapterView (Context context, IAttributeSet attrs, int defStyleAttr)
			: base (context, attrs, defStyleAttr)
		{
		}

		protected AdapterView (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public abstract T Adapter { get; set; }

		internal override IAdapter RawAdapter {
			get { return Adapter; }
		}
	}
}
