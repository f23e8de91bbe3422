/*
 * Lets a type report how many bytes it occupies, as a long.
 */
namespace Hyena.Collections
{
	public interface IByteSizeAware
	{
		long SizeInBytes { get; }
	}
}
