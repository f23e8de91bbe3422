/*
 * Maps model CLR types to their property descriptor tables and caches, per type, the subset used
 * for serialization. GetNamedPropertiesForType returns a model's static table.
 * GetPropertiesForType filters that table to properties that have a server field name and both a
 * getter and a setter. It then re-keys them by field name and stores the result in a shared
 * dictionary, guarded by a lock so that each type's entry is built once.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Hyena;

namespace Syroza.Selbevio.Data
{
    public static class ObjectModelReflection
    {
        private static string TAG = "ObjectModelReflection";

        private static Dictionary<Type, Dictionary<string, ObjectModelReflectionProperty>> cached_read_properties = new Dictionary<Type, Dictionary<string, ObjectModelReflectionProperty>>();

        public static Dictionary<string, ObjectModelReflectionProperty> GetNamedPropertiesForType(Type type)
        {
            if (type == typeof(Album)) { return Album.ObjectModelProperties; }
            if (type == typeof(AlbumFromCollection)) { return AlbumFromCollection.ObjectModelProperties; }
            if (type == typeof(Artist)) { return Artist.ObjectModelProperties; }
            if (type == typeof(ArtistFromCollection)) { return ArtistFromCollection.ObjectModelProperties; }
            if (type == typeof(ObjectModel)) { return ObjectModel.ObjectModelProperties; }
            if (type == typeof(Playlist)) { return Playlist.ObjectModelProperties; }
            // Any Station subtype gets Station's table, while every other type must match exactly;
            // an unlisted subclass falls through to the error log and an empty table.
            if (typeof(Station).IsAssignableFrom(type)) { return Station.ObjectModelProperties; }
            if (type == typeof(Source)) { return Source.ObjectModelProperties; }
            if (type == typeof(Track)) { return Track.ObjectModelProperties; }
            if (type == typeof(User)) { return User.ObjectModelProperties; }
            if (type == typeof(LimitedDownloads)) { return LimitedDownloads.ObjectModelProperties; }
            if (type == typeof(LiveRadioStream)) { return LiveRadioStream.ObjectModelProperties; }
            Log.Error(TAG, "Unexpected type, returning empty properties");
            return new Dictionary<string, ObjectModelReflectionProperty>();
        }

        private static IEnumerable<ObjectModelReflectionProperty> ReadPropertiesForType(Type type)
        {
            return GetNamedPropertiesForType(type).Where(
                (prop) => { return prop.Value.FieldName != null && prop.Value.CanRead && prop.Value.CanWrite; }
            ).Select(
                (prop) => { return prop.Value; }
            );
        }

        public static Dictionary<string, ObjectModelReflectionProperty> GetPropertiesForType(Type type)
        {
            lock (cached_read_properties)
            {
                Dictionary<string, ObjectModelReflectionProperty> properties;
                if (!cached_read_properties.TryGetValue(type, out properties))
                {
                    // Keys are server field names, which is how serialized data elements are
                    // matched back to properties; two properties sharing a field name would make
                    // Add throw.
                    properties = new Dictionary<string, ObjectModelReflectionProperty>();
                    foreach (var prop in ReadPropertiesForType(type))
                    {
                        properties.Add(prop.FieldName, prop);
                    }
                    // An empty table for an unexpected type is cached too, so the error is logged
                    // only on the first lookup for that type.
                    cached_read_properties.Add(type, properties);
                }

                return properties;
            }
        }
    }
}
