/*
 * Holds one ad parsed from service JSON. CopyData fills the duration, title, stream URL string and
 * image object, then takes the clickthrough link, image size, icon URL and image impression URLs
 * from that image object. Every setter raises a change notification only when the value differs.
 * StreamUrl parses StreamUrlString on demand and caches the Uri. Implicit conversions turn an Ad
 * into a JsonObject and back, and ObjectModelProperties gives a static table of getter and setter
 * delegates keyed by property name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Hyena.Data;
using Hyena.Json;
using Syroza.Selbevio.Net;
using Syroza.Data;

namespace Syroza.Selbevio.Data
{
	public class Ad : ObjectModel
	{

		private int duration;
		private Uri[] audio_impression_urls;
		private Uri[] image_impression_urls;
		private string stream_url_string;
		private string title;
		private Uri stream_url;


		public Ad (ObjectKey key) : base(key)
		{
		}

		public Ad(JsonObject data) : base(data)
		{
		}

        /// <summary>
        /// Passing true to Obsolete makes any compiled call an error, so this parameterless
        /// constructor can only be reached through reflection.
        /// </summary>
        [Obsolete("Moq", true)]
        protected Ad() { }

        protected override void CopyData(JsonObject data)
		{
			base.CopyData (data);
			// Each read passes the property's current value as the fallback, so a key missing from
			// data leaves that property as it was rather than clearing it.
			this.Duration = data.GetValueOrFallback<int> (Duration, "duration");
		    Title = data.GetValueOrFallback<string>(Title, "title");
		    // The stream URL is read from the short key surl. Assigning StreamUrlString also drops
		    // the cached StreamUrl Uri.
		    StreamUrlString = data.GetValueOrFallback<string>(StreamUrlString, "surl");
			this.Image = data.GetValueOrFallback<JsonObject> (Image, "image");
            if (data.ContainsKey("impressionUrls"))
			{

				var urls = data.GetValueOrDefault<JsonArray> ("impressionUrls");
				// Each array entry is cast to string and passed to new Uri, which throws on a null
				// or non-absolute string, so every entry must be an absolute URI.
				this.AudioImpressionUrls = urls
						.Select (uri => new Uri ((string)uri))
						.ToArray ();
			}
			// When data has no image key, Image can still hold the object from an earlier
			// CopyData, and its fields are read again here.
			if (Image != null)
			{
				this.ClickthroughUri = Image.GetUri ("clickthroughUrl");
				this.ImageHeight = Image.GetValueOrFallback<int>(ImageHeight, "height");
				this.ImageWidth = Image.GetValueOrFallback<int>(ImageWidth, "width");
                this.IconUriString = Image.GetValueOrFallback<string>(IconUriString, "url");
                if (Image.ContainsKey("impressionUrls"))
				{
					var urls = Image.GetValueOrDefault<JsonArray> ("impressionUrls");
					this.ImageImpressionUrls = urls
									.Select (uri => new Uri ((string)uri))
									.ToArray ();
				}
			}
			this.IFrameResource = data.GetValueOrFallback<string>(IFrameResource, "iframeResource");
		}

	    public int ImageHeight { get; private set; }
		public int ImageWidth { get; private set;}
		public Uri ClickthroughUri { get; private set; }

		public JsonObject Image { get; set; }
		public string IFrameResource { get; set; }

		/// <summary>
		/// Writes only key, type, duration, title, surl, image and iframeResource, so the
		/// impression URL arrays are not written out. The image object keeps its own fields. A null
		/// ad converts to null.
		/// </summary>
		public static implicit operator JsonObject(Ad ad)
		{
			if (ad != null)
			{
				var json = new JsonObject
				{
					{ "key", ad.ObjectKey.ToString () },
					{ "type", ad.Type.ToString () },
					{ "duration", ad.Duration },
					{ "title", ad.Title },
					{ "surl", ad.StreamUrlString },
					{ "image", ad.Image },
					{ "iframeResource", ad.IFrameResource },
				};
				return json;
			}
			return null;
		}

		/// <summary>
		/// A null JsonObject converts to null; any other goes to the data constructor.
		/// </summary>
		public static implicit operator Ad(JsonObject json)
		{
			return (json != null) ?
						new Ad (json)
						: null;
		}
		#region properties

		[SelbevioField("duration")]
		public virtual int Duration
		{
			get
			{
				return duration;
			}
			set
			{
				if (value != duration)
				{
					duration = value;
					NotifyPropertyChanged("Duration");
				}
			}
		}

		[SelbevioField("audioImpressionUrls")]
		public virtual Uri[] AudioImpressionUrls
		{
			get
			{
				return audio_impression_urls;
			}
			set
			{
				if (value != audio_impression_urls)
				{
					audio_impression_urls = value;
					NotifyPropertyChanged("AudioImpressionUrls");
				}
			}
		}

		[SelbevioField("imageImpressionUrls")]
		public virtual Uri[]ImageImpressionUrls
		{
			get
			{
				return image_impression_urls;
			}
			set
			{
				if (value != image_impression_urls)
				{
					image_impression_urls = value;
					NotifyPropertyChanged("ImageImpressionUrls");
				}
			}
		}

		[SelbevioField("streamUrl")]
		public virtual string StreamUrlString
		{
			get
			{
				return stream_url_string;
			}
			set
			{
				if (value!=stream_url_string)
				{
					stream_url_string = value;
					stream_url = null; // reset the uri
					NotifyPropertyChanged("StreamUrl");
				}
			}
		}

		[SelbevioField("title")]
		public virtual string Title
		{
			get
			{
				return title;
			}
			set
			{
				if (value != title)
				{
					title = value;
					NotifyPropertyChanged("Title");
				}
			}
		}

		public Uri StreamUrl
		{
			get
			{
				// Parses StreamUrlString on the first read and caches the result until
				// StreamUrlString or StreamUrl is set again.
				return  stream_url ?? (stream_url = GetUri(StreamUrlString, false)); }
			set
			{
				if (stream_url != value)
				{
					// Stores the Uri's original text so that StreamUrlString matches it without
					// discarding the cache filled on the next line.
					stream_url_string = value.OriginalString;
					stream_url = value;
					NotifyPropertyChanged("StreamUrl");
				}
			}
		}
		#endregion

        private static Dictionary<string, ObjectModelReflectionProperty> object_model_properties;
        public new static Dictionary<string, ObjectModelReflectionProperty> ObjectModelProperties
        {
            get
            {
                // Built on first access by copying the base table and adding the five Ad entries.
                // Each entry holds a setter that casts the boxed value, a getter and the JSON
                // field name. Later reads return the same cached dictionary.
                return object_model_properties ?? (object_model_properties = new Dictionary<string, ObjectModelReflectionProperty>(ObjectModel.ObjectModelProperties)
                {
                    {"Duration", new ObjectModelReflectionProperty ("Duration", typeof (Ad), typeof (System.Int32), (o, v) => ((Ad) o).Duration = (System.Int32) v, o => ((Ad) o).Duration, "duration")},
                    {"AudioImpressionUrls", new ObjectModelReflectionProperty ("AudioImpressionUrls", typeof (Ad), typeof (System.Uri[]), (o, v) => ((Ad) o).AudioImpressionUrls = (System.Uri[]) v, o => ((Ad) o).AudioImpressionUrls, "audioImpressionUrls")},
                    {"ImageImpressionUrls", new ObjectModelReflectionProperty ("ImageImpressionUrls", typeof (Ad), typeof (System.Uri[]), (o, v) => ((Ad) o).ImageImpressionUrls = (System.Uri[]) v, o => ((Ad) o).ImageImpressionUrls, "imageImpressionUrls")},
                    {"StreamUrlString", new ObjectModelReflectionProperty ("StreamUrlString", typeof (Ad), typeof (System.String), (o, v) => ((Ad) o).StreamUrlString = (System.String) v, o => ((Ad) o).StreamUrlString, "streamUrl")},
                    {"Title", new ObjectModelReflectionProperty ("Title", typeof (Ad), typeof (System.String), (o, v) => ((Ad) o).Title = (System.String) v, o => ((Ad) o).Title, "title")}
                }
                    );
            }
        }


	}
}
