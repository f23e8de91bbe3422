/*
 * Declares a two-value state, NotLoading or Loading, and nothing else.
 */
namespace Selbevio.Android.Fragments
{
	internal enum LoadingFlipperState
	{
		NotLoading,
		Loading
	}
}
