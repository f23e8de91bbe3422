/*
 * Passes both the position and the key, so handlers can tell repeated tracks apart.
 */
using System;

namespace Syroza.Selbevio.UI.Views
{
  using Syroza.Data;
  using Syroza.Selbevio.Data;

  public delegate void TrackDeletedHandler(Playlist playlist, Int32 trackIndex, ObjectKey trackKey);
}
