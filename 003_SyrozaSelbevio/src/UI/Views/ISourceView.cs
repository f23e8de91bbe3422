/*
 * Catalog page for a Source. It inherits the favorite, play, share, action and download contracts.
 * It adds events for shuffle, album playlists, listeners, info, label and comments, and setters
 * for artwork, colour, text, counts and reviews.
 */
namespace Syroza.Selbevio.UI.Views
{
    using Syroza;
    using Syroza.Data;
    using Syroza.Selbevio.Data;
    using Syroza.Selbevio.Data.Models;
    using Syroza.Selbevio.UI.Presenters;

    using System;

    public interface ISourceView : IFavoriteableCatalog, IPlayableCatalog, IShareableCatalog, IActionableCatalog, IDownloadableCatalog
    {
        event EventHandler ShuffleSourceActivated;
        event EventHandler AlbumPlaylistsActivated;
        event EventHandler RecentListenersActivated;
        event EventHandler SourceInfoActivated;
        event EventHandler LabelActivated;
        event EventHandler CommentButtonActivated;

        void SetSourceImageUri(Uri uri);
        void SetBackgroundImageUri(Uri uri, bool useImageServer);
        void SetDominantColor(DominantColor dominantColor);

        /// <summary>
        /// Three display lines, primary first.
        /// </summary>
        void SetSourceText(string primary, string secondary, string tertiary);

        void SetSource(Source source);
        void SetCopyright(string copyright);
        void SetDateInfo(string dateInfo);
        void SetSourceLength(string sourceLength);
        /// <summary>
        /// Counts arrive as strings already formatted.
        /// </summary>
        void SetPlayCount(string count);
        void SetPlaylistCount(string count);

        /// <summary>
        /// Takes a ListModel of users rather than a plain list.
        /// </summary>
        void SetSocialHeatUsers(ListModel<User> users);

        void SetCriticReviews(string review, string miniReview);

        void SetShowCatalogLabels(bool showLabels);

        /// <summary>
        /// Date formatting is done by the view, so the output follows the view's own style.
        /// </summary>
        string GetFormattedDate(DateTime date);
    }
}
