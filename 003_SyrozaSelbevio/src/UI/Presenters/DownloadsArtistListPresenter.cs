/*
 * Downloads presenter for an artist list that loads only while the Albums and Songs scope is
 * active.
 */
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Localization;

using Vernacular;

namespace Syroza.Selbevio.UI.Presenters
{
    public class DownloadsArtistListPresenter : DownloadsPresenter
    {
        public DownloadsArtistListPresenter (UI.Views.IDownloadsView view, int count = 250, bool canNavigateToStationCatalog = true)
                : base (view, count, canNavigateToStationCatalog)
        {
        }

        /// <summary>
        /// In any other scope Load does nothing.
        /// </summary>
        protected override void Load ()
        {
            if (CurrentScope == ScopeAction.AlbumsAndSongs)
                base.Load ();
        }
    }
}
