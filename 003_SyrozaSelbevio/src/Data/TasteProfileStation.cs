using Hyena.Json;

using Syroza.Data;

namespace Syroza.Selbevio.Data
{
	/// <summary>
	/// A station drawn from the user's taste profile; the player can also build it offline from the downloads.
	/// </summary>
	public class TasteProfileStation : Station
	{
		public TasteProfileStation (ObjectKey key) : base (key)
		{
		}

		public TasteProfileStation (JsonObject data) : base (data)
		{
		}

		/// <summary>
		/// True when the player made it locally from the downloaded tracks rather than the server.
		/// </summary>
		public bool IsOfflineGenerated { get; set; }
	}
}
