using Hyena.Json;

using Syroza.Data;

namespace Syroza.Selbevio.Data
{
	/// <summary>
	/// A station seeded by an artist.
	/// </summary>
	public class ArtistStation : Station
	{
		public ArtistStation (ObjectKey key) : base (key)
		{
		}

		public ArtistStation (JsonObject data) : base (data)
		{
		}
	}
}
