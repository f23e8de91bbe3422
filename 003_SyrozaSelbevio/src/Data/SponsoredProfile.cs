/*
 * Model for a sponsored profile: a content object, blurb, link, cover photo URL and a live radio
 * sponsor flag. Each property setter raises PropertyChanged only when the new value differs from
 * the stored one. CopyData fills these five properties from their JSON keys after the base copies
 * its own fields. The ObjectModelProperties table gives name-keyed getters and setters that run
 * the same properties, so notifications fire there too.
 */
using Hyena.Json;
using Syroza.Selbevio.Data.Models;
using System;
using System.Collections.Generic;

namespace Syroza.Selbevio.Data
{
    public class SponsoredProfile : ObjectModel
    {
        /// <summary>
        /// Lazily built map from property name to accessor, shared by all instances; it is null
        /// until ObjectModelProperties is first read.
        /// </summary>
        private static Dictionary<string, ObjectModelReflectionProperty> object_model_properties;

        [SelbevioField("content")]
        public virtual ObjectModel Content {
            get {
                return content;
            }
            set {
                // A value equal by != to the stored one is ignored, so reassigning it raises no
                // PropertyChanged.
                if (value != content) {
                    content = value;

                    NotifyPropertyChanged("Content");
                }
            }
        }

        [SelbevioField("blurb")]
        public virtual string Blurb {
            get {
                return blurb;
            }
            set {
                if (value != blurb) {
                    blurb = value;

                    NotifyPropertyChanged("Blurb");
                }
            }
        }
        [SelbevioField("link")]
        public virtual string Link {
            get {
                return link;
            }
            set {
                if (value != link) {
                    link = value;

                    NotifyPropertyChanged("Link");
                }
            }
        }

        [SelbevioField("coverPhotoUrl")]
        public virtual string CoverPhotoUrl {
            get {
                return cover_photo_url;
            }
            set {
                if (value != cover_photo_url) {
                    cover_photo_url = value;

                    NotifyPropertyChanged("CoverPhotoUrl");
                }
            }
        }

        [SelbevioField("isLiveRadioSponsor")]
        public virtual bool IsLiveRadioSponsor {
            get {
                return is_live_radio_sponsor;
            }
            set {
                if (value != is_live_radio_sponsor) {
                    is_live_radio_sponsor = value;

                    NotifyPropertyChanged("IsLiveRadioSponsor");
                }
            }
        }

        ObjectModel content;
        string blurb;
        string link;
        string cover_photo_url;
        bool is_live_radio_sponsor;

        /// <summary>
        /// Hides the base table with new. The table starts from a copy of ObjectModel's entries,
        /// adds this type's five properties, and passes each property's JSON key as the last
        /// argument.
        /// </summary>
        public static new Dictionary<string, ObjectModelReflectionProperty> ObjectModelProperties
        {
            get
            {
                // The ?? assignment builds the table on first read only. Because the base entries
                // are copied in, later changes to the base table do not reach this one once it is
                // built.
                return object_model_properties ?? (object_model_properties = new Dictionary<string, ObjectModelReflectionProperty>(ObjectModel.ObjectModelProperties)
                {
                    { "Content", new ObjectModelReflectionProperty ("Content", typeof (SponsoredProfile), typeof (ObjectModel), (o, v) => ((SponsoredProfile) o).Content = (ObjectModel) v, o => ((SponsoredProfile) o).Content, "content") },
                    { "Blurb", new ObjectModelReflectionProperty ("Blurb", typeof (SponsoredProfile), typeof (string), (o, v) => ((SponsoredProfile) o).Blurb = (string) v, o => ((SponsoredProfile) o).Blurb, "blurb") },
                    { "Link", new ObjectModelReflectionProperty ("Link", typeof (SponsoredProfile), typeof (string), (o, v) => ((SponsoredProfile) o).Link = (string) v, o => ((SponsoredProfile) o).Link, "link") },
                    { "CoverPhotoUrl", new ObjectModelReflectionProperty ("CoverPhotoUrl", typeof (SponsoredProfile), typeof (string), (o, v) => ((SponsoredProfile) o).CoverPhotoUrl = (string) v, o => ((SponsoredProfile) o).CoverPhotoUrl, "coverPhotoUrl") },
                    { "IsLiveRadioSponsor", new ObjectModelReflectionProperty ("IsLiveRadioSponsor", typeof (SponsoredProfile), typeof (bool), (o, v) => ((SponsoredProfile) o).IsLiveRadioSponsor = (bool) v, o => ((SponsoredProfile) o).IsLiveRadioSponsor, "isLiveRadioSponsor") }
                });
            }
        }

        /// <summary>
        /// Used internally by Moq.
        /// </summary>
        [Obsolete ("Moq", true)]
        protected SponsoredProfile () : base () { }

        /// <summary>
        /// Creates a profile known only by its key; its fields keep their defaults until data is
        /// copied in.
        /// </summary>
        public SponsoredProfile (Syroza.Data.ObjectKey key) : base (key) { }

        public SponsoredProfile (JsonObject data) : base (data) { }

        protected override void CopyData (JsonObject data)
        {
            base.CopyData (data);

            // When this yields null, Content is left unchanged; otherwise ModelFactory turns the
            // nested object into a model.
            var content_data = data.GetValueOrDefault<JsonObject> ("content");

            if (content_data != null) {
                Content = ModelFactory.Load<ObjectModel> (content_data);
            }

            // The first argument is the fallback, here the current value, so a key missing from
            // the JSON keeps what the profile already holds.
            Blurb = data.GetValueOrFallback (Blurb, "blurb");
            Link = data.GetValueOrFallback (Link, "link");
            CoverPhotoUrl = data.GetValueOrFallback (CoverPhotoUrl, "coverPhotoUrl");
            IsLiveRadioSponsor = data.GetValueOrFallback (IsLiveRadioSponsor, "isLiveRadioSponsor");
        }
    }
}
