using Hyena.Json;

using Syroza.Data;

namespace Syroza.Selbevio.Data
{
	/// <summary>
	/// A station of what is in heavy rotation.
	/// </summary>
	public class HeavyRotationStation : Station
	{
		public HeavyRotationStation (ObjectKey key) : base (key)
		{
		}

		public HeavyRotationStation (JsonObject data) : base (data)
		{
		}
	}
}
