using System.Collections.Generic;
using System.IO;

namespace Hyena.Json.Bson
{
	/// <summary>
	/// A BSON document read whole into a JsonObject: nested documents become JsonObjects and arrays
	/// JsonArrays.
	/// </summary>
	public class BsonObject<TSerializer> : JsonObject where TSerializer : BsonSerializer, new()
	{
		public BsonObject (BinaryReader reader)
		{
			// Deserialize reads lazily, so every element must be read before the serializer is
			// disposed.
			using (var serializer = new TSerializer ()) {
				foreach (var element in serializer.Deserialize (reader)) {
					this[element.Name] = ToJson (element);
				}
			}
		}

		static object ToJson (BsonElement element)
		{
			// Arrays and documents arrive as lists of elements. For arrays, the element names are
			// dropped and only their order is kept.
			var elements = element.Value as IEnumerable<BsonElement>;
			if (element.Type == BsonType.Array) {
				var array = new JsonArray ();
				foreach (var item in elements) {
					array.Add (ToJson (item));
				}
				return array;
			} else if (element.Type == BsonType.Document) {
				var obj = new JsonObject ();
				foreach (var item in elements) {
					obj[item.Name] = ToJson (item);
				}
				return obj;
			}
			return element.Value;
		}
	}
}
