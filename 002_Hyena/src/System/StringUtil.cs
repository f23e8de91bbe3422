/*
 * A static wrapper that forwards to string.IsNullOrWhiteSpace.
 */
namespace System
{
	public static class StringUtil
	{
		public static bool IsNullOrWhiteSpace (string value)
		{
			return string.IsNullOrWhiteSpace (value);
		}
	}
}
