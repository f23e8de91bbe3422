using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using Android.Content.Res;
using Vernacular;

namespace Selbevio.Android
{
    /// <summary>
    /// The catalog backed by the app's string resources: a text's translation is the string
    /// resource named "Vernacular_P{plural order}_" plus the text with white space dropped and
    /// every other character that is not a letter or digit written as its decimal code.
    /// A text with no such resource stays in English.
    /// </summary>
    public class AndroidCatalog : Catalog
    {
        private readonly Resources resources;
        private readonly Dictionary<string, int> resource_ids = new Dictionary<string, int> ();

        public AndroidCatalog (Resources resources, Type resourceStringType)
        {
            this.resources = resources;
            foreach (var field in resourceStringType.GetFields (BindingFlags.Public | BindingFlags.Static)) {
                if (field.FieldType == typeof (int) && field.Name.StartsWith ("Vernacular_", StringComparison.Ordinal)) {
                    resource_ids [field.Name] = (int)field.GetValue (null);
                }
            }
        }

        private static string GetResourceName (string message, int pluralOrder)
        {
            var name = new StringBuilder ("Vernacular_P");
            name.Append (pluralOrder).Append ('_');
            foreach (var c in message) {
                if (Char.IsLetterOrDigit (c)) {
                    name.Append (c);
                } else if (!Char.IsWhiteSpace (c)) {
                    name.Append ((int)c);
                }
            }
            return name.ToString ();
        }

        private string GetResource (string message, int pluralOrder)
        {
            int id;
            if (message == null || !resource_ids.TryGetValue (GetResourceName (message, pluralOrder), out id)) {
                return null;
            }
            try {
                return resources.GetString (id);
            } catch (Resources.NotFoundException) {
                return null;
            }
        }

        protected override string CoreGetString (string message)
        {
            return GetResource (message, 0) ?? message;
        }

        protected override string CoreGetPluralString (string singularMessage, string pluralMessage, int n)
        {
            int order = n == 1 ? 0 : 1;
            return GetResource (singularMessage, order) ?? base.CoreGetPluralString (singularMessage, pluralMessage, n);
        }
    }
}
