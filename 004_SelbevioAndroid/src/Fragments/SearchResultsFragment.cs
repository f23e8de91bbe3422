/*
 * Runs a search whose query and play-on-load flag come from the fragment arguments. It can be
 * restarted later from new arguments by raising UpdatedQuery. FetchArguments also sets
 * IsStationSearch, which CreateAdapter reads to choose between the station adapter and the regular
 * one. Play clicks from the regular adapter are raised again as PlayButtonClicked with the clicked
 * item.
 */
using System;
using Android.OS;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;
using Syroza.Selbevio.UI;
using Selbevio.Android.UI.Adapters;
using Selbevio.Android.UI;

namespace Selbevio.Android.Fragments
{
	public class SearchResultsFragment : BaseListModelFragment<SearchResultsAdapter, ObjectModel, ListItemView>,
                                         ISearchResultsView
	{
		string type;
		public const string PLAY_ON_LOAD_EXTRA = "play_on_load";

		string initial_query;


		public bool IsStationSearch { get; private set; }

		protected override void CreatePresenters(Bundle savedInstanceState)
		{
			base.CreatePresenters(savedInstanceState);

			var play_from_search = false;

			// Besides filling initial_query and the flag, this call sets IsStationSearch as a side
			// effect.
			FetchArguments(Arguments, out initial_query,
				          out play_from_search);

			if (Arguments != null)
			{
				type = Arguments.GetString(NavigationManager.EXTRAS_TYPE);
			}


			AddPresenter(() => new SearchResultsPresenter(initial_query, play_from_search, this, null, null, true));
		}

		public event Action<string, bool> UpdatedQuery;

		public event Action<object, object> PlayButtonClicked;

		SearchResultsAdapter adapter;

		protected override SearchResultsAdapter CreateAdapter(Syroza.Selbevio.Data.Models.ListModel<ObjectModel> list)
		{
			if (IsStationSearch)
				return new StationSearchResultsAdapter(Activity, list);
			else
			{
				adapter = new SearchResultsAdapter(Activity, list);
				adapter.PlayClicked += HandlePlayClicked;
				return adapter;
			}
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

			// The row index is turned into its item through the stored adapter.
			if (PlayButtonClicked != null)
				PlayButtonClicked(sender, adapter[index]);
		}

		public void SetCurrentScope(Syroza.Selbevio.UI.ScopeAction scope)
		{
		}

		// this is designed to "reset" the search, so that we can reload a search
		// after we come back

		public void UpdateQuery(Bundle arguments)
		{
			string query = null;
			bool play_from_search = false;


			// With null arguments, listeners get a null query and false, and IsStationSearch keeps
			// its earlier value.
			FetchArguments(arguments, out query, out play_from_search);

			if (UpdatedQuery != null)
				UpdatedQuery(query, play_from_search);

		}

		void FetchArguments(Bundle arguments, out string query, out bool playFromSearch)
		{
			playFromSearch = false;
			query = null;

			if (arguments != null)
			{

				playFromSearch = arguments.GetBoolean(PLAY_ON_LOAD_EXTRA);
				query = arguments.GetString("query");

				// A null or empty value under "query" falls back to the "intent_extra_data_key"
				// entry.
				if (String.IsNullOrEmpty(query))
					query = arguments.GetString("intent_extra_data_key");

				// Convert.ToBoolean gives false when the extra is missing, and throws when the
				// text is neither "true" nor "false".
				IsStationSearch = Convert.ToBoolean(arguments.GetString(NavigationManager.EXTRAS_IS_STATION_SEARCH));


			}
		}
	}
}
