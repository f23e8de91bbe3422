using System;
using System.ComponentModel;
using System.Collections.Generic;
using Hyena;
using Syroza.Data;
using Syroza.Selbevio.Data.Models;
using Hyena.Json;
using Syroza.Selbevio.Net;

namespace Syroza.Selbevio.Data
{
    /// <summary>
    /// Base model filled from server JSON; string setters clear the matching cached Uri so it is
    /// rebuilt lazily.
    /// </summary>
    public abstract class ObjectModel : ServerModel, INotifyPropertyChanged
    {
        #region Private Properties

        ObjectKey object_key;
        ObjectType type;
        string name;

        string icon_uri_string;
        string big_icon_string;
        string base_icon_uri_string;
        string uri_string;

        Uri icon_uri;
        Uri big_icon;
        Uri base_icon_uri;
        Uri uri;

        static Dictionary<string, ObjectModelReflectionProperty> object_model_properties;

        #endregion

        #region Constructors

        const string TAG = "ObjectModel";

        [Obsolete("Moq", true)]
        protected ObjectModel() { }

        /// <summary>
        /// Leaves ObjectKey and Type unset; the parameter only selects this overload.
        /// </summary>
        protected ObjectModel(bool isFake)
        {
            IsLoaded = false;
            IsLoading = false;
            HasErrors = false;
        }

        /// <summary>
        /// Create a new ObjectModel with the specified ObjectKey.
        /// </summary>
        /// <param name="key">The ObjectKey.</param>
        public ObjectModel(ObjectKey key)
        {
            ObjectKey = key;
            // Type is derived from the runtime class, so a subclass gets its own ObjectType
            // without passing one.
            Type = ObjectType.FromRealType(this.GetType(), false);
            IsLoaded = false;
            IsLoading = false;
            HasErrors = false;
        }

