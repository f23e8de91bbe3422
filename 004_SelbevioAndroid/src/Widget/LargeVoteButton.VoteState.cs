/*
 * Four vote states: none, favorite, ban or skip.
 */
namespace Selbevio.Android.Widget
{
	public enum VoteState
	{
		None,
		Favorite,
		Ban,
		Skip,
	}
}
