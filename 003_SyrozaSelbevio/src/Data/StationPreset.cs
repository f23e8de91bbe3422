using System;

using Hyena.Json;

namespace Syroza.Selbevio.Data
{
	/// <summary>
	/// One entry of a station's "availablePresets", kept as its JSON so it can be stored back as is.
	/// A preset without "enabled" counts as enabled; one without "disabledForDMCA" as not blocked.
	/// </summary>
	public class StationPreset : JsonObject
	{
		public StationPreset (JsonObject json) : base (json)
		{
		}

		public string Name {
			get { return GetValueOrDefault<string> ("name"); }
		}

		public bool Enabled {
			get { return GetValueOrFallback<bool> (true, "enabled"); }
		}

		public bool DisabledForDMCA {
			get { return GetValueOrDefault<bool> ("disabledForDMCA"); }
		}
	}
}