        /// <summary>
        /// Create a new ObjectModel with the specified JSON data.
        /// </summary>
        /// <param name="data">The JSON dictionary.</param>
        public ObjectModel(JsonObject data)
        {
            // Runs the virtual CopyData from the base constructor, before any subclass field
            // initialisers or constructor body have run.
            IntegrateData(data);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The unique ObjectKey which identifies this object. 
        /// This is a required field for all ObjectModels.
        /// </summary>
        [SelbevioField("key")]
        public virtual ObjectKey ObjectKey {
            get { return object_key; }
            set { if (value != object_key) { object_key = value;  NotifyPropertyChanged("ObjectKey"); } }
        }
        /// <summary>
        /// The type of this object. (i.e. "artist" or "playlist")
        /// This should not normally be set, since it is set when the object is created.
        /// This is a required field.
        /// </summary>
        [SelbevioField("type")]
        public virtual ObjectType Type {
            get { return type; }
            set { if (value != type) { type = value;  NotifyPropertyChanged("Type"); } }
        }
        /// <summary>
        /// The name of the object.
        /// </summary>
        [SelbevioField("name")]
        public virtual string Name {
            get { return name; }
            set { if (value != name) { name = value;  NotifyPropertyChanged("Name"); } }
        }

        /// <summary>
        /// The icon URI.
        /// </summary>
        [SelbevioField("icon")]
        public virtual string IconUriString {
            get { return icon_uri_string; }
            set {
                if (value != icon_uri_string) {
                    icon_uri_string = value;
                    icon_uri = null;
                    NotifyPropertyChanged("IconUri");
                }
            }
        }
        /// <summary>
        /// The big icon URI.
        /// </summary>
        [SelbevioField("bigIcon")]
        public virtual string BigIconString {
            get { return big_icon_string; }
            set {
                if (value != big_icon_string) {
                    big_icon_string = value;
                    big_icon = null;
                    NotifyPropertyChanged("BigIcon");
                }
            }
        }
        /// <summary>
        /// The base icon URI.
        /// </summary>
        [SelbevioField("baseIcon")]
        public virtual string BaseIconUriString {
            get { return base_icon_uri_string; }
            set {
                if (value != base_icon_uri_string) {
                    base_icon_uri_string = value;
                    base_icon_uri = null;
                    NotifyPropertyChanged("BaseIconUri");
                }
            }
        }
        /// <summary>
        /// The page URI.
        /// </summary>
        [SelbevioField("url")]
        public virtual string UriString {
            get { return uri_string; }
            set {
                if (value != uri_string) {
                    uri_string = value;
                    uri = null;
                    NotifyPropertyChanged("Uri");
                }
            }
        }

        /// <summary>
        /// The URI for the icon image.
        /// </summary>
        public Uri IconUri {
            // A null string gives a null Uri, which is not cached and is retried on every read.
            get { return icon_uri ?? (icon_uri = GetUri(IconUriString, true)); }
            set {
                if (icon_uri != value) {
                    // Writes the field directly to skip the string setter, so the fresh Uri is not
                    // cleared again.
                    icon_uri_string = value.OriginalString;
                    icon_uri = value;
                    NotifyPropertyChanged("IconUri");
                }
            }
        }
        /// <summary>
        /// The URI for the big icon image.
        /// </summary>
        public Uri BigIcon {
            get { return big_icon ?? (big_icon = GetUri(BigIconString, true)); }
            set {
                if (big_icon != value) {
                    big_icon_string = value.OriginalString;
                    big_icon = value;
                    NotifyPropertyChanged("BigIcon");
                }
            }
        }
        /// <summary>
        /// The URI for the base icon image.
        /// </summary>
        public Uri BaseIconUri {
            get { return base_icon_uri ?? (base_icon_uri = GetUri(BaseIconUriString, true)); }
            set {
                if (base_icon_uri != value) {
                    base_icon_uri_string = value.OriginalString;
                    base_icon_uri = value;
                    NotifyPropertyChanged("BaseIconUri");
                }
            }
        }
        /// <summary>
        /// The URI.
        /// </summary>
        public Uri Uri {
            // The page Uri resolves relative paths against the web base, while icons use the media
            // base.
            get { return uri ?? (uri = GetUri(UriString, false)); }
            set {
                if (uri != value) {
                    uri_string = value.OriginalString;
                    uri = value;
                    NotifyPropertyChanged("Uri");
                }
            }
        }

        // Reflection helpers

        public static Dictionary<string, ObjectModelReflectionProperty> ObjectModelProperties
        {
            get { 
                return object_model_properties ?? (object_model_properties = new Dictionary<string, ObjectModelReflectionProperty>() {
                    { "ObjectKey", new ObjectModelReflectionProperty("ObjectKey", typeof(ObjectModel), typeof(ObjectKey), (o, v) => o.ObjectKey = (ObjectKey)v, o => o.ObjectKey, "key") },
                    { "Type", new ObjectModelReflectionProperty("Type", typeof(ObjectModel), typeof(ObjectType), (o, v) => o.Type = (ObjectType)v, o => o.Type, "type") },
                    { "Name", new ObjectModelReflectionProperty("Name", typeof(ObjectModel), typeof(String), (o, v) => o.Name = (String)v, o => o.Name, "name") },
                    { "IconUriString", new ObjectModelReflectionProperty("IconUriString", typeof(ObjectModel), typeof(String), (o, v) => o.IconUriString = (String)v, o => o.IconUriString, "icon") },
                    { "BigIconString", new ObjectModelReflectionProperty("BigIconString", typeof(ObjectModel), typeof(String), (o, v) => o.BigIconString = (String)v, o => o.BigIconString, "bigIcon") },
                    { "BaseIconUriString", new ObjectModelReflectionProperty("BaseIconUriString", typeof(ObjectModel), typeof(String), (o, v) => o.BaseIconUriString = (String)v, o => o.BaseIconUriString, "baseIcon") },
                    { "UriString", new ObjectModelReflectionProperty("UriString", typeof(ObjectModel), typeof(String), (o, v) => o.UriString = (String)v, o => o.UriString, "url") }
                });
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Combines the type and ObjectKey together to form a unique composite key.
        /// </summary>
        public TypedObjectKey TypedObjectKey
        {
            get
            {
                return new TypedObjectKey()
                {
                    Type = Type,
                    Key = ObjectKey
                };
            }
        }

        /// <summary> 
        /// Root object key.  Get's the containing object's key for child models (e.g. song's album).
        /// </summary>
        public virtual ObjectKey RootObjectKey { get { return ObjectKey; } }

        public static implicit operator ObjectKey(ObjectModel model)
        {
            // A null model converts to an ObjectKey built from a null string rather than throwing.
            return model != null ? model.ObjectKey : (ObjectKey)(string)null;
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Overridable method to copy the data into the model.
        /// Data should not be null.
        /// Always call back into this base method if overridden.
        /// </summary>
        protected virtual void CopyData(JsonObject data)
        {
            // Both "key" and "type" must be present; otherwise the exception is caught by
            // IntegrateData and loading ends as failed.
            if (data != null && data.ContainsKey("key") && data.ContainsKey("type")) {
                ObjectKey = data.GetKey("key");
                Type = (ObjectType)(string)data["type"];
            } else {
                throw new Exception("ObjectModel must have key and type");
            }

            // Each field falls back to its current value, so a partial update leaves absent fields
            // untouched.
            Name = data.GetValueOrFallback<string>(Name, "name");
            UriString = data.GetValueOrFallback<string>(UriString, "url");
            BaseIconUriString = data.GetValueOrFallback<string>(BaseIconUriString, "baseIcon");
            IconUriString = data.GetValueOrFallback<string>(IconUriString, "icon");
            BigIconString = data.GetValueOrFallback<string>(BigIconString, "bigIcon");
        }

        #endregion

        #region Public Methods

        // IDataObject helper method to integrate the data into the model
        public virtual void IntegrateData(JsonObject data)
        {
            // DoneLoading always runs after StartLoading, and gets false when CopyData threw, so
            // the loading state never stays stuck.
            StartLoading();
            bool done = true;
            try {
                CopyData(data);
            } catch(Exception e) {
                Log.Error(TAG, "Unable to integrate model data." + e, new object[]{});
                done = false;
            }
            // DoneLoading failures are logged and swallowed, so IntegrateData itself never throws
            // from here.
            try {
                DoneLoading(done);
            } catch(Exception e) {
                Log.Error(TAG, "DoneLoading failed: {0}", new object[]{e});
            }
        }

        public override string ToString()
        {
            return (string)ObjectKey;
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Makes an absolute URI from a relative URI for media endpoint Uris.
        /// </summary>
        /// <param name="uri">The URI.</param>
        /// <param name="isMedia">Indicates if the URI is for a media endpoint (i.e. the URI result will not change per-request)</param>
        /// <returns>An absolute URI.</returns>
        protected Uri GetUri(string uri, bool isMedia)
        {
            if (uri == null) {
                return null;
            } else if (uri.StartsWith("http://")) {
                return new Uri(uri);
            } else {
                return new Uri(isMedia ? SelbevioService.MediaBaseUri : SelbevioService.WebBaseUri, uri);
            }
        }
        #endregion
    }
}
