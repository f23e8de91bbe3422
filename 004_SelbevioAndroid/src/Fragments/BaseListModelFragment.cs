/*
 * Base for list fragments backed by a ListModel. It decides whether incoming data creates a new
 * adapter, replaces the current list, refreshes it in place or appends to it. Subclasses supply
 * CreateAdapter and can react through the WillShowList and WillAppendList hooks, which run before
 * the adapter changes. It also relays the adapter's CollectionChanged as its own event, with this
 * fragment as the sender.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Vernacular;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;
using Selbevio.Android.UI.Adapters;
namespace Selbevio.Android.Fragments
{
    public abstract class BaseListModelFragment<TAdapter, TModel, TView>
        : BaseListFragment<TAdapter, TModel, TView>, IListModelView<TModel>
        where TAdapter : ModelListAdapter<TModel, TView>
        where TView : View
        where TModel : ObjectModel
    {
        protected abstract TAdapter CreateAdapter(ListModel<TModel> list);

        protected override void OnCreateAdapter(TAdapter adapter)
        {
            base.OnCreateAdapter(adapter);
            adapter.CollectionChanged += adapter_CollectionChanged;
        }

        protected override void OnDestroyAdapter(TAdapter adapter)
        {
            adapter.CollectionChanged -= adapter_CollectionChanged;
            base.OnDestroyAdapter(adapter);
        }

        public event Action<object, ListModel<TModel>> CollectionChanged;
        protected void adapter_CollectionChanged(object sender, ListModel<TModel> list)
        {
            var handler = CollectionChanged;
            if (handler != null) handler (this, list);
        }

        public virtual void SetList(ListModel<TModel> list)
        {
            SetList(list, true);
        }

        /// <summary>
        /// resetScroll true (SetList) also invalidates the adapter's data set; false (UpdateList)
        /// only updates the list. Both paths reset the scroll count afterwards.
        /// </summary>
        void SetList(ListModel<TModel> list, bool resetScroll)
        {

            // The hook runs before the adapter sees the list, whether or not an adapter exists
            // yet.
            WillShowList(list);

            var adapter = Adapter;
            if (adapter != null) {
                adapter.UpdateList(list);
                if (resetScroll)
                    adapter.NotifyDataSetInvalidated();
            }
            else {
                Adapter = CreateAdapter(list);
            }

            ResetScrollCount();
        }

        public virtual void AddRangeToList(ListModel<TModel> list)
        {
            var adapter = Adapter;
            if (adapter != null) {
                // Only a real append gets WillAppendList; the first data arriving with no adapter
                // counts as a show, so WillShowList runs instead.
                WillAppendList(list);
                adapter.AddRangeToList(list);
            }
            else {
                WillShowList(list);
                Adapter = CreateAdapter(list);
            }
        }

        public virtual void UpdateList(ListModel<TModel> list)
        {
            SetList(list, false);
        }

        protected virtual void WillShowList(ListModel<TModel> list)
        {
        }

        protected virtual void WillAppendList(ListModel<TModel> list)
        {
        }
    }
}
