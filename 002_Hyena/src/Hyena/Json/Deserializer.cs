using System;
using System.IO;
using System.Text;

namespace Hyena.Json
{
	/// <summary>
	/// Reads JSON text into JsonObject, JsonArray, string, int, long, double, bool or null.
	/// Malformed input throws FormatException.
	/// </summary>
	public class Deserializer
	{
		readonly Tokenizer tokenizer;

		public Deserializer (string input)
		{
			tokenizer = new Tokenizer (input);
		}

		/// <summary>
		/// The bytes are decoded as UTF-8.
		/// </summary>
		public Deserializer (byte [] utf8Input)
		{
			tokenizer = new Tokenizer (new StreamReader (new MemoryStream (utf8Input), Encoding.UTF8));
		}

		public static T Deserialize<T> (string input)
		{
			// Throws InvalidCastException when the value is not a T. Empty input gives null.
			return (T)new Deserializer (input).Deserialize ();
		}

		public object Deserialize ()
		{
			// Empty or whitespace-only input gives null rather than an error.
			var token = tokenizer.Scan ();
			if (token == null) {
				return null;
			}
			var value = ParseValue (token);
			// Exactly one value per input; anything after it, even a second value, is an error.
			if (tokenizer.Scan () != null) {
				throw tokenizer.Error ("Unexpected data after the value");
			}
			return value;
		}

		Token Next ()
		{
			var token = tokenizer.Scan ();
			if (token == null) {
				throw tokenizer.Error ("Unexpected end of input");
			}
			return token;
		}

		object ParseValue (Token token)
		{
			switch (token.Type) {
			case TokenType.ObjectStart:
				return ParseObject ();
			case TokenType.ArrayStart:
				return ParseArray ();
			case TokenType.String:
			case TokenType.Boolean:
			case TokenType.Null:
			case TokenType.Number:
			case TokenType.Integer:
				// Scalars keep the tokenizer's types: int, long, double, string, bool or null.
				return token.Value;
			}
			throw tokenizer.Error (String.Format ("Unexpected {0}", token.Type));
		}

		JsonObject ParseObject ()
		{
			var obj = new JsonObject ();
			var token = Next ();
			if (token.Type == TokenType.ObjectFinish) {
				return obj;
			}

			while (true) {
				if (token.Type != TokenType.String) {
					throw tokenizer.Error ("Expected a string key");
				} else if (Next ().Type != TokenType.Colon) {
					throw tokenizer.Error ("Expected ':'");
				}
				obj[(string)token.Value] = ParseValue (Next ());

				token = Next ();
				if (token.Type == TokenType.ObjectFinish) {
					return obj;
				} else if (token.Type != TokenType.Comma) {
					throw tokenizer.Error ("Expected ',' or '}'");
				}
				// A comma must be followed by another member, so {"a":1,} fails at the key check.
				token = Next ();
			}
		}

		JsonArray ParseArray ()
		{
			var array = new JsonArray ();
			var token = Next ();
			if (token.Type == TokenType.ArrayFinish) {
				return array;
			}

			while (true) {
				array.Add (ParseValue (token));

				token = Next ();
				if (token.Type == TokenType.ArrayFinish) {
					return array;
				} else if (token.Type != TokenType.Comma) {
					throw tokenizer.Error ("Expected ',' or ']'");
				}
				// A comma must be followed by another value, so [1,] fails in ParseValue on the
				// ']'.
				token = Next ();
			}
		}
	}
}
