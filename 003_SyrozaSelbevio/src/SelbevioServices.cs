using Hyena;
using Hyena.Net.OAuth;

using Syroza.Settings;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Local.Sqlite;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Util;

namespace Syroza.Selbevio
{
	public class SelbevioServices : Services
	{
		public readonly IDatabaseTrimMonitor DatabaseTrimMonitor;

		public SelbevioServices (ISettings settings, OAuthWebService webService, IDatabaseTrimMonitor trimMonitor) : base (settings, webService)
		{
			DatabaseTrimMonitor = trimMonitor;
		}

		/// <summary>
		/// The getter yields null rather than throwing when the stored implementation is not a
		/// SelbevioServices.
		/// </summary>
		public new static SelbevioServices Implementation {
			get { return Services.Implementation as SelbevioServices; }
			set { Services.Implementation = value; }
		}

		/// <summary>
		/// Null when the shared web service is some other type.
		/// </summary>
		public new static SelbevioService WebService {
			get { return Services.WebService as SelbevioService; }
		}
	}
}
