/*
 * Passes a playlist and the keys of its tracks in their new order.
 */
using System.Collections.Generic;

namespace Syroza.Selbevio.UI.Views
{
  using Syroza.Data;
  using Syroza.Selbevio.Data;

  public delegate void PlaylistOrderChangedHandler(Playlist playlist, IEnumerable<ObjectKey> tracks);
}
