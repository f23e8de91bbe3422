/*
 * Two carousel item sizes: matching the grid view, or large.
 */
using Android.Views;

namespace Selbevio.Android.UI
{
	public enum CarouselItemSize
	{
		MatchGridView,
		Large
	}
}
