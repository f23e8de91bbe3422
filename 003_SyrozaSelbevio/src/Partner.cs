/*
 * Holds the brand's fixed identity strings and web addresses, and picks a per-user support address
 * and social account handle from language and region tables, with generic fallbacks.
 */
using System;
using System.Collections.Generic;


namespace Syroza.Selbevio
{
	public static class Partner
	{
		public const string Id = "Selbevio";
		public const string Brand = "Selbevio";

		public static readonly Uri BaseUri = new Uri ("http://www.selbevio.example");
		public static readonly Uri HelpUri = new Uri ("http://help.selbevio.example");

		public const string ProductName = "Selbevio";
		public const string CompanyName = "Selbevio, Inc";
		public const string DisplayDomainName = "Selbevio.example";

		public static string SupportEmail {
			get {
				string email;
				// Languages missing from the table, such as English, get the default address.
				if (support_addresses.TryGetValue (Session.CurrentLanguage, out email))
					return email;

				return "help@selbevio.example";
			}
		}

		public const string UserAgentIdentifier = null;
		/// <summary>
		/// The text is looked up for translation once, when the type is first initialized.
		/// </summary>
		public static readonly string CopyrightMessage = Vernacular.Catalog.GetString ("Copyright © 2015 Selbevio, Inc.");

		public const string MailingAddress = "Selbevio, Inc. P.O. Box 000, Example City, EX 00000";

		/// <summary>
		/// Keys are lowercase language codes; "nb" and "no" map to the same address.
		/// </summary>
		static Dictionary<string, string> support_addresses = new Dictionary<string, string> {
			{ "de", "hilfe@selbevio.example" },
			{ "es", "soporte@selbevio.example" },
			{ "fi", "asiakaspalvelu@selbevio.example" },
			{ "fr", "assistance@selbevio.example" },
			{ "nb", "hjelp@selbevio.example" },
			{ "no", "hjelp@selbevio.example" },
			{ "pt", "suporte@selbevio.example" },
		};

		/// <summary>
		/// Keys are uppercase region codes matched exactly against the user's stream region, so a
		/// lowercase region misses and gets the default handle.
		/// </summary>
		static Dictionary<string, string> twitter_accounts = new Dictionary<string, string> {
			{ "BR", "@SelbevioBR" },
			{ "AU", "@SelbevioAU" },
			{ "DE", "@SelbevioDE" },
			{ "GB", "@SelbevioUK" },
			{ "MX", "@SelbevioMX" },
			{ "CA", "@SelbevioCA" },
		};

		public static string GetTwitterAccount (Syroza.Selbevio.Data.User user)
		{
			string account;
			// A null user or region falls back to the generic handle.
			if (user != null && user.StreamRegion != null && twitter_accounts.TryGetValue (user.StreamRegion, out account))
				return account;

			return "@Selbevio";
		}

		public const string PlusUpsellName = "Select";

		/// <summary>
		/// Example: "[product_name] by [company_name]" becomes the product name, "by", then the
		/// company name; text without placeholders is returned unchanged.
		/// </summary>
		public static string GetBrandedString (string str)
		{
			return str
				.Replace ("[product_name]", ProductName)
				.Replace ("[company_name]", CompanyName)
				.Replace ("[website_url]", DisplayDomainName)
				.Replace ("[plus_upsell_name]", PlusUpsellName);
		}

		/// <summary>
		/// A relative path is resolved against BaseUri, while an absolute string replaces the base
		/// entirely.
		/// </summary>
		public static Uri GetUri (string relativeUri)
		{
			return new Uri (BaseUri, relativeUri);
		}
	}
}
