/*
 * Passes a playlist and the key of the track added to it.
 */
namespace Syroza.Selbevio.UI.Views
{
  using Syroza.Data;
  using Syroza.Selbevio.Data;

  public delegate void TrackAddedHandler(Playlist playlist, ObjectKey track);
}
