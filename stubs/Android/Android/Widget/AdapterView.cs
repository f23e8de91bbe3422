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

		public virtual void SetSelection (int position)
		{
			selection = position;
			FirstVisiblePosition = Math.Max (0, position);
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
