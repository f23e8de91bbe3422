/*
 * Lets a nested adapter view receive the width of its parent.
 */
namespace Selbevio.Android.UI
{
	public interface INestedAdapterView
	{
		void SetParentWidth (int width);
	}
}
