using Hyena.Json;

using Syroza.Data;

namespace Syroza.Selbevio.Data
{
	/// <summary>
	/// A station of what one user has in heavy rotation.
	/// </summary>
	public class HeavyRotationUserStation : Station
	{
		public HeavyRotationUserStation (ObjectKey key) : base (key)
		{
		}

		public HeavyRotationUserStation (JsonObject data) : base (data)
		{
		}
	}
}
