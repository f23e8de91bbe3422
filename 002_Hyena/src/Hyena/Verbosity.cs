/*
 * A two-level verbosity switch: None is 0 and All is 1.
 */
namespace Hyena
{
	public enum Verbosity
	{
		None,
		All
	}
}
