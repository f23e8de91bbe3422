/*
 * Signature for a playlist image change, passing the new file data.
 */
namespace Syroza.Selbevio.UI.Views
{
  using Hyena.Net;
  using Syroza.Selbevio.Data;

  public delegate void ImageChangedHandler(Playlist playlist, FileData fileData);
}
