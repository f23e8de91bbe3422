/*
 * Lets a view expose a settable Android list adapter.
 */
using Android.Widget;

namespace Selbevio.Android.UI
{
	public interface IAdapterView
	{
		IListAdapter Adapter { get; set; }
	}
}
