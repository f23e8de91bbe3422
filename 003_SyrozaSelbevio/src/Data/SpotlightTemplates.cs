/*
 * Compile-time string names of spotlight layout templates, grouped in a struct with no instance
 * fields.
 */
namespace Syroza.Selbevio.Data {
    public struct SpotlightTemplates {
        public const string SINGLET = "singlet";
        public const string PALATE_CLEANSER = "palate_cleanser";
        public const string THREE_UP = "three_up";
        public const string CAROUSEL = "carousel";
        public const string EDUCATION = "education";
        public const string CUSTOM = "custom";
        public const string PROMPT_SINGLET = "prompt_singlet";
    }
}
