/*
 * Event arguments for search: the index of a top-level scope, the query and its search location,
 * and, for suggestion taps, the tapped model and its position.
 */
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Localization;
using Syroza.Selbevio.UI.Presenters;
using System;

namespace Syroza.Selbevio.UI.Views
{
	public class TopLevelScopeArgs : EventArgs
	{
		public int ScopeIndex;

		public TopLevelScopeArgs (int scopeIndex)
		{
			ScopeIndex = scopeIndex;
		}
	}

	public class SearchEventArgs : EventArgs
	{
		public SearchEventArgs (string searchLocation, string query)
		{
			SearchLocation = searchLocation;
			SearchQuery = query;
		}

		public string SearchQuery { get; set; }

		public string SearchLocation { get; set; }
	}

	/// <summary>
	/// It derives from SearchEventArgs, so code that handles a plain search also receives the query
	/// and location of a suggestion tap.
	/// </summary>
	public class SearchSuggestionsEventArgs : SearchEventArgs
	{
		public SearchSuggestionsEventArgs(string searchLocation, string query, ObjectModel suggestionSourceClicked, int position)
			: base(searchLocation, query)
		{
			this.SuggestionSourceClicked = suggestionSourceClicked;
			this.SuggestionPosition = position;
		}

		/// <summary>
		/// Both are settable after construction, unlike the constructor-only pattern of the other
		/// argument types.
		/// </summary>
		public int SuggestionPosition { get; set; }
		public ObjectModel SuggestionSourceClicked { get; set; }
	}
}
