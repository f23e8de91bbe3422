/*
 * Extension methods that let any AbsListView take header and footer views by forwarding each call
 * to HeaderGridView or ListView, whichever the runtime type is. For any other AbsListView subtype
 * the calls do nothing, so callers can use one code path for grids and lists without checking the
 * type first. The short overloads route through the full ones with null data and selectable set to
 * true.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.App;
using Android.Runtime;
using Android.Util;

namespace Selbevio.Android.UI {
	public static class AbsListViewExtensions {

		/// <summary>
		/// Delegates to the three-argument overload, so a header added this way carries no data
		/// object and can be selected.
		/// </summary>
		public static void AddHeaderView(this AbsListView view, global::Android.Views.View headerView)
		{
			view.AddHeaderView (headerView, null, true);
		}

		public static void AddHeaderView(this AbsListView view, global::Android.Views.View headerView, Java.Lang.Object data, bool selectable)
		{
			// The two type checks are independent; a view that is neither type falls through both
			// and the header is silently not added.
			if (view is HeaderGridView)
				((HeaderGridView)view).AddHeaderView (headerView, data, selectable);
			if (view is ListView)
				((ListView)view).AddHeaderView (headerView, data, selectable);
		}

		public static void RemoveHeaderView (this AbsListView view, global::Android.Views.View headerView)
		{
			if (view is HeaderGridView)
				((HeaderGridView)view).RemoveHeaderView (headerView);
			if (view is ListView)
				((ListView)view).RemoveHeaderView (headerView);
		}

		public static void AddFooterView(this AbsListView view, global::Android.Views.View footerView)
		{
			view.AddFooterView (footerView, null, true);
		}

		/// <summary>
		/// Same dispatch as for headers: a HeaderGridView or ListView gets the footer, and anything
		/// else is left unchanged.
		/// </summary>
		public static void AddFooterView(this AbsListView view, global::Android.Views.View footerView, Java.Lang.Object data, bool selectable)
		{
			if (view is HeaderGridView)
				((HeaderGridView)view).AddFooterView (footerView, data, selectable);
			if (view is ListView)
				((ListView)view).AddFooterView (footerView, data, selectable);
		}

		public static void RemoveFooterView (this AbsListView view, global::Android.Views.View footerView)
		{
			if (view is HeaderGridView)
				((HeaderGridView)view).RemoveFooterView (footerView);
			if (view is ListView)
				((ListView)view).RemoveFooterView (footerView);
		}
	}

}
