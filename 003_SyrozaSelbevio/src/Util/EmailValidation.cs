/*
 * Checks an address against a fixed regular expression; null returns false instead of throwing.
 */
using System.Text.RegularExpressions;

namespace Syroza.Selbevio.Util
{
	public static class EmailValidation
	{
		public static bool IsValid(string email)
		{
			const string EMAIL_PATTERN = @"^([a-zA-Z0-9_\.\-\+])+\@(([a-zA-Z0-9\-])+\.)+([a-zA-Z0-9]{2,4})+$";

			return email != null && new Regex(EMAIL_PATTERN).IsMatch(email);
		}
	}
}
