/*
 * Property-only attribute that adds nothing beyond passing its field name to
 * SelbevioSerializableAttribute.
 */
using System;

namespace Syroza.Selbevio.Data {
    [AttributeUsage (AttributeTargets.Property)]
    public class SelbevioFieldAttribute : SelbevioSerializableAttribute
    {
        public SelbevioFieldAttribute (string fieldName) : base (fieldName)
        {
        }
    }
}
