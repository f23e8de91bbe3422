/*
 * Reduces an extended SQLite result code to its primary code by keeping only the low eight bits.
 */
namespace Sqlite
{
	public static class ExtendedResult
	{
		public static Result ToBaseResult (this Result extendedResult)
		{
			return extendedResult & (Result)0xff;
		}
	}
}
