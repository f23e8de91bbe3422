/*
 * A search-result list adapter that draws each row as a StationListItemView. Before the base
 * adapter fills in the row, the row is made circular for any model that isn't a Track. Afterwards
 * the model's icon is set on the row.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.Data;

namespace Selbevio.Android.UI.Adapters
{
    public class StationSearchResultListAdapter : SearchResultListAdapter
    {
        public StationSearchResultListAdapter (Context context, ListModel<ObjectModel> results) : base (context, results)
        {
            
        }

        protected override ListItemView CreateView (int position, View.IOnClickListener activated_listener, View.IOnClickListener action_activated_listener)
        {
            return new StationListItemView (Context, activated_listener, action_activated_listener);
        }

        protected override void PopulateView (ObjectModel model, ListItemView view)
        {
            // The type check guards the cast, because the base signature accepts any ListItemView.
            if (view is StationListItemView) {
                (view as StationListItemView).SetCircular (!(model is Track));
            }
            base.PopulateView (model, view);

            // The icon is set after the base populate, so the base fill runs first.
            view.SetImageUri (model.IconUri);
        }
    }
}
