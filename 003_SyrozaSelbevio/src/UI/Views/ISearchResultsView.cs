/*
 * Scoped form of the result list; UpdatedQuery reports a query string with a bool, and
 * IsStationSearch is read-only.
 */
using System;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;

namespace Syroza.Selbevio.UI.Views
{
	public interface ISearchResultsView : IListModelScopeView<ObjectModel>, IContextMenuView, IHeaderedView
	{
		bool IsStationSearch { get; }
		event Action<string, bool> UpdatedQuery;
		event Action<object,object> PlayButtonClicked;
	}
}
