/*
 * A FavoritesPresenter fixed to the albums-and-songs scope: the constructor forces that scope,
 * Load does nothing in any other scope, and collection changes reload whenever a collection
 * exists.
 */
using Syroza.Selbevio.UI.Views;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Net.Secret;
using Hyena;

namespace Syroza.Selbevio.UI.Presenters
{
	public class FavoritesArtistListPresenter : FavoritesPresenter
	{
		public FavoritesArtistListPresenter (IFavoritesView view, string userKey, 
			int count = 250, bool canNavigateToStationCatalog = true) :
			base(view, userKey, count, canNavigateToStationCatalog, true)
		{
			// The base constructor already called Load with the scope restored from the session,
			// and this override only loads in AlbumsAndSongs. A second load is needed only when
			// that scope was something else, so the check is made before current_scope is
			// overwritten.
			bool shouldLoad = CurrentScope != ScopeAction.AlbumsAndSongs;
			current_scope = ScopeAction.AlbumsAndSongs;	
			if (shouldLoad) {
				Load ();		
			}
		}
		
		protected override void Load ()
		{
			if(CurrentScope == ScopeAction.AlbumsAndSongs) {
				base.Load();
			}
		}	
		
		protected override void collection_CollectionChanged (object sender, CollectionEventArgs e)
		{
			if(null == collection) {
				return;
			}
			
			Reload();
		}
	}
}
