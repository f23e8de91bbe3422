/*
 * Three transition kinds: none, slide up, or in from the right.
 */
using Android.App;

namespace Selbevio.Android.UI
{
	internal enum TransitionType
	{
		None,
		SlideUp,
		InFromRight,
	}

}
