using System.Text;

namespace Syroza.Crypto
{
	/// <summary>
	/// 64-bit FNV-1a hash of the UTF-8 text, as 16 hex digits.
	/// </summary>
	public static class Fnv
	{
		const ulong OffsetBasis = 14695981039346656037;
		const ulong Prime = 1099511628211;

		public static string GetHashString (string value)
		{
			ulong hash = OffsetBasis;
			foreach (byte b in Encoding.UTF8.GetBytes (value)) {
				hash ^= b;
				hash *= Prime;
			}
			return hash.ToString ("x16");
		}
	}
}
