/*
 * Shows one topic's editorial items as a grid: the fragment reads a key from its arguments, hands
 * it to a TopicPresenter that fills the list, and builds a TopicGridAdapter over that list.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Selbevio.Android.UI.Adapters;
using Selbevio.Android.UI;
using Selbevio.Android.Util;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;

namespace Selbevio.Android.Fragments
{
    public class TopicFragment : BaseGridModelFragment<TopicGridAdapter, EditorialCollectionItem, GridListItemView>, ITopicView
    {
        protected override void CreatePresenters (Bundle savedInstanceState)
        {
            base.CreatePresenters (savedInstanceState);
            
            // The key is null when the fragment has no arguments bundle or the bundle holds
            // nothing under EXTRAS_KEY; the presenter receives it either way.
            string key = Arguments == null ? null : Arguments.GetString(Syroza.Selbevio.UI.NavigationManager.EXTRAS_KEY);

            AddPresenter<TopicPresenter>(() => new TopicPresenter(this, key));
        }

        protected override TopicGridAdapter CreateAdapter (Syroza.Selbevio.Data.Models.ListModel<Syroza.Selbevio.Data.EditorialCollectionItem> list)
        {
            return new TopicGridAdapter (Activity, list);
        }
    }
}
