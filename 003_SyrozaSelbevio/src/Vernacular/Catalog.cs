using System;
using System.Globalization;

namespace Vernacular
{
    /// <summary>
    /// Translation catalog every user-facing string goes through. The English text is the key.
    /// A platform catalog (set as Implementation) supplies translations; with none set, or for a
    /// text it lacks, the English text is returned.
    /// </summary>
    public class Catalog
    {
        static readonly Catalog english = new Catalog ();

        public static Catalog Implementation { get; set; }

        /// <summary>
        /// Applied to every text the catalog returns, e.g. to put in brand names.
        /// </summary>
        public Func<string, string> MessageFilter { get; set; }

        static Catalog Current {
            get { return Implementation ?? english; }
        }

        string Filter (string message)
        {
            return MessageFilter == null || message == null ? message : MessageFilter (message);
        }

        protected virtual string CoreGetString (string message)
        {
            return message;
        }

        protected virtual string CoreGetPluralString (string singularMessage, string pluralMessage, int n)
        {
            return n == 1 ? singularMessage : pluralMessage;
        }

        /// <summary>
        /// One English text whose translation may differ by the gender of the person it is about.
        /// </summary>
        protected virtual string CoreGetGenderString (LanguageGender gender, string message)
        {
            return message;
        }

        public static string GetString (string message, string comment = null)
        {
            var catalog = Current;
            return catalog.Filter (catalog.CoreGetString (message));
        }

        public static string GetPluralString (string singularMessage, string pluralMessage, int n, string comment = null)
        {
            var catalog = Current;
            return catalog.Filter (catalog.CoreGetPluralString (singularMessage, pluralMessage, n));
        }

        public static string GetGenderString (LanguageGender gender, string message, string comment = null)
        {
            var catalog = Current;
            return catalog.Filter (catalog.CoreGetGenderString (gender, message));
        }

        public static string GetGenderString (ILanguageGenderProvider provider, string message, string comment = null)
        {
            return GetGenderString (provider.LanguageGender, message, comment);
        }

        /// <summary>
        /// Picks the English form by gender (Neutral and Unspecified take the neutral form), then
        /// translates that text.
        /// </summary>
        public static string GetGenderString (LanguageGender gender, string masculineMessage,
            string feminineMessage, string neutralMessage, string comment = null)
        {
            switch (gender) {
            case LanguageGender.Masculine:
                return GetString (masculineMessage, comment);
            case LanguageGender.Feminine:
                return GetString (feminineMessage, comment);
            default:
                return GetString (neutralMessage, comment);
            }
        }

        public static string GetGenderString (ILanguageGenderProvider provider, string masculineMessage,
            string feminineMessage, string neutralMessage, string comment = null)
        {
            return GetGenderString (provider.LanguageGender, masculineMessage, feminineMessage, neutralMessage, comment);
        }

        /// <summary>
        /// String.Format in the current culture; callers format the text the catalog returned.
        /// </summary>
        public static string Format (string format, params object [] args)
        {
            return String.Format (CultureInfo.CurrentCulture, format, args);
        }
    }
}
