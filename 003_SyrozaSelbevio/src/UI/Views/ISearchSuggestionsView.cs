/*
 * Search box with suggestions. Its text can be read and set, and suggestions arrive as an
 * ObjectModel list model. Typing, list search, cancel, page load and suggestion clicks are raised
 * as events.
 */
using System;
using Syroza.Selbevio.Data.Models;

namespace Syroza.Selbevio.UI.Views
{
	/// <summary>
	/// List view displaying suggestions for searching.
	/// </summary>
	public interface ISearchSuggestionsView : IView
	{
		string Text { get; set; }
		void SetSuggestions(ListModel<Syroza.Selbevio.Data.ObjectModel> suggestions);
		event EventHandler<SearchEventArgs> TextChanged;
		event EventHandler<SearchEventArgs> ListSearchInvoked;
		event EventHandler<SearchEventArgs> SearchCanceled;
		event EventHandler<SearchSuggestionsEventArgs> SuggestionClicked;
		event EventHandler<SearchEventArgs> SearchPageLoad;
	}
}
