/*
 * Exposes a settable list scroll state for types that track scrolling.
 */
using Android.Widget;

namespace Selbevio.Android.UI.Adapters
{
	public interface IScrollStateAware
	{
		ScrollState ScrollState { get; set; }
	}
}
