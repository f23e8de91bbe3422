/*
 * Topic is an object model filled from a JSON payload by CopyData and exposing change-notifying
 * properties, plus a static reflection table that maps each property to its JSON field name.
 * CopyData passes each property's current value as the fallback for its key, so a partial payload
 * updates only the fields it carries. ImageUrl and ImageUrlString share one lazily cached Uri:
 * writing the string drops the cache, and the next ImageUrl read rebuilds it through GetUri.
 * GetPrimary and GetSecondary turn the stored content summaries and content count into display
 * text.
 */
using System;
using System.Collections.Generic;

using Syroza.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Localization;

namespace Syroza.Selbevio.Data
{
    public class Topic : ObjectModel
    {
        public Topic (ObjectKey key) : base (key)
        {
        }

        public Topic (Hyena.Json.JsonObject data) : base (data)
        {
        }

        [Obsolete("Moq", true)]
        public Topic()  : base()
        {
        }

        private string country_code;
        private string collection_type;
        private string headline;
        private string image_url_string;
        private System.DateTime start_at;
        private System.DateTime ends_at;
        Dictionary<string, int> content_types;
        /// <summary>
        /// Cached Uri form of image_url_string; null means it has not been built yet, and the
        /// ImageUrl getter then builds it.
        /// </summary>
        private System.Uri image_url;

        private static Dictionary<string, ObjectModelReflectionProperty> object_model_properties;
        /// <summary>
        /// Tag passed to Hyena.Log when CopyData cannot parse the start and end dates.
        /// </summary>
        private const string TAG = "Topic";

        #region Public Properties

        [SelbevioField ("countryCode")]
        public virtual string CountryCode {
            get {
                return country_code;
            }
            set {
                if (value != country_code) {
                    country_code = value;
                    NotifyPropertyChanged ("CountryCode");
                }
            }
        }

        [SelbevioField ("collectionType")]
        public virtual string CollectionType {
            get {
                return collection_type;
            }
            set {
                if (value != collection_type) {
                    collection_type = value;
                    NotifyPropertyChanged ("CollectionType");
                }
            }
        }

        [SelbevioField ("headline")]
        public virtual string Headline {
            get {
                return headline;
            }
            set {
                if (value != headline) {
                    headline = value;
                    NotifyPropertyChanged ("Headline");
                }
            }
        }


        [SelbevioField ("imageUrl")]
        public virtual string ImageUrlString {
            get {
                return image_url_string;
            }
            set {
                if (value != image_url_string) {
                    image_url_string = value;
                    // Dropping the cached Uri makes the next ImageUrl read re-parse the new
                    // string. The notification uses the "ImageUrl" name, so listeners bound to
                    // ImageUrl refresh.
                    image_url = null;
                    NotifyPropertyChanged ("ImageUrl");
                }
            }
        }

        [SelbevioField ("startAt")]
        public virtual System.DateTime StartAt
        {
            get {
                return start_at;
            }
            set {
                if(value != start_at)
                {
                    start_at = value;
                    NotifyPropertyChanged ("StartAt");
                }
            }
        }

        [SelbevioField ("endsAt")]
        public virtual System.DateTime EndsAt
        {
            get {
                return ends_at;
            }
            set {
                if(value != ends_at)
                {
                    ends_at = value;
                    NotifyPropertyChanged ("EndsAt");
                }
            }
        }

        [SelbevioField ("contentTypes")]
        public virtual Dictionary<string, int> ContentTypes {
            get {
                return content_types;
            }
            set {
                if (value != content_types) {
                    content_types = value;
                    NotifyPropertyChanged ("ContentTypes");
                }
            }
        }

        public System.Uri ImageUrl {
            // When the cache is null the getter calls GetUri on ImageUrlString. If that also
            // returns null, nothing is cached, and every later read tries again.
            get { return image_url ?? (image_url = GetUri (ImageUrlString, false)); }
            set {
                if (image_url != value) {
                    // A null Uri clears both the string and the cache, so the two never disagree.
                    image_url_string = value == null ? null : value.OriginalString;
                    image_url = value;
                    NotifyPropertyChanged ("ImageUrl");
                }
            }
        }

