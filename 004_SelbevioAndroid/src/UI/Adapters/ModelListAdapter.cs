/*
 * Backs a model adapter with a ListModel and reads Count and the indexer from whichever list is
 * current. The adapter subscribes to that list's CollectionChanged. On each change it marshals to
 * the main thread, raises its own CollectionChanged with the list, and then calls
 * NotifyDataSetChanged. UpdateList moves the subscription to a new list, and OnDestroy removes it.
 */
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Android.Content;
using Android.Views;

namespace Selbevio.Android.UI.Adapters
{
    public abstract class ModelListAdapter<TModel, TView> : BaseModelListAdapter<TModel, TView>
        where TModel : ObjectModel
        where TView : View
    {
        protected ModelListAdapter (Context context, ListModel<TModel> list) : base(context)
        {
            List = list;
            List.CollectionChanged += OnCollectionChanged;
        }

        protected ListModel<TModel> List { get; private set; }
        public event System.Action<object, ListModel<TModel>> CollectionChanged;

        public override void OnDestroy ()
        {
            // Base teardown runs first; the list handler is detached afterwards, so later list
            // changes no longer refresh this adapter.
            base.OnDestroy ();
            List.CollectionChanged -= OnCollectionChanged;
        }

        void OnCollectionChanged (object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
        {
            // Hyena.ThreadAssist.ProxyToMain runs the event and the refresh on the main thread,
            // whichever thread changed the collection.
            Hyena.ThreadAssist.ProxyToMain (() => {
                if (CollectionChanged != null)
                    CollectionChanged (this, List);
                NotifyDataSetChanged ();
            });
        }

        public void UpdateList (ListModel<TModel> list)
        {
            // A null list is ignored, and the current list and its subscription stay as they are.
            if (list == null) {
                return;
            }
            // Unsubscribing from the old list before the swap keeps its later changes from
            // refreshing this adapter.
            List.CollectionChanged -= OnCollectionChanged;
            List = list;
            List.CollectionChanged += OnCollectionChanged;
            NotifyDataSetChanged ();
        }

        public void AddRangeToList (ListModel<TModel> list)
        {
            // Appends the given items into the current List rather than replacing it.
            List.AddRange (list);
            NotifyDataSetChanged ();
        }

        public override TModel this [int position] {
            get {
                return List [position];
            }
        }

        public override int Count {
            get {
                return List.Count;
            }
        }

    }
}
