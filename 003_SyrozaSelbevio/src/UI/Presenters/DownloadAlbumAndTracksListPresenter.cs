/*
 * Lists a user's downloaded albums and tracks, across the whole collection or for one artist,
 * reading them from the current user's collection rather than through a request. Load hands the
 * list to the callback via the list's Loaded event, and SetList can narrow it to offline-playable
 * items.
 */
using System;
using Syroza.Selbevio.UI.Views;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;

namespace Syroza.Selbevio.UI.Presenters
{    
    public class DownloadAlbumAndTracksListPresenter : AlbumsAndTracksListPresenter
    {
        public DownloadAlbumAndTracksListPresenter (string artistKeyString, string userKeyString, IAlbumsAndTracksInCollectionListView view)
            : base (artistKeyString, userKeyString, view)
        {
        }

        protected override void SetList (ListModel<ObjectModel> list, Source headerSource)
        {
            // When only synced items are wanted, keeps items whose IsOfflinePlayable is true
            // before passing the list to the base.
            if (synced_only && list != null) {
                list = list.Filter (x => (x as Source).IsOfflinePlayable);
            }

            base.SetList (list, headerSource);
        }

        /// <summary>
        /// Returns null when disposed or without a user, and also stores and returns null when the
        /// current user or collection is missing; in those cases the callback is never called.
        /// </summary>
        protected override ListModel<ObjectModel> Load (SelbevioResultCallback<ListModel<ObjectModel>> callback, int index = 0, bool useCache = false)
        {
            if (Disposed)
                return null;

            if (user == null) {
                return null;
            }
            
            int? count = this.count > 0 ? this.count : default(int?);
            ListModel<ObjectModel> sourceList = null;

            if (Session.CurrentUser != null && Session.CurrentUser.Collection != null) {
                if (artist_key == null) {
                    sourceList = Session.CurrentUser.Collection.GetDownloadsOverview (false);
                } else {
                    sourceList = Session.CurrentUser.Collection.GetDownloadedByArtist (artist_key);
                }
            }

            if (sourceList != null) {

                sourceList.DoneLoading(true); // trigger loaded
                EventHandler<ModelLoadedEventArgs> albums_loaded = null;

                // The handler removes itself on its first Loaded event, so the callback fires at
                // most once per Load call.
                albums_loaded = (sender, args) => {
                    sourceList.Loaded -= albums_loaded;
                    callback (new SelbevioResult<ListModel<ObjectModel>> { Result = sourceList });
                };

                sourceList.Loaded += albums_loaded;
            }

            Sources = sourceList;
            return sourceList;
        }
    }
}
