/*
 * Builds StationListItemView rows for search results. Tracks get a square image and every other
 * model a circular one. The icon is set once the base adapter has populated the row.
 */
using Android.Content;
using Android.Views;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;

namespace Selbevio.Android.UI.Adapters
{
    public class StationSearchResultsAdapter : SearchResultsAdapter
    {
        public StationSearchResultsAdapter (Context context, ListModel<ObjectModel> list) : base(context,list)
        {
        }

        protected override ListItemView CreateView (int position, View.IOnClickListener activated_listener, View.IOnClickListener action_activated_listener)
        {
            return new StationListItemView (Context, activated_listener, action_activated_listener);
        }

        protected override void PopulateView (ObjectModel model, ListItemView view)
        {
            var listItemView = view as StationListItemView;

            // listItemView is null when the base hands over some other row type; such rows keep
            // their shape and are still populated below.
            if (listItemView != null)
            {
                listItemView.SetCircular(!(model is Track));
            }

            base.PopulateView (model, view);
            // The image URI is applied last, after base.PopulateView.
            view.SetImageUri (model.IconUri);

        }
    }
}
