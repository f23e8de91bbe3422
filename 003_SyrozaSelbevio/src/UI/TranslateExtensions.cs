using System;

namespace Syroza.Selbevio.UI
{
	public static class TranslateExtensions
	{
		/// <summary>
		/// The text translated through the catalog, like Vernacular.Catalog.GetString.
		/// </summary>
		public static string Translate (this string message, string comment = null)
		{
			return Vernacular.Catalog.GetString (message, comment);
		}
	}
}
