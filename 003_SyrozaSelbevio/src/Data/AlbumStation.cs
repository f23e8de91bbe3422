using Hyena.Json;

using Syroza.Data;

namespace Syroza.Selbevio.Data
{
	/// <summary>
	/// A station seeded by an album.
	/// </summary>
	public class AlbumStation : Station
	{
		public AlbumStation (ObjectKey key) : base (key)
		{
		}

		public AlbumStation (JsonObject data) : base (data)
		{
		}
	}
}
