/*
 * Pages through one category of an artist's web content: tracks, albums, influenced, influential
 * or related artists, with count items per request (30 by default). For tracks and albums, the
 * current scope (play count by default, then name or release date) chooses the sort sent to the
 * web service. The artist categories pass no sort. The header title comes from a cached artist
 * lookup. A connection change rebuilds the scope button and reloads only when the service can be
 * reached.
 */
using System;
using System.Collections.Generic;
using Syroza.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Local;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.UI.Views;
using Syroza.Selbevio.Data;
using Hyena;

namespace Syroza.Selbevio.UI.Presenters
{
	public class ArtistMoreSourcesPresenter : ListModelScopePresenter<Source, IArtistMoreSourcesView>
	{
		private const string TAG = "ArtistMoreSourcesPresenter";
		private const int ITEMS_PER_REQUEST = 30;

		private ObjectKey artist_key;
		private ArtistViewCategory type;
		private int count;
		/// <summary>
		/// Starts at PlayCount and is updated by view_ScopeChanged. The sort helpers read it
		/// through CurrentScope.
		/// </summary>
		private ScopeAction current_scope = ScopeAction.PlayCount;

		public ArtistMoreSourcesPresenter (IArtistMoreSourcesView view, ObjectKey artistKey, ArtistViewCategory type, int count = ITEMS_PER_REQUEST)
			: base (view, false)
		{
			this.type = type;
			this.count = count;
			artist_key = artistKey;
			Session.ConnectionStatusChanged += session_ConnectionStatusChanged;

			Session.ObjectModels.Get<Artist> (artistKey, delegate(Artist artist) {
				// The lookup can call back after teardown, so a disposed presenter does nothing.
				if (Disposed) {
					return;
				}

				view.HeaderView.Title = artist.Name;
			}, ObjectModelLoadBehavior.PreferCache);

			// The scope must be set up before the first Load, because Load reads it to choose the
			// sort.
			InitCurrentScope ();

			Load ();
		}

		protected override ScopeAction CurrentScope {
			get { return current_scope; }
		}

		protected override bool SupportsScrollLoad {
			get {
				return true;
			}
		}

		protected override bool SupportsOfflineScopes {
			get {
				return false;
			}
		}

		public override void Dispose ()
		{
			Session.ConnectionStatusChanged -= session_ConnectionStatusChanged;

			base.Dispose ();
		}


		/// <summary>
		/// Index and count are passed straight through for paging. For example, index 30 with count
		/// 30 asks for items 30 to 59. An unknown category logs an error and returns null without
		/// calling the service.
		/// </summary>
		protected override ListModel<Source> Load (SelbevioResultCallback<ListModel<Source>> callback, int index = 0, bool useCache = false)
		{
			string ArtistAlbumCount64TypeIdentifier = "Artist.albumCount";
			ListModel<Source> sources = null;

			switch (type.Value) {
				case ArtistViewCategory.ValueType.Tracks:
					sources = SelbevioServices.WebService.GetTracksForArtist (callback, artist_key, null, index, count, GetTracksCategoryForCurrentScope ());
					break;
				case ArtistViewCategory.ValueType.Albums:
					sources = SelbevioServices.WebService.GetAlbumsForArtist (callback, artist_key, null, index, count, GetAlbumsCategoryForCurrentScope ());
					break;
				case ArtistViewCategory.ValueType.Influenced:
					sources = SelbevioServices.WebService.GetInfluencedArtists (callback, artist_key, index, count, ArtistAlbumCount64TypeIdentifier);
					break;
				case ArtistViewCategory.ValueType.Influential:
					sources = SelbevioServices.WebService.GetInfluentialArtists (callback, artist_key, index, count, ArtistAlbumCount64TypeIdentifier);
					break;
				case ArtistViewCategory.ValueType.Related:
					sources = SelbevioServices.WebService.GetRelatedArtists (callback, artist_key, index, count, ArtistAlbumCount64TypeIdentifier);
					break;
				default:
					Log.Error(TAG, "Unknown Artist View Category {0}", type);
					break;
			}

			return sources;
		}

		/// <summary>
		/// Builds a new list of the three scopes on each access. The sort helpers map each of them.
		/// </summary>
		protected override IList<ScopeAction> Scopes {
			get {
				return new List<ScopeAction> {
					ScopeAction.PlayCount,
					ScopeAction.Name,
					ScopeAction.ReleaseDate
				};
			}
		}

		protected override void view_ItemActivated (object sender, int index, int section, Source item)
		{
			// The opened source hides its own "More by artist" entry, since the user came from an
			// artist page.
			NavigationManager.Navigate (item, new Dictionary<string, string>(1) {
				{NavigationManager.EXTRAS_DISABLE_MORE_BY_ARTIST, Boolean.TrueString}
			});
		}

		protected override void view_ItemActionActivated (object sender, int index, int section, Source item, object userData)
		{
			View.ShowSourceMenu (item, index, userData);
		}

		protected override void view_ScopeChanged (ScopeAction scope)
		{
			// Stores the new scope before calling the base handler, so CurrentScope already
			// returns it while the base code runs.
			base.view_ScopeChanged (current_scope = scope);
		}

		private void InitCurrentScope ()
		{
			// Scopes apply only to tracks and albums. Artist categories have no sort to set up.
			if (type.Value == ArtistViewCategory.ValueType.Tracks || type.Value == ArtistViewCategory.ValueType.Albums) {
				InitScope (current_scope);
			}
		}

		private void session_ConnectionStatusChanged (object sender, ConnectionStatusArgs e)
		{
			// Without a header view nothing is done, not even a reload. Otherwise the scope button
			// is always reset. It is registered again, and the list reloaded, only when the
			// service is reachable.
			if (View.HeaderView != null) {
				View.HeaderView.ResetScopeButton ();
				if (Session.IsSelbevioServiceAccessible) {
					View.HeaderView.RegisterScopeButton (Scopes, current_scope);
					InitCurrentScope ();
					Load ();
				}
			}
		}

		/// <summary>
		/// Any scope outside the three listed logs an error and returns null, so the request is
		/// sent with no sort.
		/// </summary>
		private GetAlbumsForArtist_Sort? GetAlbumsCategoryForCurrentScope ()
		{
			switch (CurrentScope) {
				case ScopeAction.ReleaseDate:
					return GetAlbumsForArtist_Sort.ReleaseDate;
				case ScopeAction.PlayCount:
					return GetAlbumsForArtist_Sort.PlayCount;
				case ScopeAction.Name:
					return GetAlbumsForArtist_Sort.Name;
				default:
					Log.Error (TAG, "Unkown combination: ScopeAction {0} for ArtistViewCategory {1}", CurrentScope, type);
					return null;
			}
		}

		private GetTracksForArtist_Sort? GetTracksCategoryForCurrentScope ()
		{
			switch (CurrentScope) {
				case ScopeAction.ReleaseDate:
					return GetTracksForArtist_Sort.ReleaseDate;
				case ScopeAction.PlayCount:
					return GetTracksForArtist_Sort.PlayCount;
				case ScopeAction.Name:
					return GetTracksForArtist_Sort.Name;
				default:
					Log.Error (TAG, "Unkown combination: ScopeAction {0} for ArtistViewCategory {1}", CurrentScope, type);
					return null;
			}
		}

	}
}
