/*
 * Track list for a source, built from the source, list, context-menu and header contracts. It adds
 * more-from-artist, recent-listener and comment controls, highlights a selected track and scrolls
 * to a row.
 */
using System;

namespace Syroza.Selbevio.UI.Views
{
    using Syroza.Data;
    using Syroza.Selbevio.Data;
    using Syroza.Selbevio.Data.Models;
    using Syroza.Selbevio.UI.Presenters;

    using global::Util;

    public interface ISourceListView : IListModelView<Track>, ISourceView, IContextMenuView, IHeaderedView
    {
        event EventHandler MoreFromArtistActivated;
        /// <summary>
        /// Carries the index of the activated listener as an int payload.
        /// </summary>
        event EventHandler<EventArgs<int>> RecentListenerActivated;

        void SetMoreButton(bool visible, string title);
        void SetCommentButton(bool visible, string title, string subtitle);
        void SetShowsShuffleButton(bool show);
        void SetDisplayArtists(bool display_artists);

        /// <summary>
        /// Picks the highlighted track by its ObjectKey, not by its position in the list.
        /// </summary>
        void SetSelectedTrack(ObjectKey selected);

        void ScrollToIndex(int index);
    }
}
