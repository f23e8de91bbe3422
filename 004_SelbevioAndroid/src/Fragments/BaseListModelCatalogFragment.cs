/*
 * Gives a catalog page lists built from a ListModel. SetList, UpdateList and AddRangeToList each
 * create the adapter from the first list they get, then hand later lists to that adapter. The
 * adapter's CollectionChanged is hooked in OnCreateAdapter, unhooked in OnDestroyAdapter and
 * raised again as this fragment's own event. The Edit menu item appears only while
 * ShowEditMenuItem is set, and choosing it goes to OnEditPressed.
 */
using System;
using Android.Views;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.UI.Views;
using Selbevio.Android.UI.Adapters;

namespace Selbevio.Android.Fragments
{
	/// <summary>
	/// Catalog page (artwork header) whose list is built from a ListModel: the list-model half of
	/// BaseListModelFragment on top of BaseCatalogFragment. It also offers an Edit menu item.
	/// </summary>
	public abstract class BaseListModelCatalogFragment<TAdapter, TModel, TView>
		: BaseCatalogFragment<TAdapter, TModel, TView>, IListModelView<TModel>
		where TAdapter : ModelListAdapter<TModel, TView>
		where TView : View
		where TModel : ObjectModel
	{
		/// <summary>
		/// Whether the options menu shows the Edit item; set before invalidating the menu.
		/// </summary>
		protected bool ShowEditMenuItem { get; set; }

		protected abstract TAdapter CreateAdapter (ListModel<TModel> list);

		protected override void OnCreateAdapter (TAdapter adapter)
		{
			base.OnCreateAdapter (adapter);
			adapter.CollectionChanged += adapter_CollectionChanged;
		}

		protected override void OnDestroyAdapter (TAdapter adapter)
		{
			adapter.CollectionChanged -= adapter_CollectionChanged;
			base.OnDestroyAdapter (adapter);
		}

		public event Action<object, ListModel<TModel>> CollectionChanged;

		/// <summary>
		/// Raised again with the fragment, not the adapter, as sender.
		/// </summary>
		protected void adapter_CollectionChanged (object sender, ListModel<TModel> list)
		{
			var handler = CollectionChanged;
			if (handler != null) handler (this, list);
		}

		public virtual void SetList (ListModel<TModel> list)
		{
			SetList (list, true);
		}

		/// <summary>
		/// The resetScroll argument decides the invalidate step: SetList passes true and
		/// invalidates the data set, while UpdateList passes false and only updates the list. Both
		/// reset the scroll count, also when the adapter is first created.
		/// </summary>
		void SetList (ListModel<TModel> list, bool resetScroll)
		{
			var adapter = Adapter;
			if (adapter != null) {
				adapter.UpdateList (list);
				if (resetScroll)
					adapter.NotifyDataSetInvalidated ();
			}
			else {
				Adapter = CreateAdapter (list);
			}

			ResetScrollCount ();
		}

		/// <summary>
		/// Unlike SetList, this leaves the scroll count as it is.
		/// </summary>
		public virtual void AddRangeToList (ListModel<TModel> list)
		{
			var adapter = Adapter;
			if (adapter != null) {
				adapter.AddRangeToList (list);
			}
			else {
				Adapter = CreateAdapter (list);
			}
		}

		public virtual void UpdateList (ListModel<TModel> list)
		{
			SetList (list, false);
		}

		public override void OnCreateOptionsMenu (IMenu menu, MenuInflater inflater)
		{
			base.OnCreateOptionsMenu (menu, inflater);
			if (ShowEditMenuItem) {
				inflater.Inflate (Resource.Menu.edit_options, menu);
			}
		}

		public override bool OnOptionsItemSelected (IMenuItem item)
		{
			// The Edit item is handled here; every other item goes on to the base class.
			if (item.ItemId == Resource.Id.menuitem_edit) {
				OnEditPressed (item);
				return true;
			}
			return base.OnOptionsItemSelected (item);
		}

		protected virtual void OnEditPressed (IMenuItem item)
		{
		}
	}
}
