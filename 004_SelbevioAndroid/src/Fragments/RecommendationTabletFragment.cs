/*
 * Fragment that shows recommendation rows on tablets. It registers a RecommendationsPresenter with
 * itself as the IRecommendedView and stores the rows that the presenter gives it through SetRows.
 * When the base class asks for a list adapter, it passes those rows on.
 */
using System.Collections.Generic;
using Android.OS;
using Android.Views;
using Android.Widget;
using Java.Interop;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;
using Selbevio.Android.UI;
using Selbevio.Android.UI.Adapters;

namespace Selbevio.Android.Fragments
{
    public class RecommendationTabletFragment : BaseListModelFragment<RecommendationsTabletListAdapter, 
        Source, TabletRecommendationRowView>, IRecommendedView
    {
        /// <summary>
        /// Stays null until SetRows runs. The adapter enumerates these rows in its constructor, so
        /// SetRows has to run before CreateAdapter.
        /// </summary>
        private IEnumerable<RecommendationRow> rows = null;

        public RecommendationTabletFragment()
        {
        }

        protected override void CreatePresenters(Bundle savedInstanceState)
        {
            base.CreatePresenters(savedInstanceState);
            AddPresenter<RecommendationsPresenter>(() => new RecommendationsPresenter(this, 0, 4));
        }

        protected override RecommendationsTabletListAdapter CreateAdapter(ListModel<Source> list)
        {
            return new RecommendationsTabletListAdapter(this.Activity, list, rows, this);
        }

        public void SetSection(List<RecommendationRow> list)
        {
        }

        public void SetRows(IEnumerable<RecommendationRow> rows)
        {
            // Only the reference is kept, so an adapter that was already built does not see the
            // new rows.
            this.rows = rows;
        }

        public void SetCurrentScope(ScopeAction scope)
        {
        }
    }
}
