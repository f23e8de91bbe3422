/*
 * Checks the JSON reader on escapes, number types, nesting and null; the typed getters with their
 * conversions and fallbacks; and the writer's exact output. It also checks that malformed text
 * throws FormatException.
 */
using System;

using Hyena.Json;
using Xunit;

namespace Selbevio.Tests
{
	public class JsonTests
	{
		[Fact]
		public void ReadsEscapesNumbersNestingAndNull ()
		{
			var json = JsonObject.FromString (@"{""s"":""a\""b\\c\n\u00e9\/"",""i"":-12,""l"":5000000000,""d"":1.5e2,
				""t"":true,""n"":null,""o"":{""a"":[1,""x"",{""b"":false}]}}");

			Assert.Equal ("a\"b\\c\né/", json["s"]);
			Assert.Equal (-12, json["i"]);
			// 5000000000 is out of int range and comes back as long, while -12 stays int.
			Assert.Equal (5000000000L, json["l"]);
			// 1.5e2 reads as the double 150.
			Assert.Equal (150.0, json["d"]);
			Assert.Equal (true, json["t"]);
			Assert.Null (json["n"]);
			var array = json.GetValueOrDefault<JsonObject> ("o").GetValueOrDefault<JsonArray> ("a");
			Assert.Equal (3, array.Count);
			Assert.False (((JsonObject)array[2]).GetValueOrDefault<bool> ("b"));
		}

		[Fact]
		public void TypedGettersConvertAndFallBack ()
		{
			var json = JsonObject.FromString (@"{""i"":7,""d"":2.0,""when"":""2015-03-01T12:30:00Z"",""secs"":60}");

			Assert.Equal (7L, json.GetValueOrDefault<long> ("i"));
			// The double 2.0 converts to the int 2.
			Assert.Equal (2, json.GetValueOrDefault<int> ("d"));
			Assert.Null (json.GetValueOrDefault<string> ("missing"));
			// Keys are tried in order; when none is present the fallback 9 is returned, and in the
			// next line "i" supplies 7.
			Assert.Equal (9, json.GetValueOrFallback (9, "missing", "other"));
			Assert.Equal (7, json.GetValueOrFallback (9, "missing", "i"));
			Assert.Equal (new DateTime (2015, 3, 1, 12, 30, 0, DateTimeKind.Utc), json.GetDateTime ("when"));
			// A number is taken as seconds since the Unix epoch, so 60 gives 00:01:00 on 1 January
			// 1970 UTC.
			Assert.Equal (new DateTime (1970, 1, 1, 0, 1, 0, DateTimeKind.Utc), json.GetDateTime ("secs"));
		}

		[Fact]
		public void WritesJsonThatReadsBack ()
		{
			var json = new JsonObject {
				{ "s", "q\"uote\\ \t\u0001" },
				{ "n", null },
				{ "num", 3.25 },
				{ "list", new JsonArray (new object [] { 1, "two", new JsonObject { { "k", false } } }) }
			};

			var text = json.ToString ();
			Assert.Equal (@"{""s"":""q\""uote\\ \t\u0001"",""n"":null,""num"":3.25,""list"":[1,""two"",{""k"":false}]}", text);
			Assert.Equal (text, JsonObject.FromString (text).ToString ());
		}

		[Theory]
		[InlineData (@"{""a"":1")]
		[InlineData (@"{""a"" 1}")]
		[InlineData (@"[1,]")]
		[InlineData (@"{""a"":tru}")]
		[InlineData (@"{""a"":1} x")]
		[InlineData (@"""unterminated")]
		public void MalformedInputThrows (string input)
		{
			// The cases are a missing closing brace, a missing colon, a trailing comma, a
			// misspelled literal, trailing text and an unterminated string.
			Assert.Throws<FormatException> (() => new Deserializer (input).Deserialize ());
		}
	}
}
