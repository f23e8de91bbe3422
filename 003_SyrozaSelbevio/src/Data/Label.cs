/*
 * Source subclass that adds a dynamic icon, reports itself as never playable offline, and takes
 * its favorite status from the current user's collection. When data is copied in, a dynamicIcon
 * value, if present, also replaces IconUriString, so the icon URI follows it.
 */
using System;
using System.Collections.Generic;
using Hyena.Json;
using Syroza.Data;

namespace Syroza.Selbevio.Data
{
    public class Label : Source
    {
        /// <summary>
        /// Built on first access as a separate copy of Source.ObjectModelProperties, so changes to
        /// this table do not touch the base one.
        /// </summary>
        private static Dictionary<string, ObjectModelReflectionProperty> object_model_properties;
        private string dynamic_icon_uri_string;
        private Uri dynamic_icon_uri;

        #region Constructors

        public Label(ObjectKey key) : base(key) {}
        public Label(JsonObject data) : base(data) {}

        #endregion

        #region Public Properties

        public new static Dictionary<string, ObjectModelReflectionProperty> ObjectModelProperties
        {
            get
            {
                return object_model_properties ?? (object_model_properties = new Dictionary<string, ObjectModelReflectionProperty>(Source.ObjectModelProperties));
            }
        }

        /// <summary>
        /// The dynamic icon URI string, if exists.
        /// Priority below Source.IconUriString.
        /// </summary>
        public virtual string DynamicIconUriString {
            get { return dynamic_icon_uri_string; }
            set {
                if (value != dynamic_icon_uri_string) {
                    dynamic_icon_uri_string = value;
                    // Clearing the cached Uri forces the DynamicIconUri getter to rebuild it from
                    // the new string.
                    dynamic_icon_uri = null;
                    NotifyPropertyChanged("DynamicIconUri");
                }
            }
        }
        /// <summary>
        /// The dynamic icon URI, if exists.
        /// Priority below Source.IconUri.
        /// </summary>
        public Uri DynamicIconUri {
            get { return dynamic_icon_uri ?? (dynamic_icon_uri = GetUri(DynamicIconUriString, true)); }
            set {
                if (dynamic_icon_uri != value) {
                    dynamic_icon_uri_string = value.OriginalString;
                    dynamic_icon_uri = value;
                    NotifyPropertyChanged("DynamicIconUri");
                }
            }
        }

        #endregion

        #region ObjectModel

        protected override bool CalculateOfflinePlayable()
        {
            return false;
        }

        protected override void CopyData(JsonObject data)
        {
            base.CopyData(data);
            // Falls back to the current value when dynamicIcon is absent, so an earlier value
            // survives a partial update and still overrides the icon.
            DynamicIconUriString = data.GetValueOrFallback<string>(DynamicIconUriString, "dynamicIcon");
            if (DynamicIconUriString != null)
                IconUriString = DynamicIconUriString;
        }
        #endregion

        #region IncludesOfflineKey

        public override bool IsFullyInFavorites {
            get { return IsInFavorites; }
        }

        public override bool IsInFavorites {
            // False whenever Session.CurrentUser or its Collection is null.
            get { return Session.CurrentUser != null && Session.CurrentUser.Collection != null ? Session.CurrentUser.Collection.IsInFavorites(this) : false; }
        }

        #endregion
    }
}
