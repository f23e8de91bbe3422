/*
 * Two header display modes, offline or online, and nothing more.
 */
namespace Selbevio.Android.UI.ActionBar
{
	internal enum HeaderViewMode
	{
		Offline,
		Online,
	}
}
