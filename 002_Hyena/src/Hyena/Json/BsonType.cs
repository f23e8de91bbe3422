/*
 * Maps BSON element type names to one-byte codes. The byte base type keeps every member within one
 * byte.
 */
using System;

namespace Hyena.Json
{
	public enum BsonType : byte
	{
		Double          = 1,
		String          = 2,
		Document        = 3,
		Array           = 4,
		Binary          = 5,
		ObjectId        = 7,
		Boolean         = 8,
		DateTime        = 9,
		Null            = 10,
		RegEx           = 11,
		Code            = 13,
		Symbol          = 14,
		CodeWithScope   = 15,
		Int32           = 16,
		TimeStamp       = 17,
		Int64           = 18,
		/// <summary>
		/// Values do not follow declaration order here: MinKey is 255 and MaxKey is 127.
		/// </summary>
		MinKey          = 255,
		MaxKey          = 127
	}
}
