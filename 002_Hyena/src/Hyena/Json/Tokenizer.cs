/*
 * Turns JSON text into tokens one Scan call at a time. Whitespace is skipped, then the first
 * character picks punctuation, a literal checked by Expect, a string via ScanString or a number
 * via ScanNumber. Every character passes through Read, which keeps the line and column that Error
 * puts in its messages. Running out inside a token raises a FormatException; only running out
 * between tokens gives null.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Hyena.Json
{
	public class Token
	{
		/// <summary>
		/// Value stays null for punctuation tokens and for the null literal.
		/// </summary>
		public Token (TokenType type, object value = null)
		{
			Type = type;
			Value = value;
		}

		public TokenType Type { get; private set; }
		public object Value { get; private set; }
	}

	/// <summary>
	/// Splits JSON text into tokens. Integers come back as int, or long when they do not fit;
	/// other numbers as double.
	/// </summary>
	public class Tokenizer
	{
		readonly TextReader reader;
		int line = 1;
		int column;

		public Tokenizer (TextReader reader)
		{
			this.reader = reader;
		}

		public Tokenizer (string input) : this (new StringReader (input))
		{
		}

		int Peek ()
		{
			return reader.Peek ();
		}

		char Read ()
		{
			int c = reader.Read ();
			if (c < 0) {
				throw Error ("Unexpected end of input");
			}
			if (c == '\n') {
				line++;
				column = 0;
			} else {
				column++;
			}
			return (char)c;
		}

		/// <summary>
		/// Returns the exception instead of throwing it, so each caller writes throw Error (...)
		/// itself; the position given is that of the last character read.
		/// </summary>
		public Exception Error (string message)
		{
			return new FormatException (String.Format ("{0} at line {1}, column {2}", message, line, column));
		}

		/// <summary>
		/// Returns null at the end of the input.
		/// </summary>
		public Token Scan ()
		{
			while (Peek () >= 0 && Char.IsWhiteSpace ((char)Peek ())) {
				Read ();
			}

			if (Peek () < 0) {
				return null;
			}

			char c = Read ();
			switch (c) {
			case '{': return new Token (TokenType.ObjectStart);
			case '}': return new Token (TokenType.ObjectFinish);
			case '[': return new Token (TokenType.ArrayStart);
			case ']': return new Token (TokenType.ArrayFinish);
			case ',': return new Token (TokenType.Comma);
			case ':': return new Token (TokenType.Colon);
			case '"': return new Token (TokenType.String, ScanString ());
			// Only the first letter is matched here and Expect reads the rest, so "trux" fails as
			// an invalid literal and "tru" at the end fails as end of input.
			case 't': Expect ("rue"); return new Token (TokenType.Boolean, true);
			case 'f': Expect ("alse"); return new Token (TokenType.Boolean, false);
			case 'n': Expect ("ull"); return new Token (TokenType.Null);
			}

			if (c == '-' || Char.IsDigit (c)) {
				return ScanNumber (c);
			}

			throw Error (String.Format ("Unexpected character '{0}'", c));
		}

		void Expect (string rest)
		{
			foreach (char e in rest) {
				if (Read () != e) {
					throw Error ("Invalid literal");
				}
			}
		}

		Token ScanNumber (char first)
		{
			var builder = new StringBuilder ();
			builder.Append (first);
			bool is_integer = true;
			while (Peek () >= 0) {
				char c = (char)Peek ();
				if (Char.IsDigit (c)) {
				} else if (c == '.' || c == 'e' || c == 'E' || c == '+' || c == '-') {
					is_integer = false;
				} else {
					break;
				}
				builder.Append (Read ());
			}

			string text = builder.ToString ();
			// Int32 is tried before Int64, so "12345678901" overflows int and becomes a long; a
			// value too big even for long falls through to Double parsing.
			if (is_integer) {
				int i;
				long l;
				if (Int32.TryParse (text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out i)) {
					return new Token (TokenType.Integer, i);
				} else if (Int64.TryParse (text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out l)) {
					return new Token (TokenType.Integer, l);
				}
			}

			double d;
			// A lone "-" or text like "1-2" reaches here and fails, since signs are gathered
			// anywhere in the number.
			if (!Double.TryParse (text, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) {
				throw Error (String.Format ("Invalid number '{0}'", text));
			}
			return new Token (TokenType.Number, d);
		}

		string ScanString ()
		{
			var builder = new StringBuilder ();
			while (true) {
				char c = Read ();
				if (c == '"') {
					return builder.ToString ();
				} else if (c != '\\') {
					builder.Append (c);
					continue;
				}

				c = Read ();
				switch (c) {
				case '"': case '\\': case '/': builder.Append (c); break;
				case 'b': builder.Append ('\b'); break;
				case 'f': builder.Append ('\f'); break;
				case 'n': builder.Append ('\n'); break;
				case 'r': builder.Append ('\r'); break;
				case 't': builder.Append ('\t'); break;
				case 'u':
					var hex = new char [4];
					for (int i = 0; i < 4; i++) {
						hex[i] = Read ();
					}
					int code;
					if (!Int32.TryParse (new string (hex), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code)) {
						throw Error ("Invalid \\u escape");
					}
					builder.Append ((char)code);
					break;
				default:
					throw Error (String.Format ("Invalid escape '\\{0}'", c));
				}
			}
		}
	}
}
