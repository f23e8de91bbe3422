/*
 * Station tuning panel that raises favorite, download, thumbs and ban events. Close takes an
 * optional delay that defaults to 0.
 */
namespace Syroza.Selbevio.UI.Views
{
    using System;

    public interface IStationTuningView : IView
    {
        event EventHandler FavoriteActivated;
        event EventHandler DownloadActivated;

        event EventHandler ThumbsUpActivated;
        event EventHandler BanSongActivated;
        event EventHandler BanArtistActivated;
        event EventHandler ThumbsDownActivated;

        void Close(float delay = 0f);
    }
}
