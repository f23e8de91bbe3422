/*
 * Supplies the grammatical gender to use for localized text.
 */
namespace Vernacular
{
    public interface ILanguageGenderProvider
    {
        LanguageGender LanguageGender { get; }
    }
}