        /// <summary>
        /// This hides ObjectModel.ObjectModelProperties. It is built on the first read by copying
        /// the base entries and adding Topic's own. Each entry pairs a property name with its
        /// declaring type, value type, setter, getter and JSON field name.
        /// </summary>
        public static new Dictionary<string, ObjectModelReflectionProperty> ObjectModelProperties {
            get {
                return object_model_properties ??
                    (object_model_properties = new Dictionary<string, ObjectModelReflectionProperty> (ObjectModel.ObjectModelProperties) {
                        {"CountryCode", new ObjectModelReflectionProperty ("CountryCode", typeof(Topic), typeof(string), (o,v) => ((Topic) o).CountryCode = (string) v, o => ((Topic) o).CountryCode, "countryCode")},
                        {"CollectionType", new ObjectModelReflectionProperty ("CollectionType", typeof(Topic), typeof(string), (o,v) => ((Topic) o).CollectionType = (string)v, o => ((Topic) o).CollectionType, "collectionType")},
                        {"Headline", new ObjectModelReflectionProperty ("Headline", typeof(Topic), typeof(string), (o,v) => ((Topic) o).Headline = (string)v, o => ((Topic) o).Headline, "headline")},
                        {"ImageUrlString", new ObjectModelReflectionProperty ("ImageUrlString", typeof(Topic), typeof(string), (o,v) => ((Topic) o).ImageUrlString = (string)v, o => ((Topic) o).ImageUrlString, "imageUrl")},
                        {"StartAt", new ObjectModelReflectionProperty ("StartAt", typeof(Topic), typeof(DateTime), (o,v) => ((Topic) o).StartAt = (DateTime)v, o => ((Topic) o).StartAt, "startAt")},
                        {"EndsAt", new ObjectModelReflectionProperty ("EndsAt", typeof(Topic), typeof(DateTime), (o,v) => ((Topic) o).EndsAt = (DateTime)v, o => ((Topic) o).EndsAt, "endsAt")},
                        {"ContentTypes", new ObjectModelReflectionProperty ("ContentTypes", typeof(Topic), typeof(Dictionary<string, int>), (o,v) => ((Topic) o).ContentTypes = (Dictionary<string,int>)v, o => ((Topic) o).ContentTypes, "contentTypes" )},
                    });
            }
        }
        #endregion

        /// <summary>
        /// Contents, ContentSummaries and ContentCount have private setters and are written only in
        /// CopyData. The two reference-typed ones stay null until a payload carries their keys.
        /// </summary>
        public ListModel<EditorialCollectionItem> Contents { get; private set; }
        public Hyena.Json.JsonArray ContentSummaries { get; private set; }
        public int ContentCount { get; private set; }

        protected override void CopyData(Hyena.Json.JsonObject data)
        {
            base.CopyData(data);
            CountryCode = data.GetValueOrFallback<string>(CountryCode, "countryCode");
            CollectionType = data.GetValueOrFallback<string>(CollectionType, "collectionType");

            // Name is inherited and is refreshed here from the same payload.
            Name = data.GetValueOrFallback<string>(Name, "name");
            Headline = data.GetValueOrFallback<string>(Headline, "headline");
            ContentCount = data.GetValueOrFallback<int>(ContentCount, "contentCount");

            if(data.ContainsKey("imageUrl")) {
                // This goes through the ImageUrl setter, which writes both the cached Uri and its
                // string. A key present with a value GetUri cannot turn into a Uri would pass a
                // null, and the setter then clears both.
                this.ImageUrl = (Uri) data.GetUri("imageUrl");
            }

            if(data.ContainsKey("contentSummaries"))
            {
                this.ContentSummaries = (Hyena.Json.JsonArray) data["contentSummaries"];
            }

            if(data.ContainsKey("contents")) {
                // A fresh list is built on each call, so a later payload that has "contents"
                // replaces the earlier Contents rather than merging into it.
                var list = new ListModel<EditorialCollectionItem>();
                list.IntegrateData(data["contents"] as Hyena.Json.IJsonCollection, null);
                this.Contents = list;
            }
            // Both dates share one try block. If "startAt" fails to parse, EndsAt is left
            // unchanged. If only "endsAt" fails, StartAt has already taken its new value.
            try {
                StartAt = data.GetValueOrFallback<DateTime>(StartAt, "startAt");
                EndsAt = data.GetValueOrFallback<DateTime>(EndsAt, "endsAt");
            }
            catch(System.FormatException)
            {
                Hyena.Log.Info (TAG, "Unable to parse EditorialCollection.startAt and endsAt due to T19498");
            }
        }

        /// <summary>
        /// A count of zero gives an empty string instead of a count phrase. Any other value, for
        /// example 3, is formatted by SelbevioCatalog.GetStationCountString.
        /// </summary>
        public string GetSecondary()
        {
            if(this.ContentCount == 0)
            {
                return String.Empty;
            }

            return SelbevioCatalog.GetStationCountString(this.ContentCount);
        }

        /// <summary>
        /// The result joins the summary names with ", ". For summaries [{name:"Jazz"},
        /// {name:"Soul"}, {}] and Headline "Soul", only "Jazz" passes and the result is "Jazz".
        /// Without summaries the result is empty.
        /// </summary>
        public string GetPrimary()
        {
            if(this.ContentSummaries == null)
            {
                return String.Empty;
            }

            var items = new List<string>();
            foreach(var item in this.ContentSummaries)
            {
                // Each summary element is cast to a JSON object before its "name" key is read.
                var summary = (Hyena.Json.JsonObject) item;
                if(summary.ContainsKey("name"))
                {
                    var name = summary.GetValueOrDefault<string>("name");
                    // Blank names are dropped, and so is any name equal to Headline, so the line
                    // does not repeat the headline.
                    if(!String.IsNullOrWhiteSpace(name) && name != Headline) {
                        items.Add(name);
                    }
                }
            }
            return String.Join(", ", items);
        }
    }
}
