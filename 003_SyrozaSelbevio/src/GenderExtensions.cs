/*
 * Maps Gender to a one-letter code: Female gives "f", Male gives "m", and Unspecified or any other
 * value gives an empty string.
 */
using Syroza.Selbevio.Data;

public static class GenderExtensions
{
	public static string ToTritonSimpleString(this Gender gender)
	{
		string result = string.Empty;
		switch (gender)
		{
			case Gender.Female:
				result = "f";
				break;
			case Gender.Male:
				result = "m";
				break;
			case Gender.Unspecified:
				result = string.Empty;
				break;
			default:
				result = string.Empty;
				break;
		}
		return result;
	}
}
