/*
 * Base for paged fragments shown as a grid instead of a list. It switches the layout to the
 * automotive grid layout. On resume and on configuration change it applies the column count from
 * the integer resource again and restores the first visible position. Subclasses get the page
 * buttons from BasePagingListModelFragment unchanged.
 */
using System;

using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;

using Selbevio.Android.UI;
using Selbevio.Android.UI.Adapters;

using Syroza.Selbevio.Data;

namespace Selbevio.Android.Fragments
{
    public abstract class BaseAutomotiveGridModelFragment<TAdapter, TModel, TView> : 
        BasePagingListModelFragment<TAdapter, TModel, TView>
        where TAdapter : ModelListAdapter<TModel, TView>
        where TModel : ObjectModel
        where TView : View
    {
        protected override int ListLayout { get { return Resource.Layout.automotive_fragments_grid; } }

        virtual protected int NumberOfColumns { get { return Resource.Integer.automotive_grid_view_columns; } }

        public override void OnResume()
        {
            base.OnResume();
            EnsureNumColumnsAndPosition();
        }
 
        /// <summary>
        /// The integer resource can resolve to a different value under the new configuration, so
        /// the column count is read again here.
        /// </summary>
        public override void OnConfigurationChanged(Configuration config)
        {
            base.OnConfigurationChanged(config);
            EnsureNumColumnsAndPosition();
        }

        void EnsureNumColumnsAndPosition()
        {
            if (AdapterView is GridView)
            {
                // The first visible position is captured before the column count changes, because
                // a new column count reflows the grid. SetSelection then brings back the same
                // item.
                var position = AdapterView.FirstVisiblePosition;
                var grid_columns = Resources.GetInteger(Resource.Integer.automotive_grid_view_columns);
                
                // Header grids get their column count through SetNumColumnsCompat, and plain grids
                // through SetNumColumns.
                if (AdapterView is HeaderGridView)
                {
            	    (AdapterView as HeaderGridView).SetNumColumnsCompat(grid_columns);
                }
                else
                {
            	    (AdapterView as GridView).SetNumColumns(grid_columns);
                }
                
                // FirstVisiblePosition can be -1 when nothing is shown, and it can exceed the item
                // count after a data change. Such values are not restored.
                if (position >= 0 && position < AdapterView.Count)
                {
            	    AdapterView.SetSelection(position);
                }
            }
        }
    }
}
