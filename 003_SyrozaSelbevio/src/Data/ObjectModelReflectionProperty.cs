using System;

namespace Syroza.Selbevio.Data
{
    /// <summary>
    /// Describes one model property: how to read and write it and which server field it maps to.
    /// </summary>
    public class ObjectModelReflectionProperty
    {
        public ObjectModelReflectionProperty(string name, Type declaringType, Type propertyType, Action<ObjectModel, object> setter = null, Func<ObjectModel, object> getter = null, string fieldName = null)
        {
            Name = name;
            DeclaringType = declaringType;
            PropertyType = propertyType;
            Setter = setter;
            Getter = getter;
            FieldName = fieldName;
        }

        // The name given to a property in Syroza-Core as parsed from the model JSON response. The name
        // can be identical to the actual name, but for deserialization it is the name that the model uses
        // to describe the property, not the name that serialization uses to discover all properties.
        public string Name { get; private set; }

        // The name directly from the JSON response in the server, raw and unperturbed. Not all properties on
        // a given model will have fields listed from the server, in which case this will be null.
        public string FieldName { get; private set; }

        /// <summary>
        /// True only when the property has a server field name; only these are saved to files.
        /// </summary>
        public bool IsServerField { get { return FieldName != null; } }

        // The most-derived type in the inheritance hierarchy that contains this property.
        public Type DeclaringType { get; private set; }

        // The required type of the object to pass to the setters.
        public Type PropertyType { get; private set; }

        // Called to set the property on the model to the given type. If null, the property is not writable.
        public Action<ObjectModel, object> Setter { get; private set; }

        // Called to get the property of the type on the model. If null, the property is not readable.
        public Func<ObjectModel, object> Getter { get; private set; }

        public bool CanRead { get { return Getter != null; } }
        public bool CanWrite { get { return Setter != null; } }

        /// <summary>
        /// Throws if the property has no getter; check CanRead first.
        /// </summary>
        public object GetValue(ObjectModel model)
        {
            return Getter(model);
        }

        /// <summary>
        /// Throws if the property has no setter; check CanWrite first. The value must fit
        /// PropertyType.
        /// </summary>
        public void SetValue(ObjectModel model, object value)
        {
            Setter(model, value);
        }
    }
}
