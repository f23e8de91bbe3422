/*
 * Shows the list of topics as a grid headed "Stations": a TopicsPresenter fills the list,
 * TopicsGridAdapater renders each topic, and ColumnCount exposes how many columns the grid has.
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
    public class TopicsFragment : BaseGridModelFragment<TopicsGridAdapater, Topic, TopicGridListItemView>, ITopicsView
    {
        protected override void CreatePresenters (Bundle savedInstanceState)
        {
            base.CreatePresenters (savedInstanceState);
            
            AddPresenter<TopicsPresenter>(() => new TopicsPresenter(this, true, 5));
        }

        protected override View CreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.CreateView(inflater, container, savedInstanceState);
            
            // The header title is the catalog translation of "Stations", set again each time the
            // view is created.
            HeaderView.Title = Vernacular.Catalog.GetString("Stations");
            
            return view;
        }

        protected override TopicsGridAdapater CreateAdapter (Syroza.Selbevio.Data.Models.ListModel<Syroza.Selbevio.Data.Topic> list)
        {
            return new TopicsGridAdapater (Activity, list);
        }

        /// <summary>
        /// This assumes AdapterView is a GridView; any other view type makes this getter throw
        /// InvalidCastException.
        /// </summary>
        public int ColumnCount { get { return ((GridView)AdapterView).NumColumns; } }
    }
}
