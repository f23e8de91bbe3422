/*
 * Property attribute carrying the name a property is serialized under; CopyTo is virtual, and the
 * base version copies only that name.
 */
using System;

namespace Syroza.Selbevio.Data {
    [AttributeUsage (AttributeTargets.Property)]
    public class SelbevioSerializableAttribute : Attribute
    {
        public SelbevioSerializableAttribute (string fieldName)
        {
            FieldName = fieldName;
        }

        public string FieldName { get; set; }

        /// <summary>
        /// Overwrites dest's FieldName; dest must not be null.
        /// </summary>
        public virtual void CopyTo (SelbevioSerializableAttribute dest)
        {
            dest.FieldName = FieldName;
        }
    }
}
