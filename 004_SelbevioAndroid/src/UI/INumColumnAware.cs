/*
 * Exposes a read-only column count for column-based layouts.
 */
namespace Selbevio.Android.UI
{
	public interface INumColumnAware
	{
		int NumColumns { get; }
	}
}
