/*
 * Source subclass with no fields of its own; its reflection table is a lazily made copy of
 * Source.ObjectModelProperties with no added entries, so it describes exactly the base properties.
 */
using System.Collections.Generic;
using Hyena.Json;
using Syroza.Data;

namespace Syroza.Selbevio.Data
{
    public class LimitedDownloads : Source
    {
        #region Private Fields

        static Dictionary<string, ObjectModelReflectionProperty> object_model_properties;

        #endregion

        #region Constructors

        public LimitedDownloads(ObjectKey key) : base(key) { }
        public LimitedDownloads(JsonObject data) : base(data) { }

        #endregion

        #region Public Properties

        public new static Dictionary<string, ObjectModelReflectionProperty> ObjectModelProperties
        {
            get
            {
                // Built once on first access and cached in the static field shared by all
                // instances.
                return object_model_properties ?? (object_model_properties = new Dictionary<string, ObjectModelReflectionProperty>(Source.ObjectModelProperties));
            }
        }

        #endregion
    }
}
