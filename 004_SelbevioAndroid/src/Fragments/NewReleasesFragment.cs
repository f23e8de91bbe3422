/*
 * Shows albums in a grid: the base grid fragment supplies a ListModel of Album that CreateAdapter
 * wraps in a NewReleasesListAdapter, and a NewReleasesPresenter works with the fragment through
 * INewReleasesView.
 */
using System;

using Android.OS;
using Android.Widget;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;
using Selbevio.Android.UI;
using Selbevio.Android.UI.Adapters;

namespace Selbevio.Android.Fragments
{
    public class NewReleasesFragment
        : BaseGridModelFragment<NewReleasesListAdapter, Album, GridListItemView>, INewReleasesView
    {
        protected override void CreatePresenters(Bundle savedInstanceState)
        {
            base.CreatePresenters(savedInstanceState);

            // The second argument is the playback_label_minimum_required_tracks integer resource,
            // read once when the presenter is created, so the presenter gets the number itself
            // rather than the resource id.
            AddPresenter(() => new NewReleasesPresenter(this,
                Resources.GetInteger(Resource.Integer.playback_label_minimum_required_tracks)));
        }

        protected override NewReleasesListAdapter CreateAdapter(ListModel<Album> list)
        {
            return new NewReleasesListAdapter(Activity, list);
        }

        public event EventHandler NewReleasesStationButtonActivated;
        public void SetCurrentScope(ScopeAction scope)
        {
        }

        public void EnableNewReleasesStation(bool enabled)
        {
        }

        public void SetStationCalloutButtonText(string primary, string secondary)
        {
        }
    }
}
