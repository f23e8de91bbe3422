using Hyena.Json;

using Syroza.Data;

namespace Syroza.Selbevio.Data
{
	/// <summary>
	/// A station of an artist's most played songs.
	/// </summary>
	public class ArtistTopSongsStation : Station
	{
		public ArtistTopSongsStation (ObjectKey key) : base (key)
		{
		}

		public ArtistTopSongsStation (JsonObject data) : base (data)
		{
		}
	}
}
