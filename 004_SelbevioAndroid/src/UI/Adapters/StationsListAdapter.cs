/*
 * A grid adapter for stations and other models. Each cell is a GridListItemView from the
 * InfiniteCollectionItem layout, with a two-line secondary text cut off at the end. Only Station
 * models get descriptive secondary text; every other model shows its name with an empty second
 * line.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Text;

using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.UI;

namespace Selbevio.Android.UI.Adapters
{
    public class StationsListAdapter : ModelListAdapter<ObjectModel,GridListItemView>
    {
        public StationsListAdapter (Context context, ListModel<ObjectModel> list) : base (context,list)
        {
        }
    
        protected override GridListItemView CreateView (int position, View.IOnClickListener activated_listener, View.IOnClickListener action_activated_listener)
        {
            var view = new GridListItemView (Context, Resource.Layout.InfiniteCollectionItem, activated_listener, action_activated_listener);
            // The secondary text is capped at two lines, and TruncateAt.End below puts the
            // ellipsis at the end of the second line.
            view.SetSecondaryTextLines(2);
            view.SetSecondaryTextTruncation(TextUtils.TruncateAt.End);
            return view;
        }
        
        protected override void PopulateView (ObjectModel model, GridListItemView view)
        {
            // The cast yields null when the model isn't a Source, so SetSource receives null for
            // such rows.
            view.SetSource (model as Source);
            view.SetImageUri (model.IconUri);

            var secondaryText = string.Empty;

            var station = model as Station;

            if (station != null)
            {
                secondaryText = station.GetDescriptiveText ();
            }

            // A null description, or a non-Station model, ends up as an empty string rather than
            // null.
            view.SetText(model.Name, secondaryText == null ? string.Empty : secondaryText );
        }
    }
}
