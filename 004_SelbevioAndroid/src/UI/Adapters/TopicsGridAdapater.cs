/*
 * Renders topics as grid cells: each cell uses the grid_item_view_topic layout and shows the
 * topic's image, its headline as a text overlay on that image, and its primary and secondary text
 * with no third line.
 */
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Views;
using Selbevio.Android.Util;
using Syroza.Selbevio.Data;

namespace Selbevio.Android.UI.Adapters
{
    public class TopicsGridAdapater : ModelListAdapter<Topic, TopicGridListItemView>
    {
        public TopicsGridAdapater (Context context, Syroza.Selbevio.Data.Models.ListModel<Syroza.Selbevio.Data.Topic> list) : base (context, list)
        {
        }

        protected override TopicGridListItemView CreateView (int position, View.IOnClickListener activated_listener, View.IOnClickListener action_activated_listener)
        {
            return new TopicGridListItemView (Context, Resource.Layout.grid_item_view_topic, activated_listener, action_activated_listener);
        }

        protected override void PopulateView (Syroza.Selbevio.Data.Topic model, TopicGridListItemView view)
        {
            view.SetImageUri (model.ImageUrl);
            // SetTextOverlay creates the overlay view only on the first call for a cell and reuses
            // it afterwards.
            view.SetTextOverlay (model.Headline);
            view.SetText (model.GetPrimary(), model.GetSecondary(), null);
        }
    }
}
