/*
 * Writes an object model to a BSON stream as a document with type, key and data elements, and
 * reads such a document back into a populated model. The data element holds the model's non-null
 * serializable properties keyed by server field name, taken from ObjectModelReflection's cached
 * tables. Reading uses the same tables to route each element to its setter. Models nested among
 * property values are written in the same type, key and data shape through the WriteElement
 * override.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Hyena;
using Hyena.Json;
using Hyena.Json.Bson;

using Syroza.Data;
using Syroza.Selbevio.Data.Models;

namespace Syroza.Selbevio.Data
{
    public class ObjectModelSerializer : SelbevioBsonSerializer
    {
        private const string TAG = "ObjectModelSerializer";

        /// <summary>
        /// Properties whose getter returns null are left out, so on reading they are not set and
        /// keep whatever value the instance already has.
        /// </summary>
        private static IEnumerable<DictionaryEntry> EvaluatePropertiesForObject(ObjectModel selbevioObject)
        {
            return ObjectModelReflection.GetPropertiesForType(selbevioObject.GetType()).Values.Select(
                (prop) => { return new { prop = prop, value = prop.GetValue(selbevioObject) }; }
            ).Where(
                (a) => { return a.value != null; }
            ).Select(
                (a) => { return new DictionaryEntry(a.prop.FieldName, a.value); }
            );
        }

        public void Serialize(ObjectModel selbevioObject, string path)
        {
            using (var writer = new BinaryWriter(File.Open(path, FileMode.Create, FileAccess.ReadWrite)))
            {
                Serialize(selbevioObject, writer);
            }
        }

        public void Serialize(ObjectModel selbevioObject, BinaryWriter writer)
        {
            // Writer holds the stream only while this document is written and is reset to null
            // afterwards.
            Writer = writer;
            // Deserialize relies on the fixed order of type, key, then data; the throw after the
            // switch cannot be hit because only these three names are passed.
            WriteDocument(null, new[] { "type", "key", "data" }, (field) =>
            {
                switch ((string)field)
                {
                    case "type": return new DictionaryEntry(field, selbevioObject.Type);
                    case "key": return new DictionaryEntry(field, selbevioObject.ObjectKey);
                    case "data": return new DictionaryEntry(field, EvaluatePropertiesForObject(selbevioObject));
                }
                throw new Exception("Should not be reached");
            });
            Writer = null;
        }

        protected override void WriteElement(string name, object value)
        {
            // A model value is written as its own type, key and data elements, so nested models
            // keep their type and key instead of going to the base writer.
            if (value is ObjectModel)
            {
                var model = value as ObjectModel;
                WriteElement("type", model.Type);
                WriteElement("key", model.ObjectKey);
                WriteElement("data", EvaluatePropertiesForObject(model));
            }
            else
            {
                base.WriteElement(name, value);
            }
        }

        public ObjectModel Deserialize(string path)
        {
            return Deserialize(path, true);
        }

        public ObjectModel Deserialize(BinaryReader reader)
        {
            return Deserialize(reader, true);
        }

        public ObjectModel Deserialize(string path, bool useModelFactoryCache)
        {
            using (var reader = new BinaryReader(File.OpenRead(path)))
            {
                return Deserialize(reader, useModelFactoryCache);
            }
        }

        public ObjectModel Deserialize(BinaryReader reader, bool useModelFactoryCache)
        {
            var clrType = ObjectType.Empty;
            var key = ObjectKey.Empty;

            foreach (var element in base.Deserialize(reader))
            {
                switch (element.Name)
                {
                    case "type":
                        clrType = (ObjectType)element.Value;
                        break;
                    case "key":
                        key = (ObjectKey)element.Value;
                        break;
                    case "data":
                        // Reading stops at the first data element, and the type and key elements
                        // must already have been read by then; otherwise the stream is rejected.
                        if (clrType == ObjectType.Empty || (string)key == (string)ObjectType.Empty)
                        {
                            throw new IOException("ObjectModel serialization out of order; did not receive key or type elements before data");
                        }

                        var properties = ObjectModelReflection.GetPropertiesForType(clrType.RealType);

                        // With the cache flag set, the instance comes from
                        // ModelFactory.GetInstance for this type and key; without it, a new
                        // instance is built through the type's constructor that takes the key.
                        var selbevioObject = useModelFactoryCache
                            ? ModelFactory.GetInstance<ObjectModel>(clrType, key, null)
                            : (ObjectModel)Activator.CreateInstance(clrType.RealType, key);

                        foreach (var prop in (IEnumerable<BsonElement>)element.Value)
                        {
                            ObjectModelReflectionProperty reflectProp;
                            // Elements with no matching readable and writable server field in the
                            // cached table are skipped rather than failing the read.
                            if (!properties.TryGetValue(prop.Name, out reflectProp))
                                continue;

                            object val = prop.Value;

                            // Array-typed properties arrive as a sequence of elements and are
                            // copied into a typed array, so three elements for a string[] property
                            // give a string[3].
                            if (val is IEnumerable<BsonElement> && reflectProp.PropertyType.IsArray && reflectProp.PropertyType.HasElementType)
                            {
                                val = DeserializeToArray(reflectProp.PropertyType.GetElementType(), (IEnumerable<BsonElement>)val);
                            }

                            if (val is Uri)
                            {
                                // Uri values are passed to the setter as their original string
                                // text.
                                val = ((Uri)val).OriginalString;
                            }

                            reflectProp.SetValue(selbevioObject, val);
                        }

                        // The object is marked loaded before DoneLoading runs, and an exception
                        // from DoneLoading is only logged, so the populated model is still
                        // returned.
                        selbevioObject.IsLoaded = true;

                        try
                        {
                            selbevioObject.DoneLoading(true);
                        }
                        catch (Exception e)
                        {
                            Log.Error(TAG, e, "DoneLoading failed!");
                        }

                        return selbevioObject;
                }
            }

            // Reached when the stream ends without any data element.
            throw new IOException("ObjectModel serialization invalid, missing top-level elements");
        }

        private object DeserializeToArray(Type type, IEnumerable<BsonElement> elements)
        {
            var list = new List<BsonElement>(elements);
            var array = Array.CreateInstance(type, list.Count);
            for (int i = 0; i < array.Length; i++)
            {
                array.SetValue(list[i].Value, i);
            }
            return array;
        }
    }
}
