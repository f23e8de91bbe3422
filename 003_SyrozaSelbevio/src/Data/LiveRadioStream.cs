/*
 * Source subclass for a radio stream, filled from JSON through CopyData after the base fields. It
 * reads station details, including a nested streamDetails object, a list of related station keys,
 * and sponsor user and profile models built by ModelFactory. Each field keeps its current value
 * when its key is absent, so partial updates merge into the existing object. Favorite status comes
 * from the current user's collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Hyena.Json;
using Syroza.Data;
using Syroza.Selbevio.Data.Models;

namespace Syroza.Selbevio.Data
{
    public class LiveRadioStream : Source
    {
        #region Private Properties

        int stream_type;

        #endregion

        #region Private Fields

        static Dictionary<string, ObjectModelReflectionProperty> object_model_properties;
        ObjectKey[] related_station_keys;
        SponsoredProfile sponsor_profile_object;
        User sponsor_user;

        #endregion

        #region Constructors

        public LiveRadioStream(ObjectKey key) : base(key) {}
        public LiveRadioStream(JsonObject data) : base(data) {}

        /// <summary>
        /// Obsolete with error set to true, so source code cannot call this constructor, while
        /// construction through reflection still can.
        /// </summary>
        [Obsolete("Moq", true)]
        protected LiveRadioStream() { }

        #endregion

        #region Public Properties

        [SelbevioField("streamType")]
        public virtual int StreamType {
            get { return stream_type; }
            set { if (value != stream_type) { stream_type = value;  NotifyPropertyChanged("StreamType"); } }
        }

        public new static Dictionary<string, ObjectModelReflectionProperty> ObjectModelProperties
        {
            get 
            {
                // Copies the Source table and adds a StreamType entry tied to the streamType JSON
                // key, so the property can be found by name through reflection.
                return object_model_properties ?? (object_model_properties = new Dictionary<string, ObjectModelReflectionProperty>(Source.ObjectModelProperties) {
                        { "StreamType", new ObjectModelReflectionProperty("StreamType", typeof(LiveRadioStream), typeof(int), (o, v) => ((LiveRadioStream)o).StreamType = (int)v, o => ((LiveRadioStream)o).StreamType, "streamType") }
                    });
            }
        }
        /// <summary>
        /// Set only in CopyData; unlike the notifying properties, changes to these raise no
        /// PropertyChanged.
        /// </summary>
        public string CallSign { get; private set; }
        public string Description { get; private set; }
        public string MountPointId { get; private set; }
        public string Market { get; private set; }
        public string Format { get; private set; }

        [SelbevioField("relatedStationKeys")]
        public virtual ObjectKey[] RelatedStationKeys
        {
            get { return related_station_keys; }
            set { if (value != related_station_keys) { related_station_keys = value;  NotifyPropertyChanged("RelatedStationKeys"); } }
        }

        public SponsoredProfile SponsorProfileObject {
            get { return sponsor_profile_object; } 
            set {
                if (value != sponsor_profile_object) {
                    sponsor_profile_object = value;
                    NotifyPropertyChanged("SponsorProfileObject");
                }
            }
        }
        public User SponsorUser {
            get { return sponsor_user; } 
            set {
                if (value != sponsor_user) {
                    sponsor_user = value;
                    NotifyPropertyChanged("SponsorUser");
                }
            }
        }

        #endregion

        #region ObjectModel

        protected override void CopyData(JsonObject data)
        {
            // Base fields are copied first; everything below only overrides or adds to them.
            base.CopyData(data);

            Name = data.GetValueOrFallback<string>(Name, "name");
            StreamType = data.GetValueOrFallback<int>(StreamType, "streamType");
            Description = data.GetValueOrFallback<string>(Description, "description");
            Market = data.GetValueOrFallback<string>(Market, "market");
            Format = data.GetValueOrFallback<string>(Format, "format");

            JsonObject streamDetails;
            // Only a non-null streamDetails object updates CallSign and MountPointId; otherwise
            // both keep their previous values.
            data.TryGetValue("streamDetails", out streamDetails);
            if (streamDetails != null) {
                CallSign = streamDetails.GetValueOrFallback<string>(CallSign, "callSign");
                MountPointId = streamDetails.GetValueOrFallback<string>(MountPointId, "mountPointId");
            }

            if (data.ContainsKey("relatedStationKeys")) {
                // Each element is cast to string and then to ObjectKey. ToArray always makes a new
                // array and the setter compares references, so RelatedStationKeys raises a change
                // every time the key is present, even when the keys are identical.
                RelatedStationKeys = ((JsonArray)data["relatedStationKeys"]).Select(key => (ObjectKey)(string)key).ToArray();
            }

            JsonObject sponsorUserData;
            // Sponsor models are replaced only when their keys are present; an absent key leaves
            // the previous sponsor in place rather than clearing it.
            if (data.TryGetValue("sponsorUser", out sponsorUserData)) {
                SponsorUser = ModelFactory.Load<User>(sponsorUserData);
            }

            JsonObject sponsorProfileData;
            if (data.TryGetValue("sponsorProfileObject", out sponsorProfileData)) {
                SponsorProfileObject = ModelFactory.Load<SponsoredProfile>(sponsorProfileData);
            }
        }

        #endregion

        #region IncludesOfflineKey

        public override bool IsInFavorites {
            get { return Session.CurrentUser != null && Session.CurrentUser.Collection != null ? Session.CurrentUser.Collection.IsInFavorites(this) : false; }
        }
        public override bool IsFullyInFavorites {
            get { return IsInFavorites; }
        }
        #endregion

    }
}
