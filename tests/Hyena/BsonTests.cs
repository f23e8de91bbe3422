/*
 * Checks the BSON serializer by writing values into a MemoryStream and reading them back, once
 * through BsonObject and once as the flat element list that Deserialize yields. Nested documents
 * come back as JsonObject and arrays as JsonArray.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Hyena.Json;
using Hyena.Json.Bson;
using Xunit;

namespace Selbevio.Tests
{
	public class BsonTests
	{
		[Fact]
		public void DocumentRoundTrips ()
		{
			var when = new DateTime (2016, 5, 4, 3, 2, 1, DateTimeKind.Utc);
			var document = new Dictionary<string, object> {
				{ "s", "héllo" }, { "i", 42 }, { "l", 1L << 40 }, { "d", 0.5 }, { "b", true }, { "n", null },
				{ "bytes", new byte [] { 1, 2, 3 } }, { "when", when },
				{ "nested", new Dictionary<string, object> { { "x", "y" } } },
				{ "array", new object [] { "a", 2 } }
			};

			var stream = new MemoryStream ();
			new BsonSerializer ().Serialize (document, new BinaryWriter (stream));
			// The reader starts at the current position, which after serializing is the end of the
			// stream.
			stream.Position = 0;
			var read = new BsonObject<BsonSerializer> (new BinaryReader (stream));

			// A BSON document starts with a 32-bit length of the whole document, so for one
			// top-level document it must equal the stream length.
			Assert.Equal (stream.Length, BitConverter.ToInt32 (stream.ToArray (), 0));
			Assert.Equal ("héllo", read["s"]);
			// Assert.Equal compares boxed objects here, so the types must match: 42 has to come
			// back as int and 1L << 40 (1099511627776) as long.
			Assert.Equal (42, read["i"]);
			Assert.Equal (1L << 40, read["l"]);
			Assert.Equal (0.5, read["d"]);
			Assert.Equal (true, read["b"]);
			Assert.Null (read["n"]);
			Assert.Equal (new byte [] { 1, 2, 3 }, read["bytes"]);
			Assert.Equal (when, read["when"]);
			Assert.Equal ("y", ((JsonObject)read["nested"])["x"]);
			Assert.Equal (new object [] { "a", 2 }, ((JsonArray)read["array"]).ToArray ());
		}

		[Fact]
		public void ElementsComeInOrderWithNestedElementLists ()
		{
			var stream = new MemoryStream ();
			// Each row of the two-dimensional array is one name/value pair, written in row order;
			// the string array becomes a nested list.
			new BsonSerializer ().Serialize (new object [,] { { "first", 1 }, { "list", new [] { "p", "q" } } }, new BinaryWriter (stream));
			stream.Position = 0;

			var elements = new BsonSerializer ().Deserialize (new BinaryReader (stream)).ToList ();
			Assert.Equal (new [] { "first", "list" }, elements.Select (e => e.Name));
			// The nested list's elements are named by their decimal index, "0" and "1", as BSON
			// encodes arrays.
			var items = (IEnumerable<BsonElement>)elements[1].Value;
			Assert.Equal (new [] { "0", "1" }, items.Select (e => e.Name));
			Assert.Equal (new object [] { "p", "q" }, items.Select (e => e.Value));
		}
	}
}
