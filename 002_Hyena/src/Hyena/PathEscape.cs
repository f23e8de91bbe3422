using System.Text;

namespace Hyena
{
	public static class PathEscape
	{
		/// <summary>
		/// Makes any string (a URI, say) usable as one file name: every byte of its UTF-8 form
		/// other than a letter, digit, '-', '_' or '.' becomes %XX.
		/// </summary>
		public static string EscapeFilename (string name)
		{
			var builder = new StringBuilder ();
			foreach (byte b in Encoding.UTF8.GetBytes (name)) {
				if ((b >= 'a' && b <= 'z') || (b >= 'A' && b <= 'Z') || (b >= '0' && b <= '9') || b == '-' || b == '_' || b == '.') {
					builder.Append ((char)b);
				} else {
					builder.AppendFormat ("%{0:X2}", b);
				}
			}
			return builder.ToString ();
		}
	}
}
