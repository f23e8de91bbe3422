/*
 * Grammatical genders for localization; Neutral is zero, the default.
 */
namespace Vernacular
{
    public enum LanguageGender
    {
        Neutral, Masculine, Feminine, Unspecified
    }
}
