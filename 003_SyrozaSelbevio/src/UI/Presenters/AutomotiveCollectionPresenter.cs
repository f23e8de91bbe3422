/*
 * Shows the collection sub-menu and opens the favorites, downloads or playlists screen that the
 * user picks. The list of entries is rebuilt whenever connectivity changes, so that only downloads
 * are offered while the service is unreachable.
 */
using System;
using System.Collections.Generic;
using Syroza.Selbevio.UI.Views;
using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Util;
using Syroza.Selbevio.Net;

namespace Syroza.Selbevio.UI.Presenters {
	public class AutomotiveCollectionPresenter : Presenter<IAutomotiveCollectionView> 
	{
		public enum CollectionType : int
		{
			Favorites,
			Downloads,
			Playlists
		}
		
		/// <summary>
		/// Online shows all three entries; offline leaves only Downloads, since the other two need
		/// the service.
		/// </summary>
		private readonly List<CollectionType> online_types = new List<CollectionType>{CollectionType.Favorites, CollectionType.Downloads, CollectionType.Playlists};
		private readonly List<CollectionType> offline_types = new List<CollectionType>{CollectionType.Downloads};

		public AutomotiveCollectionPresenter (IAutomotiveCollectionView view) : base (view)
		{
			SetList();
			Session.ConnectionStatusChanged += HandleConnectionStatusChanged;
			View.NavItemActivated += HandleNavItemActivated;
		}

		/// <summary>
		/// A null argument, or a type with no case here, leaves navItem null and navigates nowhere.
		/// </summary>
		private void HandleNavItemActivated (object sender, CollectionNavigationEventArgs e)
		{
			if (e == null) return;
			
			Type navItem = null;
			switch (e.NavigationType) {
			case CollectionType.Favorites:
				navItem = typeof (IFavoritesView);
				break;
			case CollectionType.Downloads:
				navItem = typeof (IDownloadsView);
				break;
			case CollectionType.Playlists:
				navItem = typeof (IPlaylistsView);
				break;
			}
			
			if (navItem != null) {
				NavigationManager.Navigate (navItem);
			}
		}

		/// <summary>
		/// Rebuilding the list on every connection change keeps the offered entries in step with
		/// what is reachable.
		/// </summary>
		private void HandleConnectionStatusChanged (object sender, ConnectionStatusArgs e)
		{
			SetList ();
		}

		private void SetList ()
		{
			var types = Session.IsSelbevioServiceAccessible ? online_types : offline_types;
			View.SetList (types);
		}

		public override void Dispose ()
		{
			if (View != null) {
				View.NavItemActivated -= HandleNavItemActivated;
			}
			Session.ConnectionStatusChanged -= HandleConnectionStatusChanged;
			base.Dispose ();
		}
	}
}
