using System;
using System.Collections.Generic;

namespace Hyena.Json
{
	/// <summary>
	/// A JSON array. ToString writes it back as JSON text.
	/// </summary>
	public class JsonArray : List<object>, IJsonCollection
	{
		public JsonArray ()
		{
		}

		public JsonArray (IEnumerable<object> items) : base (items)
		{
		}

		public static JsonArray FromString (string json)
		{
			return Deserializer.Deserialize<JsonArray> (json);
		}

		public override string ToString ()
		{
			return Serializer.Serialize (this);
		}

		public void Dump ()
		{
			Dump (1);
		}

		public void Dump (int level)
		{
			Console.WriteLine (Serializer.Serialize (this, level));
		}
	}
}
