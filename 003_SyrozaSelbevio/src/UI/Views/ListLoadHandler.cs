/*
 * Signature for list load requests: the load type plus an index.
 */
using System;

namespace Syroza.Selbevio.UI.Views
{
    public delegate void ListLoadHandler(Object sender, ListLoadType type, int index);
}
