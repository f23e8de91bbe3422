/*
 * Scoped album list with a context menu and header. It adds a station button with settable texts,
 * a settable enabled state and an activation event.
 */
using System;
using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;

namespace Syroza.Selbevio.UI.Views
{
	/// <summary>
	/// A list view displaying all albums.
	/// </summary>
	public interface INewReleasesView : IListModelScopeView<Album>, IContextMenuView, IHeaderedView
	{
		event EventHandler NewReleasesStationButtonActivated;

		void EnableNewReleasesStation(bool enabled);
		void SetStationCalloutButtonText(string primary, string secondary);
	}
}
