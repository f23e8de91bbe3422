using Hyena.Json;

using Syroza.Data;

namespace Syroza.Selbevio.Data
{
	/// <summary>
	/// A station seeded by a playlist.
	/// </summary>
	public class PlaylistStation : Station
	{
		public PlaylistStation (ObjectKey key) : base (key)
		{
		}

		public PlaylistStation (JsonObject data) : base (data)
		{
		}
	}
}
