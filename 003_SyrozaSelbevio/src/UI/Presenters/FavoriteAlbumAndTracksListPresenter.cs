/*
 * Loads one user's favorite albums and tracks, either across all artists or for a single artist,
 * for a list that pages as it scrolls. Load picks the web service call by whether an artist key is
 * set and passes it a callback that does nothing. The caller is told instead when the returned
 * list raises Loaded, and the list is also stored in Sources.
 */
using System;
using System.Collections.Generic;
using Hyena;
using Syroza.Selbevio.UI.Views;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.Data;
using Vernacular;
using Syroza.Selbevio.Localization;
using Syroza.Selbevio.Util;
using Syroza.Selbevio.Data.Models;

namespace Syroza.Selbevio.UI.Presenters
{
	public class FavoriteAlbumAndTracksListPresenter : AlbumsAndTracksListPresenter
	{
		const string TAG = "FavoriteAlbumAndTracksListPresenter";

		// Favorites list everything, not only what is downloaded.
		public FavoriteAlbumAndTracksListPresenter (string artistKeyString, string userKeyString, IAlbumsAndTracksInCollectionListView view)
			: base (artistKeyString, userKeyString, view, false)
		{
		}

		protected override bool SupportsScrollLoad {
			get { return true; }
		}
		
		/// <summary>
		/// Returns null without loading when disposed or when no user is known, so callers must
		/// handle a null list.
		/// </summary>
		protected override ListModel<ObjectModel> Load (SelbevioResultCallback<ListModel<ObjectModel>> callback, 
			int index = 0, bool useCache = false)
		{
			if (Disposed) {
				return null;
			}
			
			if(user == null) {
			    return null;
			}
			
			// The sort only affects the per-artist request; the all-artists request passes null
			// for its sort argument.
			GetFavoritesByArtist_Sort sort = GetFavoritesByArtist_Sort.Name;
			
			// Non-positive index or count is sent as null instead of 0, so index 0 asks for the
			// first page without an explicit offset.
			int? i      = index > 0 ? index : (int?) null;
            int? cnt    = count > 0 ? count : (int?) null;
			string filter = string.Empty;
			SelbevioResultCallback<ListModel<ObjectModel>> ignoreResult = result => { };
			ListModel<ObjectModel> sourceList;
			
            if (artist_key == null) {
                sourceList = SelbevioServices.WebService.GetFavorites(ignoreResult, 
                                                                user,
                                                                new List<GetFavorites_Types> { GetFavorites_Types.TracksAndAlbums }, 
                                                                null, i, cnt, filter, false);
            } else {
			    sourceList = SelbevioServices.WebService.GetFavoritesByArtist(ignoreResult, artist_key, user, 
					sort, i, cnt, null);
            }

			// The handler removes itself on its first Loaded, so callback runs once per Load even
			// if the list loads again. It is assigned null first so that the lambda can refer to
			// itself.
			EventHandler<ModelLoadedEventArgs> albums_loaded = null;
			albums_loaded = (sender, args) => {
				sourceList.Loaded -= albums_loaded;
				callback(new SelbevioResult<ListModel<ObjectModel>> {
					Result = sourceList,
				});
			};

			sourceList.Loaded += albums_loaded;
			Sources = sourceList;
			return sourceList;
		}
	}
}
