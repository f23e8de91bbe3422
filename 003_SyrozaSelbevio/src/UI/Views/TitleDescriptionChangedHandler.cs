/*
 * Passes a playlist with its new title and description.
 */
using System;

namespace Syroza.Selbevio.UI.Views
{
  using Syroza.Selbevio.Data;

  public delegate void TitleDescriptionChangedHandler(Playlist playlist, String title, String description);
}
