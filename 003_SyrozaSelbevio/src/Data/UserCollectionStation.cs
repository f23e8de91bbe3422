using Hyena.Json;

using Syroza.Data;

namespace Syroza.Selbevio.Data
{
	/// <summary>
	/// A station drawn from a user's collection.
	/// </summary>
	public class UserCollectionStation : Station
	{
		public UserCollectionStation (ObjectKey key) : base (key)
		{
		}

		public UserCollectionStation (JsonObject data) : base (data)
		{
		}
	}
}
