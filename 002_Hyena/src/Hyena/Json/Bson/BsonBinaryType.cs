/*
 * Names BSON binary subtype codes as byte values; the values are not contiguous.
 */
namespace Hyena.Json.Bson
{
	public enum BsonBinaryType : byte
	{
		Generic         = 0,
		Function        = 1,
		Uuid            = 3,
		Md5             = 5,
		UserDefined     = 128
	}
}
