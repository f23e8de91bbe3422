/*
 * Shows a grid of playlists, for the user key in the fragment arguments when one is given. The
 * presenter drives the fragment through the view interface: it sets the Owned menu title and asks
 * for a redraw after the data changes.
 */
using Android.OS;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;
using Syroza.Selbevio.UI;
using Selbevio.Android.UI.Adapters;
using Selbevio.Android.UI;
using Syroza.Selbevio.Localization;

namespace Selbevio.Android.Fragments
{
	public class PlaylistsFragment : BaseGridModelFragment<PlaylistsListAdapter, Playlist, ListItemView>,
                                     IPlaylistsView
	{
		string owned_title;

		protected override void CreatePresenters(Bundle savedInstanceState)
		{
			base.CreatePresenters(savedInstanceState);

			// Without arguments the key stays null and is passed to the presenter as null.
			string user_key = Arguments == null ? null : Arguments.GetString(NavigationManager.EXTRAS_KEY);
			AddPresenter(() => new PlaylistsPresenter(user_key, this, 10));
		}

		protected override PlaylistsListAdapter CreateAdapter(Syroza.Selbevio.Data.Models.ListModel<Playlist> list)
		{
			return new PlaylistsListAdapter(Activity, list);
		}

		public override string MenuTitleForScopeAction(ScopeAction action)
		{
			// Until SetOwnedMenuTitle is called, the Owned entry gets a null title.
			return action == ScopeAction.Owned ? owned_title : SelbevioCatalog.GetScopeActionTitle(action);
		}

		public void SetOwnedMenuTitle(string title)
		{
			owned_title = title;
		}

		public void SetCurrentScope(ScopeAction scope)
		{
		}

		public void ReloadData()
		{
			if (Adapter != null)
				Adapter.NotifyDataSetChanged();
		}
	}
}
