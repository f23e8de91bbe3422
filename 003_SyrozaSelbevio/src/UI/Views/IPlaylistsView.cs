/*
 * Scoped playlist list with a menu and header, plus an owned-menu title and a reload.
 */
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;

namespace Syroza.Selbevio.UI.Views
{
	public interface IPlaylistsView : IListModelScopeView<Playlist>, IContextMenuView, IHeaderedView
	{
		void SetOwnedMenuTitle(string title);
		void ReloadData();
	}
}
