/*
 * A grid version of the list-model fragment. It swaps in a grid layout. Each time the fragment
 * resumes or the configuration changes, it reapplies the column count from an integer resource and
 * scrolls back to the item that was first in view.
 */
using System;

using Android.Views;

using Selbevio.Android.UI;
using Selbevio.Android.UI.Adapters;

using Syroza.Selbevio.Data;

namespace Selbevio.Android.Fragments
{
    public abstract class BaseGridModelFragment<TAdapter,TModel,TView> : BaseListModelFragment<TAdapter,TModel,TView> 
        where TAdapter : ModelListAdapter<TModel,TView>
        where TModel : ObjectModel
       where TView : View
    {
        protected BaseGridModelFragment ()
        {
        }

        protected override int ListLayout {
            get {
                return Resource.Layout.GridView;
            }
        }
        public override void OnResume ()
        {
            base.OnResume ();
            EnsureNumColumnsAndPosition();
        }

        public override void OnConfigurationChanged (global::Android.Content.Res.Configuration config)
        {
            base.OnConfigurationChanged (config);
            EnsureNumColumnsAndPosition ();
        }

        private void EnsureNumColumnsAndPosition()
        {
            // The first visible index is read before the column count changes, so the same item
            // can be brought back into view after the grid reflows.
            if (AdapterView is global::Android.Widget.GridView) {
                var index = AdapterView.FirstVisiblePosition;
                var spanCount = Resources.GetInteger (Resource.Integer.grid_view_span_size);
                // HeaderGridView gets its own SetNumColumnsCompat call; any other GridView uses
                // the platform SetNumColumns.
                if (AdapterView is HeaderGridView)
                    (AdapterView as HeaderGridView).SetNumColumnsCompat (spanCount);
                else
                    (AdapterView as global::Android.Widget.GridView).SetNumColumns (spanCount);
                // When the adapter is empty, Count is 0 and this check fails, so SetSelection is
                // skipped.
                if (index >= 0 && index < AdapterView.Count)
                    AdapterView.SetSelection(index);  
            }   
        }
    }
}
