// Stand-in of the Android platform: android.widget.HeaderViewListAdapter, a list adapter with fixed header
// views before and footer views after the items of the adapter it wraps.
using System.Collections.Generic;
using Android.Database;
using Android.Runtime;
using Android.Views;

namespace Android.Widget {

	[Register ("android/widget/HeaderViewListAdapter", DoNotGenerateAcw=true)]
	public class HeaderViewListAdapter : Java.Lang.Object, IWrapperListAdapter {

		readonly IList<ListView.FixedViewInfo> headers, footers;
		readonly IListAdapter adapter;

		public HeaderViewListAdapter (IList<ListView.FixedViewInfo> headerViewInfos, IList<ListView.FixedViewInfo> footerViewInfos, IListAdapter adapter)
		{
			headers = headerViewInfos ?? new List<ListView.FixedViewInfo> ();
			footers = footerViewInfos ?? new List<ListView.FixedViewInfo> ();
			this.adapter = adapter;
		}

		public virtual IListAdapter WrappedAdapter {
			get { return adapter; }
		}

		int AdapterCount {
			get { return adapter == null ? 0 : adapter.Count; }
		}

		public virtual int Count {
			get { return headers.Count + AdapterCount + footers.Count; }
		}

		public virtual bool IsEmpty {
			get { return adapter == null || adapter.IsEmpty; }
		}

		public virtual bool HasStableIds {
			get { return adapter != null && adapter.HasStableIds; }
		}

		public virtual int ViewTypeCount {
			get { return adapter == null ? 1 : adapter.ViewTypeCount; }
		}

		// Which list a position falls in, and the position in it.
		ListView.FixedViewInfo Fixed (int position, out int adjusted)
		{
			adjusted = position - headers.Count;
			if (position < headers.Count)
				return headers [position];
			if (adjusted < AdapterCount)
				return null;
			return footers [adjusted - AdapterCount];
		}

		public virtual bool AreAllItemsEnabled ()
		{
			// Header and footer selectability is ignored here; in Android, every fixed view must
			// also be selectable.
			return adapter == null || adapter.AreAllItemsEnabled ();
		}

		public virtual bool IsEnabled (int position)
		{
			int adjusted;
			ListView.FixedViewInfo info = Fixed (position, out adjusted);
			return info != null ? info.IsSelectable : adapter.IsEnabled (adjusted);
		}

		public virtual Java.Lang.Object GetItem (int position)
		{
			int adjusted;
			ListView.FixedViewInfo info = Fixed (position, out adjusted);
			return info != null ? info.Data : adapter.GetItem (adjusted);
		}

		public virtual long GetItemId (int position)
		{
			int adjusted;
			ListView.FixedViewInfo info = Fixed (position, out adjusted);
			return info != null ? -1 : adapter.GetItemId (adjusted);
		}

		public virtual int GetItemViewType (int position)
		{
			int adjusted;
			ListView.FixedViewInfo info = Fixed (position, out adjusted);
			return info != null ? AdapterView.ItemViewTypeHeaderOrFooter : adapter.GetItemViewType (adjusted);
		}

		public virtual View GetView (int position, View convertView, ViewGroup parent)
		{
			int adjusted;
			ListView.FixedViewInfo info = Fixed (position, out adjusted);
			return info != null ? info.View : adapter.GetView (adjusted, convertView, parent);
		}

		public virtual void RegisterDataSetObserver (DataSetObserver observer)
		{
			if (adapter != null)
				adapter.RegisterDataSetObserver (observer);
		}

		public virtual void UnregisterDataSetObserver (DataSetObserver observer)
		{
			if (adapter != null)
				adapter.UnregisterDataSetObserver (observer);
		}
	}
}
