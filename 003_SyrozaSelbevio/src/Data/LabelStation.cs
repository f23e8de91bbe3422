using Hyena.Json;

using Syroza.Data;

namespace Syroza.Selbevio.Data
{
	/// <summary>
	/// A station built from a label's catalogue.
	/// </summary>
	public class LabelStation : Station
	{
		public LabelStation (ObjectKey key) : base (key)
		{
		}

		public LabelStation (JsonObject data) : base (data)
		{
		}
	}
}
