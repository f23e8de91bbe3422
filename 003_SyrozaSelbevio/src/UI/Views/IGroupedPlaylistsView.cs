/*
 * Combines the list, context-menu and header contracts; SetPlaylists fills it from playlist groups
 * with a separate owned_title.
 */
using System.Collections.Generic;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;

namespace Syroza.Selbevio.UI.Views
{
	public interface IGroupedPlaylistsView : IListView<Playlist>, IContextMenuView, IHeaderedView
	{
		void SetPlaylists(IList<PlaylistGroup> playlists, string owned_title);
	}
}
