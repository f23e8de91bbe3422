namespace Hyena.Json.Bson
{
	/// <summary>
	/// One element of a BSON document. A nested document or array has a list of elements as its
	/// value (an array's elements are named "0", "1", …).
	/// </summary>
	public class BsonElement
	{
		public BsonElement (BsonType type, string name, object value)
		{
			Type = type;
			Name = name;
			Value = value;
		}

		public BsonType Type { get; private set; }
		public string Name { get; private set; }
		public object Value { get; private set; }
	}
}
