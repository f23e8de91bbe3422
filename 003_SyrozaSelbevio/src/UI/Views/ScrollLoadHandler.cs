/*
 * Callbacks for lists addressed by index paths. Activation hands over a completion callback with a
 * success flag and a message, and scroll loading passes a start offset.
 */
using System;
using System.Collections.Generic;

namespace Syroza.Selbevio.UI.Views
{
  using Syroza.Selbevio.Data.Models;

  public delegate void ItemActivated(List<uint> indexPath, PlayableContentItem item, Action<bool, string> completionHandler);
  public delegate void ScrollLoadActivated(List<uint> indexPath, int start); 
}
