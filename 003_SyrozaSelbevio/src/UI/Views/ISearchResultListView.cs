/*
 * Object-model result list with a menu and header, a station-search flag and a play button event.
 */
using System;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;

namespace Syroza.Selbevio.UI.Views
{
	public interface ISearchResultListView : IListModelView<ObjectModel>, IContextMenuView, IHeaderedView
	{
		bool IsStationSearch { get; }

		event Action<object,object> PlayButtonClicked;
	}
}
