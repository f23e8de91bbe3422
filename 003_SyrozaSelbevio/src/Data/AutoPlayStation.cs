using Hyena.Json;

using Syroza.Data;

namespace Syroza.Selbevio.Data
{
	/// <summary>
	/// The station that keeps playing after the queue ends.
	/// </summary>
	public class AutoPlayStation : Station
	{
		public AutoPlayStation (ObjectKey key) : base (key)
		{
		}

		public AutoPlayStation (JsonObject data) : base (data)
		{
		}
	}
}
