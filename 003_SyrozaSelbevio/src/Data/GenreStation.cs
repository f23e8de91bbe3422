using Hyena.Json;

using Syroza.Data;

namespace Syroza.Selbevio.Data
{
	/// <summary>
	/// A station of a genre.
	/// </summary>
	public class GenreStation : Station
	{
		public GenreStation (ObjectKey key) : base (key)
		{
		}

		public GenreStation (JsonObject data) : base (data)
		{
		}
	}
}
