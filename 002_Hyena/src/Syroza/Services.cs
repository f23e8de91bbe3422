using Hyena.Net.OAuth;

using Syroza.Settings;

namespace Syroza
{
	/// <summary>
	/// Service locator: the settings store and the web service of the running app.
	/// </summary>
	public class Services
	{
		readonly ISettings settings;
		readonly OAuthWebService web_service;

		public Services (ISettings settings, OAuthWebService webService)
		{
			this.settings = settings;
			this.web_service = webService;
		}

		public static Services Implementation { get; set; }

		public static ISettings Settings {
			get { return Implementation == null ? null : Implementation.settings; }
		}

		public static OAuthWebService WebService {
			get { return Implementation == null ? null : Implementation.web_service; }
		}
	}
}
