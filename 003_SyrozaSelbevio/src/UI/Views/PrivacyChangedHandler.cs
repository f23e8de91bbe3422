/*
 * Passes a playlist and its new privacy flag.
 */
using System;

namespace Syroza.Selbevio.UI.Views
{
  using Syroza.Selbevio.Data;

  public delegate void PrivacyChangedHandler(Playlist playlist, Boolean privacy);
}
