using Hyena.Json;

using Syroza.Data;

namespace Syroza.Selbevio.Data
{
	/// <summary>
	/// A station seeded by a song.
	/// </summary>
	public class SongStation : Station
	{
		public SongStation (ObjectKey key) : base (key)
		{
		}

		public SongStation (JsonObject data) : base (data)
		{
		}
	}
}
