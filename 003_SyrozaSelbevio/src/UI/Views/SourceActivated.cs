/*
 * Passes the playable item the user activated.
 */
namespace Syroza.Selbevio.UI.Views
{
  using Syroza.Selbevio.Data.Models;

  public delegate void SourceActivated(PlayableContentItem item);
}
