/*
 * Passes the key of a track added to downloads.
 */
namespace Syroza.Selbevio.UI.Views
{
  using Syroza.Data;

  public delegate void TrackDownloadedAddedHandler(ObjectKey track);
}
