/*
 * Gives each JSON token kind its own bit, so one value can hold a set of expected kinds and a
 * token can be tested against it with a bitwise AND.
 */
using System;

namespace Hyena.Json
{
	[Flags]
	public enum TokenType
	{
		None            = 0,
		
		ObjectStart     = 1 << 0,
		ObjectFinish    = 1 << 1,

		ArrayStart      = 1 << 2,
		ArrayFinish     = 1 << 3,

		Boolean         = 1 << 4,
		String          = 1 << 5,
		Null            = 1 << 6,
		Number          = 1 << 7,
		Integer         = 1 << 8,

		Comma           = 1 << 9,
		Colon           = 1 << 10,

		/// <summary>
		/// These are unions of the single bits above: Value &amp; Integer is nonzero, while Value
		/// &amp; Comma is zero.
		/// </summary>
		Literal         = String | Boolean | Null | Number | Integer,
		Value           = Literal | ObjectStart | ArrayStart
	}
}
