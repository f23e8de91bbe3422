// Stand-in of the Android platform: android.widget.ListView. With header or footer views its adapter is
// wrapped in a HeaderViewListAdapter, as on a device.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget {

	[Register ("android/widget/ListView", DoNotGenerateAcw=true)]
	public class ListView : AbsListView {

		readonly List<FixedViewInfo> headers = new List<FixedViewInfo> ();
		readonly List<FixedViewInfo> footers = new List<FixedViewInfo> ();
		IListAdapter adapter;

		public ListView (Context context)
			: base (context)
		{
		}

		public ListView (Context context, IAttributeSet attrs)
			: base (context, attrs)
		{
		}

		public ListView (Context context, IAttributeSet attrs, int defStyleAttr)
			: base (context, attrs, defStyleAttr)
		{
		}

		protected ListView (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public override IListAdapter Adapter {
			get { return adapter; }
			set {
				var old_adapter = adapter;
				adapter = value;
				WrapAdapter ();
				WatchAdapter (old_adapter, adapter);
			}
		}

		public virtual Drawable Divider { get; set; }
		public virtual int DividerHeight { get; set; }
		public virtual bool ItemsCanFocus { get; set; }

		public virtual int HeaderViewsCount {
			get { return headers.Count; }
		}

		// For the device's screen: the views shown below the rows.
		internal IList<FixedViewInfo> FooterViews {
			get { return footers; }
		}

		public virtual int FooterViewsCount {
			get { return footers.Count; }
		}

		void WrapAdapter ()
		{
			if (adapter != null && !(adapter is HeaderViewListAdapter) && (headers.Count > 0 || footers.Count > 0))
				adapter = new HeaderViewListAdapter (headers, footers, adapter);
		}

		public virtual void AddHeaderView (View v)
		{
			AddHeaderView (v, null, true);
		}

		public virtual void AddHeaderView (View v, Java.Lang.Object data, bool isSelectable)
		{
			headers.Add (new FixedViewInfo (this) { View = v, Data = data, IsSelectable = isSelectable });
			WrapAdapter ();
		}

		public virtual void AddFooterView (View v)
		{
			AddFooterView (v, null, true);
		}

		public virtual void AddFooterView (View v, Java.Lang.Object data, bool isSelectable)
		{
			footers.Add (new FixedViewInfo (this) { View = v, Data = data, IsSelectable = isSelectable });
			WrapAdapter ();
		}

		public virtual bool RemoveHeaderView (View v)
		{
			// Every entry holding the view is dropped, here and in RemoveFooterView, where Android
			// drops only the first; Android also returns false when no adapter was set.
			return headers.RemoveAll (info => info.View == v) > 0;
		}

		public virtual bool RemoveFooterView (View v)
		{
			return footers.RemoveAll (info => info.View == v) > 0;
		}

		// Drawing only.
		public virtual void SetFooterDividersEnabled (bool footerDividersEnabled)
		{
		}

		[Register ("android/widget/ListView$FixedViewInfo", DoNotGenerateAcw=true)]
		public class FixedViewInfo : Java.Lang.Object {

			public FixedViewInfo (ListView __self)
			{
			}

			public View View { get; set; }
			public Java.Lang.Object Data { get; set; }
			public bool IsSelectable { get; set; }
		}
	}
}
