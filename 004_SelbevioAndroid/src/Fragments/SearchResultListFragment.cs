/*
 * Lists the results of one search whose type, query and station flag come from the fragment
 * arguments. Play clicks on rows are raised again as PlayButtonClicked, carrying the clicked item.
 * The adapter is subscribed when it is created and unsubscribed when the view is destroyed.
 * Station searches get a separate adapter that is never subscribed.
 */
using System;
using Android.OS;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;
using Syroza.Selbevio.UI;
using Selbevio.Android.UI.Adapters;
using Selbevio.Android.UI;

namespace Selbevio.Android.Fragments
{
	public class SearchResultListFragment : BaseListModelFragment<SearchResultListAdapter, ObjectModel, ListItemView>,
                                            ISearchResultListView
	{
		string type;
		SearchResultListAdapter adapter;

		public event Action<object, object> PlayButtonClicked;

		public bool IsStationSearch { get; private set; }

		protected override void CreatePresenters(Bundle savedInstanceState)
		{
			base.CreatePresenters(savedInstanceState);

			var query = type = null;

			if (Arguments != null)
			{
				type = Arguments.GetString(NavigationManager.EXTRAS_TYPE);
				query = Arguments.GetString(NavigationManager.EXTRAS_QUERY);
				// Convert.ToBoolean gives false for a null string, parses "true" or "false" in any
				// case, and throws a FormatException on any other text.
				IsStationSearch = Convert.ToBoolean(Arguments.GetString(NavigationManager.EXTRAS_IS_STATION_SEARCH));
			}

			AddPresenter(() => new SearchResultListPresenter(this, type, query, 10, true));
		}

		protected override void DestroyView()
		{
			if (adapter != null)
				adapter.PlayClicked -= HandlePlayClicked;

			base.DestroyView();
		}

		void HandlePlayClicked(object sender, global::Util.EventArgs<int> e)
		{
			var index = e.Value;

			if (PlayButtonClicked != null)
				PlayButtonClicked(sender, adapter[index]);
		}

		protected override SearchResultListAdapter CreateAdapter(ListModel<ObjectModel> list)
		{
			if (IsStationSearch)
				return new StationSearchResultListAdapter(Activity, list);
			else
			{
				adapter = new SearchResultListAdapter(Activity, list);
				adapter.PlayClicked += HandlePlayClicked;
				return adapter;
			}
		}
	}
}
