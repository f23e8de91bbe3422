/*
 * Holds one account's profile, subscription and feature-flag data as an ObjectModel whose setters
 * raise change notifications only when a value really changes. Server JSON enters through
 * CopyData. It overwrites the keys a payload carries, keeps current values for most absent ones,
 * and unpacks nested blocks such as streamingAccess, productAccess and subscriptionInfo. It can
 * also start a fetch of limited-downloads data through Session. The static ObjectModelProperties
 * table maps each property name to typed accessors and a JSON name for reflection-style access.
 * Derived properties combine the stored subscription fields, the parsed features JSON and Session
 * state into access checks and localized upgrade texts.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Hyena.Json;

using Syroza.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Ipc.Messages;
using Syroza.Selbevio.Localization;
using Syroza.Selbevio.Util;

using Vernacular;

namespace Syroza.Selbevio.Data
{
	/// <summary>
	/// Besides storing fields, supplies LanguageGender so that localized text can be inflected by
	/// this user's Gender.
	/// </summary>
	public class User : ObjectModel, ILanguageGenderProvider
	{
		/// <summary>
		/// Used as the sender name of the InvalidateModelMessage that CopyData sends for the
		/// limited-downloads key.
		/// </summary>
		private const string TAG = "User";

		private string username;
		private string email;
		private string display_name;
		private string first_name;
		private string last_name;
		private Gender gender;

		private long library_version;
		private long following_count;
		private long follower_count;

		private ObjectKey heavy_rotation_radio_key;
		private ObjectKey network_heavy_rotation_radio_key;
		private ObjectKey collection_radio_key;
		private ObjectKey taste_profile_radio_key;
		private ObjectKey autoplay_key;

		private bool can_get_mobile_trial;
		private string start_trial_message;
		private string trial_done_message;
		private string location;

		private bool follows_you;
		private bool can_unfollow;

		private bool has_facebook;
		private bool has_twitter;

		private long track_count;
		private long playlist_count;

		private string iap_product_id;
		private int accepted_tos;

		private string description;
		private string stream_region;

		private DateTime last_song_play_time;

		private bool has_icon;
		private int mobile_trial_length;
		private bool is_protected;

		private string following_state;
		private bool can_get_negative_option_trial;

		private int review_count;

		private string product_access_name;
		private string payment_processor_name;

		/// <summary>
		/// With these defaults, a User built without any streamingAccess data reads as Unlimited
		/// with Subscription access, so IsSubscriber is true until CopyData stores other values.
		/// </summary>
		private SubscriptionAccessType subscription_access_type = SubscriptionAccessType.Subscription;
		private SubscriptionType subscription_type = SubscriptionType.Unlimited;
		private DateTime end_date;

		/// <summary>
		/// Upcoming access starts as Trial, which none of the IsUpcoming checks match. No upcoming
		/// plan counts until a payload's upcoming block sets one.
		/// </summary>
		SubscriptionAccessType upcoming_subscription_access_type = SubscriptionAccessType.Trial;
		SubscriptionType upcoming_subscription_type;

		/// <summary>
		/// Null until the ObjectModelProperties getter first runs; after that the same instance is
		/// shared by all readers.
		/// </summary>
		private static Dictionary <string, ObjectModelReflectionProperty> object_model_properties;

		public User (ObjectKey key) : base (key)
		{
		}

		public User (JsonObject data) : base (data)
		{
		}

		/// <summary>
		/// Obsolete with error set to true makes any direct call from compiled C# a build error,
		/// and the constructor is protected, so ordinary code builds a User only from a key or from
		/// JSON.
		/// </summary>
		[Obsolete("Moq", true)]
		protected User ()
		{
		}

		/// <summary>
		/// Reading ObjectModelProperties here forces the lazy table to be built before the four
		/// extra entries are added. Dictionary.Add throws on an existing key, so none of these
		/// names may also appear in the initializer or in the base table it copies.
		/// LockedStationName maps to the dotted path tasteProfileRadioUnlock.name, the same nested
		/// field that CopyData reads by hand.
		/// </summary>
		static User ()
		{
			// Timestamp is listed here rather than in the table initializer. It maps to the
			// "timestamp" JSON name used by its SelbevioSerializable attribute.
			ObjectModelProperties.Add ("Timestamp", new ObjectModelReflectionProperty ("Timestamp", typeof (User), typeof (DateTime), (o, v) => ((User)o).Timestamp = (DateTime)v, o => (((User)o).Timestamp), "timestamp"));
			ObjectModelProperties.Add ("Features", new ObjectModelReflectionProperty ("Features", typeof (User), typeof (string), (o, v) => ((User)o).Features = (string)v, o => (((User)o).Features), "features"));
			ObjectModelProperties.Add ("LockedStationName", new ObjectModelReflectionProperty ("LockedStationName", typeof (User), typeof (string), (o, v) => ((User)o).LockedStationName = (string)v, o => (((User)o).LockedStationName), "tasteProfileRadioUnlock.name"));
			ObjectModelProperties.Add ("LimitedDownloadsKey", new ObjectModelReflectionProperty ("LimitedDownloadsKey", typeof (User), typeof (ObjectKey), (o, v) => ((User)o).LimitedDownloadsKey = (ObjectKey)v, o => (((User)o).LimitedDownloadsKey), "limitedDownloadsKey"));
		}

		/// <summary>
		/// Each SelbevioField property in this class compares the new value with the stored one and
		/// calls NotifyPropertyChanged only on a real change, so applying the same payload twice
		/// raises no events. The attribute's JSON name matches the key that CopyData reads.
		/// </summary>
		[SelbevioField ("username")]
		public virtual string Username {
			get { return username; }
			set {
				if (value != username) {
					username = value;
					NotifyPropertyChanged ("Username");
				}
			}
		}

		[SelbevioField ("email")]
		public virtual string Email {
			get { return email; }
			set {
				if (value != email) {
					email = value;
					NotifyPropertyChanged ("Email");
				}
			}
		}

		[SelbevioField ("displayName")]
		public virtual string DisplayName {
			get { return display_name; }
			set {
				if (value != display_name) {
					display_name = value;
					NotifyPropertyChanged ("DisplayName");
				}
			}
		}

		[SelbevioField ("firstName")]
		public virtual string FirstName {
			get { return first_name; }
			set {
				if (value != first_name) {
					first_name = value;
					NotifyPropertyChanged ("FirstName");
				}
			}
		}

		[SelbevioField ("lastName")]
		public virtual string LastName {
			get { return last_name; }
			set {
				if (value != last_name) {
					last_name = value;
					NotifyPropertyChanged ("LastName");
				}
			}
		}

		/// <summary>
		/// CopyData does not read this through GetValueOrFallback; its gender block maps
		/// single-letter codes onto this enum.
		/// </summary>
		[SelbevioField ("gender")]
		public virtual Gender Gender {
			get { return gender; }
			set {
				if (value != gender) {
					gender = value;
					NotifyPropertyChanged ("Gender");
				}
			}
		}

		[SelbevioField ("libraryVersion")]
		public virtual long LibraryVersion {
			get { return library_version; }
			set {
				if (value != library_version) {
					library_version = value;
					NotifyPropertyChanged ("LibraryVersion");
				}
			}
		}

		[SelbevioField ("followingCount")]
		public virtual long FollowingCount {
			get { return following_count; }
			set {
				if (value != following_count) {
					following_count = value;
					NotifyPropertyChanged ("FollowingCount");
				}
			}
		}

		[SelbevioField ("followerCount")]
		public virtual long FollowerCount {
			get { return follower_count; }
			set {
				if (value != follower_count) {
					follower_count = value;
					NotifyPropertyChanged ("FollowerCount");
				}
			}
		}

		/// <summary>
		/// The radio and autoplay keys are read in CopyData with data.GetKey, which is passed the
		/// current key along with the JSON name.
		/// </summary>
		[SelbevioField ("heavyRotationKey")]
		public virtual ObjectKey HeavyRotationRadioKey {
			get { return heavy_rotation_radio_key; }
			set {
				if (value != heavy_rotation_radio_key) {
					heavy_rotation_radio_key = value;
					NotifyPropertyChanged ("HeavyRotationRadioKey");
				}
			}
		}

		[SelbevioField ("networkHeavyRotationKey")]
		public virtual ObjectKey NetworkHeavyRotationRadioKey {
			get { return network_heavy_rotation_radio_key; }
			set {
				if (value != network_heavy_rotation_radio_key) {
					network_heavy_rotation_radio_key = value;
					NotifyPropertyChanged ("NetworkHeavyRotationRadioKey");
				}
			}
		}

		[SelbevioField ("collectionKey")]
		public virtual ObjectKey CollectionRadioKey {
			get { return collection_radio_key; }
			set {
				if (value != collection_radio_key) {
					collection_radio_key = value;
					NotifyPropertyChanged ("CollectionRadioKey");
				}
			}
		}

		[SelbevioField ("tasteProfileKey")]
		public virtual ObjectKey TasteProfileRadioKey {
			get { return taste_profile_radio_key; }
			set {
				if (value != taste_profile_radio_key) {
					taste_profile_radio_key = value;
					NotifyPropertyChanged ("TasteProfileRadioKey");
				}
			}
		}

		[SelbevioField ("autoplayKey")]
		public virtual ObjectKey AutoplayKey {
			get { return autoplay_key; }
			set {
				if (value != autoplay_key) {
					autoplay_key = value;
					NotifyPropertyChanged ("AutoplayKey");
				}
			}
		}

		[SelbevioField ("canGetMobileTrial")]
		public virtual bool CanGetMobileTrial {
			get { return can_get_mobile_trial; }
			set {
				if (value != can_get_mobile_trial) {
					can_get_mobile_trial = value;
					NotifyPropertyChanged ("CanGetMobileTrial");
				}
			}
		}

		[SelbevioField ("startTrialMessage")]
		public virtual string StartTrialMessage {
			get { return start_trial_message; }
			set {
				if (value != start_trial_message) {
					start_trial_message = value;
					NotifyPropertyChanged ("StartTrialMessage");
				}
			}
		}

		[SelbevioField ("trialDoneMessage")]
		public virtual string TrialDoneMessage {
			get { return trial_done_message; }
			set {
				if (value != trial_done_message) {
					trial_done_message = value;
					NotifyPropertyChanged ("TrialDoneMessage");
				}
			}
		}

		[SelbevioField ("location")]
		public virtual string Location {
			get { return location; }
			set {
				if (value != location) {
					location = value;
					NotifyPropertyChanged ("Location");
				}
			}
		}

		[SelbevioField ("followsYou")]
		public virtual bool FollowsYou {
			get { return follows_you; }
			set {
				if (value != follows_you) {
					follows_you = value;
					NotifyPropertyChanged ("FollowsYou");
				}
			}
		}

		[SelbevioField ("canUnfollow")]
		public virtual bool CanUnfollow {
			get { return can_unfollow; }
			set {
				if (value != can_unfollow) {
					can_unfollow = value;
					NotifyPropertyChanged ("CanUnfollow");
				}
			}
		}

		[SelbevioField ("hasFacebook")]
		public virtual bool HasFacebook {
			get { return has_facebook; }
			set {
				if (value != has_facebook) {
					has_facebook = value;
					NotifyPropertyChanged ("HasFacebook");
				}
			}
		}

		[SelbevioField ("hasTwitter")]
		public virtual bool HasTwitter {
			get { return has_twitter; }
			set {
				if (value != has_twitter) {
					has_twitter = value;
					NotifyPropertyChanged ("HasTwitter");
				}
			}
		}

		[SelbevioField ("trackCount")]
		public virtual long TrackCount {
			get { return track_count; }
			set {
				if (value != track_count) {
					track_count = value;
					NotifyPropertyChanged ("TrackCount");
				}
			}
		}

		[SelbevioField ("playlistCount")]
		public virtual long PlaylistCount {
			get { return playlist_count; }
			set {
				if (value != playlist_count) {
					playlist_count = value;
					NotifyPropertyChanged ("PlaylistCount");
				}
			}
		}

		[SelbevioField ("iapProductId")]
		public virtual string IapProductId {
			get { return iap_product_id; }
			set {
				if (value != iap_product_id) {
					iap_product_id = value;
					NotifyPropertyChanged ("IapProductId");
				}
			}
		}

		/// <summary>
		/// CopyData stores the payload's acceptedTOS when present. Otherwise it turns a stored 0
		/// into 1, so after any copy this is never left at 0 by a payload without the key.
		/// </summary>
		[SelbevioField ("acceptedTOS")]
		public virtual int AcceptedTos {
			get { return accepted_tos; }
			set {
				if (value != accepted_tos) {
					accepted_tos = value;
					NotifyPropertyChanged ("AcceptedTos");
				}
			}
		}

		[SelbevioField ("description")]
		public virtual string Description {
			get { return description; }
			set {
				if (value != description) {
					description = value;
					NotifyPropertyChanged ("Description");
				}
			}
		}

		[SelbevioField ("streamRegion")]
		public virtual string StreamRegion {
			get { return stream_region; }
			set {
				if (value != stream_region) {
					stream_region = value;
					NotifyPropertyChanged ("StreamRegion");
				}
			}
		}

		/// <summary>
		/// Replaced in CopyData only when the payload contains lastSongPlayTime.
		/// </summary>
		[SelbevioField ("lastSongPlayTime")]
		public virtual DateTime LastSongPlayTime {
			get { return last_song_play_time; }
			set {
				if (value != last_song_play_time) {
					last_song_play_time = value;
					NotifyPropertyChanged ("LastSongPlayTime");
				}
			}
		}

		[SelbevioField ("hasIcon")]
		public virtual bool HasIcon {
			get { return has_icon; }
			set {
				if (value != has_icon) {
					has_icon = value;
					NotifyPropertyChanged ("HasIcon");
				}
			}
		}

		[SelbevioField ("mobileTrialLength")]
		public virtual int MobileTrialLength {
			get { return mobile_trial_length; }
			set {
				if (value != mobile_trial_length) {
					mobile_trial_length = value;
					NotifyPropertyChanged ("MobileTrialLength");
				}
			}
		}

		[SelbevioField ("isProtected")]
		public virtual bool IsProtected {
			get { return is_protected; }
			set {
				if (value != is_protected) {
					is_protected = value;
					NotifyPropertyChanged ("IsProtected");
				}
			}
		}

		/// <summary>
		/// Unlike most fields, CopyData reads this with GetValueOrDefault rather than a fallback. A
		/// payload without followingState therefore replaces it with the default, and IsFollowing
		/// and IsFollowPending both turn false.
		/// </summary>
		[SelbevioField ("followingState")]
		public virtual string FollowingState {
			get { return following_state; }
			set {
				if (value != following_state) {
					following_state = value;
					NotifyPropertyChanged ("FollowingState");
				}
			}
		}

		/// <summary>
		/// The static CanCurrentUserGetNegativeOptionTrial reads this flag on Session.CurrentUser,
		/// not on whichever User shows a message, and it picks the trial wording in the text
		/// properties.
		/// </summary>
		[SelbevioField ("canGetNegativeOptionTrial")]
		public virtual bool CanGetNegativeOptionTrial {
			get { return can_get_negative_option_trial; }
			set {
				if (value != can_get_negative_option_trial) {
					can_get_negative_option_trial = value;
					NotifyPropertyChanged ("CanGetNegativeOptionTrial");
				}
			}
		}

		[SelbevioField ("reviewCount")]
		public virtual int ReviewCount {
			get { return review_count; }
			set {
				if (value != review_count) {
					review_count = value;
					NotifyPropertyChanged ("ReviewCount");
				}
			}
		}

		/// <summary>
		/// Filled from the name of the first productAccess entry only; IsPlusSubscriber compares it
		/// with "plus".
		/// </summary>
		[SelbevioField ("productAccessName")]
		public virtual string ProductAccessName {
			get { return product_access_name; }
			set {
				if (value != product_access_name) {
					product_access_name = value;
					NotifyPropertyChanged ("ProductAccessName");
				}
			}
		}

		/// <summary>
		/// Filled from subscriptionInfo.paymentProfile.processorName; IsIAP checks it against one
		/// exact name.
		/// </summary>
		[SelbevioField ("paymentProcessorName")]
		public virtual string PaymentProcessorName {
			get { return payment_processor_name; }
			set {
				if (value != payment_processor_name) {
					payment_processor_name = value;
					NotifyPropertyChanged ("PaymentProcessorName");
				}
			}
		}

		/// <summary>
		/// CopyData parses this from the string in streamingAccess.current with
		/// StringEnum.TryParse. An absent or unparseable string leaves the stored value as it was.
		/// </summary>
		[SelbevioField ("subscriptionAccessType")]
		public virtual SubscriptionAccessType SubscriptionAccessType {
			get { return subscription_access_type; }
			set {
				if (value != subscription_access_type) {
					subscription_access_type = value;
					NotifyPropertyChanged ("SubscriptionAccessType");
				}
			}
		}

		/// <summary>
		/// The payload carries this as an integer that is cast straight to the enum, so a number
		/// with no named member is stored as is.
		/// </summary>
		[SelbevioField ("subscriptionType")]
		public virtual SubscriptionType SubscriptionType {
			get { return subscription_type; }
			set {
				if (value != subscription_type) {
					subscription_type = value;
					NotifyPropertyChanged ("SubscriptionType");
				}
			}
		}

		/// <summary>
		/// HasEndDate treats DateTime's default as "no end date", and EndDateNotPassed compares
		/// this with DateTime.UtcNow.
		/// </summary>
		[SelbevioField ("endDate")]
		public virtual DateTime EndDate {
			get { return end_date; }
			set {
				if (value != end_date) {
					end_date = value;
					NotifyPropertyChanged ("EndDate");
				}
			}
		}

		/// <summary>
		/// Set only from streamingAccess.upcoming. A payload without that block leaves the upcoming
		/// values of an earlier payload in place.
		/// </summary>
		[SelbevioField ("upcomingSubscriptionAccessType")]
		public virtual SubscriptionAccessType UpcomingSubscriptionAccessType {
			get { return upcoming_subscription_access_type; }
			set {
				if (value != upcoming_subscription_access_type) {
					upcoming_subscription_access_type = value;
					NotifyPropertyChanged ("UpcomingSubscriptionAccessType");
				}
			}
		}

		[SelbevioField ("upcomingSubscriptionType")]
		public virtual SubscriptionType UpcomingSubscriptionType {
			get { return upcoming_subscription_type; }
			set {
				if (value != upcoming_subscription_type) {
					upcoming_subscription_type = value;
					NotifyPropertyChanged ("UpcomingSubscriptionType");
				}
			}
		}

		/// <summary>
		/// Built on first read as a copy of the base ObjectModel table plus one entry per
		/// SelbevioField property here. Each entry holds the property name, the owning and value
		/// types, a setter and getter that cast to User, and the JSON name. The setters unbox v
		/// directly, so a boxed value of another type, such as an int for a long property, throws
		/// InvalidCastException.
		/// </summary>
		public static Dictionary <string, ObjectModelReflectionProperty> ObjectModelProperties {
			get {
				return object_model_properties ?? (object_model_properties = new Dictionary <string, ObjectModelReflectionProperty> (ObjectModel.ObjectModelProperties) {
					{ "Username", new ObjectModelReflectionProperty ("Username", typeof (User), typeof (string), (o, v) => ((User)o).Username = (string)v, o => (((User)o).Username), "username") },
					{ "Email", new ObjectModelReflectionProperty ("Email", typeof (User), typeof (string), (o, v) => ((User)o).Email = (string)v, o => (((User)o).Email), "email") },
					{ "DisplayName", new ObjectModelReflectionProperty ("DisplayName", typeof (User), typeof (string), (o, v) => ((User)o).DisplayName = (string)v, o => (((User)o).DisplayName), "displayName") },
					{ "FirstName", new ObjectModelReflectionProperty ("FirstName", typeof (User), typeof (string), (o, v) => ((User)o).FirstName = (string)v, o => (((User)o).FirstName), "firstName") },
					{ "LastName", new ObjectModelReflectionProperty ("LastName", typeof (User), typeof (string), (o, v) => ((User)o).LastName = (string)v, o => (((User)o).LastName), "lastName") },
					{ "Gender", new ObjectModelReflectionProperty ("Gender", typeof (User), typeof (Gender), (o, v) => ((User)o).Gender = (Gender)v, o => (((User)o).Gender), "gender") },
					{ "LibraryVersion", new ObjectModelReflectionProperty ("LibraryVersion", typeof (User), typeof (long), (o, v) => ((User)o).LibraryVersion = (long)v, o => (((User)o).LibraryVersion), "libraryVersion") },
					{ "FollowingCount", new ObjectModelReflectionProperty ("FollowingCount", typeof (User), typeof (long), (o, v) => ((User)o).FollowingCount = (long)v, o => (((User)o).FollowingCount), "followingCount") },
					{ "FollowerCount", new ObjectModelReflectionProperty ("FollowerCount", typeof (User), typeof (long), (o, v) => ((User)o).FollowerCount = (long)v, o => (((User)o).FollowerCount), "followerCount") },
					{ "HeavyRotationRadioKey", new ObjectModelReflectionProperty ("HeavyRotationRadioKey", typeof (User), typeof (ObjectKey), (o, v) => ((User)o).HeavyRotationRadioKey = (ObjectKey)v, o => (((User)o).HeavyRotationRadioKey), "heavyRotationKey") },
					{ "NetworkHeavyRotationRadioKey", new ObjectModelReflectionProperty ("NetworkHeavyRotationRadioKey", typeof (User), typeof (ObjectKey), (o, v) => ((User)o).NetworkHeavyRotationRadioKey = (ObjectKey)v, o => (((User)o).NetworkHeavyRotationRadioKey), "networkHeavyRotationKey") },
					{ "CollectionRadioKey", new ObjectModelReflectionProperty ("CollectionRadioKey", typeof (User), typeof (ObjectKey), (o, v) => ((User)o).CollectionRadioKey = (ObjectKey)v, o => (((User)o).CollectionRadioKey), "collectionKey") },
					{ "TasteProfileRadioKey", new ObjectModelReflectionProperty ("TasteProfileRadioKey", typeof (User), typeof (ObjectKey), (o, v) => ((User)o).TasteProfileRadioKey = (ObjectKey)v, o => (((User)o).TasteProfileRadioKey), "tasteProfileKey") },
					{ "AutoplayKey", new ObjectModelReflectionProperty ("AutoplayKey", typeof (User), typeof (ObjectKey), (o, v) => ((User)o).AutoplayKey = (ObjectKey)v, o => (((User)o).AutoplayKey), "autoplayKey") },
					{ "CanGetMobileTrial", new ObjectModelReflectionProperty ("CanGetMobileTrial", typeof (User), typeof (bool), (o, v) => ((User)o).CanGetMobileTrial = (bool)v, o => (((User)o).CanGetMobileTrial), "canGetMobileTrial") },
					{ "StartTrialMessage", new ObjectModelReflectionProperty ("StartTrialMessage", typeof (User), typeof (string), (o, v) => ((User)o).StartTrialMessage = (string)v, o => (((User)o).StartTrialMessage), "startTrialMessage") },
					{ "TrialDoneMessage", new ObjectModelReflectionProperty ("TrialDoneMessage", typeof (User), typeof (string), (o, v) => ((User)o).TrialDoneMessage = (string)v, o => (((User)o).TrialDoneMessage), "trialDoneMessage") },
					{ "Location", new ObjectModelReflectionProperty ("Location", typeof (User), typeof (string), (o, v) => ((User)o).Location = (string)v, o => (((User)o).Location), "location") },
					{ "FollowsYou", new ObjectModelReflectionProperty ("FollowsYou", typeof (User), typeof (bool), (o, v) => ((User)o).FollowsYou = (bool)v, o => (((User)o).FollowsYou), "followsYou") },
					{ "CanUnfollow", new ObjectModelReflectionProperty ("CanUnfollow", typeof (User), typeof (bool), (o, v) => ((User)o).CanUnfollow = (bool)v, o => (((User)o).CanUnfollow), "canUnfollow") },
					{ "HasFacebook", new ObjectModelReflectionProperty ("HasFacebook", typeof (User), typeof (bool), (o, v) => ((User)o).HasFacebook = (bool)v, o => (((User)o).HasFacebook), "hasFacebook") },
					{ "HasTwitter", new ObjectModelReflectionProperty ("HasTwitter", typeof (User), typeof (bool), (o, v) => ((User)o).HasTwitter = (bool)v, o => (((User)o).HasTwitter), "hasTwitter") },
					{ "TrackCount", new ObjectModelReflectionProperty ("TrackCount", typeof (User), typeof (long), (o, v) => ((User)o).TrackCount = (long)v, o => (((User)o).TrackCount), "trackCount") },
					{ "PlaylistCount", new ObjectModelReflectionProperty ("PlaylistCount", typeof (User), typeof (long), (o, v) => ((User)o).PlaylistCount = (long)v, o => (((User)o).PlaylistCount), "playlistCount") },
					{ "IapProductId", new ObjectModelReflectionProperty ("IapProductId", typeof (User), typeof (string), (o, v) => ((User)o).IapProductId = (string)v, o => (((User)o).IapProductId), "iapProductId") },
					{ "AcceptedTos", new ObjectModelReflectionProperty ("AcceptedTos", typeof (User), typeof (int), (o, v) => ((User)o).AcceptedTos = (int)v, o => (((User)o).AcceptedTos), "acceptedTOS") },
					{ "Description", new ObjectModelReflectionProperty ("Description", typeof (User), typeof (string), (o, v) => ((User)o).Description = (string)v, o => (((User)o).Description), "description") },
					{ "StreamRegion", new ObjectModelReflectionProperty ("StreamRegion", typeof (User), typeof (string), (o, v) => ((User)o).StreamRegion = (string)v, o => (((User)o).StreamRegion), "streamRegion") },
					{ "LastSongPlayTime", new ObjectModelReflectionProperty ("LastSongPlayTime", typeof (User), typeof (DateTime), (o, v) => ((User)o).LastSongPlayTime = (DateTime)v, o => (((User)o).LastSongPlayTime), "lastSongPlayTime") },
					{ "HasIcon", new ObjectModelReflectionProperty ("HasIcon", typeof (User), typeof (bool), (o, v) => ((User)o).HasIcon = (bool)v, o => (((User)o).HasIcon), "hasIcon") },
					{ "MobileTrialLength", new ObjectModelReflectionProperty ("MobileTrialLength", typeof (User), typeof (int), (o, v) => ((User)o).MobileTrialLength = (int)v, o => (((User)o).MobileTrialLength), "mobileTrialLength") },
					{ "IsProtected", new ObjectModelReflectionProperty ("IsProtected", typeof (User), typeof (bool), (o, v) => ((User)o).IsProtected = (bool)v, o => (((User)o).IsProtected), "isProtected") },
					{ "FollowingState", new ObjectModelReflectionProperty ("FollowingState", typeof (User), typeof (string), (o, v) => ((User)o).FollowingState = (string)v, o => (((User)o).FollowingState), "followingState") },
					{ "CanGetNegativeOptionTrial", new ObjectModelReflectionProperty ("CanGetNegativeOptionTrial", typeof (User), typeof (bool), (o, v) => ((User)o).CanGetNegativeOptionTrial = (bool)v, o => (((User)o).CanGetNegativeOptionTrial), "canGetNegativeOptionTrial") },
					{ "ReviewCount", new ObjectModelReflectionProperty ("ReviewCount", typeof (User), typeof (int), (o, v) => ((User)o).ReviewCount = (int)v, o => (((User)o).ReviewCount), "reviewCount") },
					{ "ProductAccessName", new ObjectModelReflectionProperty ("ProductAccessName", typeof (User), typeof (string), (o, v) => ((User)o).ProductAccessName = (string)v, o => (((User)o).ProductAccessName), "productAccessName") },
					{ "PaymentProcessorName", new ObjectModelReflectionProperty ("PaymentProcessorName", typeof (User), typeof (string), (o, v) => ((User)o).PaymentProcessorName = (string)v, o => (((User)o).PaymentProcessorName), "paymentProcessorName") },
					{ "SubscriptionAccessType", new ObjectModelReflectionProperty ("SubscriptionAccessType", typeof (User), typeof (SubscriptionAccessType), (o, v) => ((User)o).SubscriptionAccessType = (SubscriptionAccessType)v, o => (((User)o).SubscriptionAccessType), "subscriptionAccessType") },
					{ "SubscriptionType", new ObjectModelReflectionProperty ("SubscriptionType", typeof (User), typeof (SubscriptionType), (o, v) => ((User)o).SubscriptionType = (SubscriptionType)v, o => (((User)o).SubscriptionType), "subscriptionType") },
					{ "EndDate", new ObjectModelReflectionProperty ("EndDate", typeof (User), typeof (DateTime), (o, v) => ((User)o).EndDate = (DateTime)v, o => (((User)o).EndDate), "endDate") },
					{ "UpcomingSubscriptionAccessType", new ObjectModelReflectionProperty ("UpcomingSubscriptionAccessType", typeof (User), typeof (SubscriptionAccessType), (o, v) => ((User)o).UpcomingSubscriptionAccessType = (SubscriptionAccessType)v, o => (((User)o).UpcomingSubscriptionAccessType), "upcomingSubscriptionAccessType") },
					{ "UpcomingSubscriptionType", new ObjectModelReflectionProperty ("UpcomingSubscriptionType", typeof (User), typeof (SubscriptionType), (o, v) => ((User)o).UpcomingSubscriptionType = (SubscriptionType)v, o => (((User)o).UpcomingSubscriptionType), "upcomingSubscriptionType") }
				});
			}
		}

		/// <summary>
		/// Created on first read by Session.CreateCollectionForUser and then cached for the life of
		/// this object; CopyData does not reset it.
		/// </summary>
		private Collection collection;
		public virtual Collection Collection {
			get {
				return collection ?? (collection = Session.CreateCollectionForUser(this));
			}
		}

		/// <summary>
		/// Built on first read from this user's ObjectKey, the session implementation and the web
		/// service, then cached.
		/// </summary>
		private Playlists playlists;
		public Playlists Playlists {
			get {
				return playlists ?? (playlists = new Playlists (ObjectKey, Session.Implementation, SelbevioServices.WebService));
			}
		}

		/// <summary>
		/// Assigned only in CopyData from futureTimelineInfo. While it is null,
		/// FormattedNegativeOptionLength uses 30 days.
		/// </summary>
		private FutureSubscriptionTimeline future_subscription_timeline;
		public FutureSubscriptionTimeline FutureSubscriptionTimeline {
			get { return future_subscription_timeline; }
		}

		/// <summary>
		/// DisplayName wins whenever it is not null, even if empty. Otherwise first and last name
		/// are joined and trimmed: FirstName "Ann" with LastName null gives "Ann ", then "Ann";
		/// both null give "". Assignments through the setter are discarded.
		/// </summary>
		public override string Name {
			get { return DisplayName ?? (FirstName + " " + LastName).Trim (); }
			set {}
		}

		/// <summary>
		/// Session.OverrideToFreeRadio vetoes every route to unlimited access; otherwise any one of
		/// IsSubscriber, IsCompedUnlimited or IsInTrial is enough.
		/// </summary>
		public bool HasUnlimited {
			get { return !Session.OverrideToFreeRadio && (IsSubscriber || IsCompedUnlimited || IsInTrial); }
		}

		/// <summary>
		/// Two ways qualify. The first is a current Unlimited or FamilyPlan type with Subscription
		/// access. The second is a current Unlimited trial whose upcoming plan is a subscription.
		/// Example: access Trial, type Unlimited, upcoming Subscription with FamilyPlan gives
		/// subscriber false, trial true, result true.
		/// </summary>
		public bool IsSubscriber {
			get {
				bool subscriber = SubscriptionType == SubscriptionType.Unlimited || SubscriptionType == SubscriptionType.FamilyPlan;
				subscriber &= SubscriptionAccessType == SubscriptionAccessType.Subscription;
				bool trial = SubscriptionType == SubscriptionType.Unlimited && SubscriptionAccessType == SubscriptionAccessType.Trial;
				trial &= IsUpcomingSubscriber;
				return subscriber || trial;
			}
		}

		/// <summary>
		/// &amp;&amp; binds tighter than ||, so this is the override or (end date not passed and
		/// access FreeRadio). The override alone is enough, whatever EndDate holds.
		/// </summary>
		public bool IsFreeRadio {
			get { return Session.OverrideToFreeRadio || EndDateNotPassed && SubscriptionAccessType == SubscriptionAccessType.FreeRadio; }
		}

		/// <summary>
		/// Mirrors IsSubscriber for complimentary access: current Comp with Unlimited, or a current
		/// Unlimited trial whose upcoming plan is Comp with Unlimited.
		/// </summary>
		public bool IsCompedUnlimited {
			get {
				bool comped = SubscriptionAccessType == SubscriptionAccessType.Comp && SubscriptionType == SubscriptionType.Unlimited;
				bool trial = SubscriptionType == SubscriptionType.Unlimited && SubscriptionAccessType == SubscriptionAccessType.Trial;
				trial &= IsUpcomingCompedUnlimited;
				return comped || trial;
			}
		}

		/// <summary>
		/// Covers the Unlimited trial case that the two checks above leave out. With Trial access
		/// and Unlimited type, exactly one of IsInTrial, the trial clause of IsSubscriber, or that
		/// of IsCompedUnlimited holds, decided by the upcoming plan.
		/// </summary>
		public bool IsInTrial {
			get { return SubscriptionAccessType == SubscriptionAccessType.Trial && SubscriptionType == SubscriptionType.Unlimited && !(IsUpcomingSubscriber || IsUpcomingCompedUnlimited); }
		}

		public bool IsPlusSubscriber {
			get { return (ProductAccessName == "plus"); }
		}

		/// <summary>
		/// Compares the processor name exactly, case included; a null name gives false.
		/// </summary>
		public bool IsIAP {
			get { return PaymentProcessorName == "iTunesConnect"; }
		}

		public bool IsUpcomingSubscriber {
			get { return UpcomingSubscriptionAccessType == SubscriptionAccessType.Subscription && (UpcomingSubscriptionType == SubscriptionType.Unlimited || UpcomingSubscriptionType == SubscriptionType.FamilyPlan); }
		}

		public bool IsUpcomingCompedUnlimited {
			get { return UpcomingSubscriptionAccessType == SubscriptionAccessType.Comp && UpcomingSubscriptionType == SubscriptionType.Unlimited; }
		}

		/// <summary>
		/// Needs both upcoming fields to be None; the Trial default of the upcoming access type
		/// never matches.
		/// </summary>
		public bool IsUpcomingFreeRadio {
		       get { return UpcomingSubscriptionAccessType == SubscriptionAccessType.None && UpcomingSubscriptionType == SubscriptionType.None; }
		}

		/// <summary>
		/// True only when no current or upcoming access check holds. Example: no override, current
		/// access FreeRadio with an EndDate in the past, upcoming fields untouched, and
		/// ProductAccessName not "plus" gives true. Setting Session.OverrideToFreeRadio makes
		/// IsFreeRadio true, and this then turns false.
		/// </summary>
		public bool IsFreeUserWithNoAccess {
			get { return !(IsUpcomingFreeRadio || IsUpcomingSubscriber || IsUpcomingCompedUnlimited || IsCompedUnlimited || IsSubscriber || IsFreeRadio || IsPlusSubscriber || IsInTrial); }
		}

		/// <summary>
		/// Both sides go through ToUniversalTime, so an EndDate still at DateTime's default
		/// compares equal and gives false; other values count as an end date.
		/// </summary>
		public bool HasEndDate {
			get { return EndDate.ToUniversalTime () != default (DateTime).ToUniversalTime (); }
		}

		/// <summary>
		/// True while EndDate is later than the current UTC time, or when no end date is set.
		/// DateTime comparison uses ticks and ignores Kind, so a local-kind EndDate is compared as
		/// if it were UTC.
		/// </summary>
		private bool EndDateNotPassed {
			get { return EndDate > DateTime.UtcNow || !HasEndDate;}
		}

		/// <summary>
		/// CopyData sets this to DateTime.UtcNow on every call, so it marks when data was last
		/// copied in, not a value from the payload.
		/// </summary>
		private DateTime timestamp;
		[SelbevioSerializable ("timestamp")]
		public DateTime Timestamp {
			get { return timestamp; }
			set {
				if (timestamp != value) {
					timestamp = value;
					NotifyPropertyChanged ("Timestamp");
				}
			}
		}

		/// <summary>
		/// PreferNotToSay and Unspecified both fall through to Neutral.
		/// </summary>
		public LanguageGender LanguageGender {
			get {
				switch (Gender) {
					case Gender.Male:
						return LanguageGender.Masculine;

					case Gender.Female:
						return LanguageGender.Feminine;

					default:
						return LanguageGender.Neutral;
				}
			}
		}

		/// <summary>
		/// Returns false on every read; nothing in this class sets it.
		/// </summary>
		public bool ShowActionButtons {
			get { return false; }
		}

		private bool has_sponsored_profile;
		public virtual bool HasSponsoredProfile {
			get { return has_sponsored_profile; }
			set {
				if (value != has_sponsored_profile) {
					has_sponsored_profile = value;
					NotifyPropertyChanged ("HasSponsoredProfile");
				}
			}
		}

		private SponsoredProfile sponsored_profile;
		public SponsoredProfile SponsoredProfile {
			get { return sponsored_profile; }
			set {
				if (value != sponsored_profile) {
					sponsored_profile = value;
					NotifyPropertyChanged ("SponsoredProfile");
				}
			}
		}

		/// <summary>
		/// Replaced only when a payload carries prefs; otherwise the earlier object, or null,
		/// remains. The private setter raises no change notification.
		/// </summary>
		public UserPrefs UserPrefs { get; private set; }

		/// <summary>
		/// CopyData assigns a freshly built array whenever artistAccountArtists.items is present.
		/// The reference check therefore sees a change and notifies each time, even when the
		/// artists are the same.
		/// </summary>
		private Artist[] artist_account_artists;
		public virtual Artist[] ArtistAccountArtists {
			get { return artist_account_artists; }
			set {
				if (value != artist_account_artists) {
					artist_account_artists = value;
					NotifyPropertyChanged ("ArtistAccountArtists");
				}
			}
		}

		/// <summary>
		/// Parsed from Features on first read and cached. The Features setter clears the cache
		/// through ResetFeaturesJson, so the next read parses the new string. While Features is
		/// null this stays null, and each flag reader that checks it returns false.
		/// </summary>
		private JsonObject features_json;
		private JsonObject FeaturesJson {
			get {
				if (features_json == null && Features != null) {
					features_json = JsonObject.FromString (Features);
				}
				return features_json;
			}
			set {
				features_json = value;
			}
		}

		/// <summary>
		/// Parses Features anew on every call instead of using the FeaturesJson cache. It is true
		/// when either dakota2 or recommendations_reorder is set.
		/// </summary>
		public bool HasRecommendationsReorder {
			get {
				if (Features == null) {
					return false;
				}
				var json = JsonObject.FromString (Features);
				return json.GetValueOrDefault <bool> ("dakota2") ||
					json.GetValueOrDefault <bool> ("recommendations_reorder");
			}
		}

		/// <summary>
		/// The flag readers from here on each read one boolean from the cached features JSON by
		/// key, after a null check.
		/// </summary>
		public bool HasMusicFeed {
			get {
				if (FeaturesJson == null) {
					return false;
				}
				return FeaturesJson.GetValueOrDefault <bool> ("music_feed");
			}
		}

		public bool HasRecentActivity {
			get {
				if (FeaturesJson == null) {
					return false;
				}
				return FeaturesJson.GetValueOrDefault <bool> ("recent_activity");
			}
		}

		public bool HasUseAac {
			get {
				if (FeaturesJson == null) {
					return false;
				}
				return FeaturesJson.GetValueOrDefault <bool> ("use_aac");
			}
		}

		public bool HasMobileAacSettings {
			get {
				if (FeaturesJson == null) {
					return false;
				}
				return FeaturesJson.GetValueOrDefault <bool> ("mobile_aac_settings");
			}
		}

		public bool HasAdvancedSettings {
			get {
				if (FeaturesJson == null) {
					return false;
				}
				return FeaturesJson.GetValueOrDefault <bool> ("mobile_advanced_settings");
			}
		}

		/// <summary>
		/// dakota2 works as a master switch here and in HasBrowse, HasNewLeftNav and
		/// HasRecommendationsReorder: it turns each on whatever that feature's own key holds.
		/// </summary>
		public bool HasPopular {
			get {
				if (FeaturesJson == null) {
					return false;
				}
				return FeaturesJson.GetValueOrDefault <bool> ("dakota2") ||
					FeaturesJson.GetValueOrDefault <bool> ("popular_page");
			}
		}

		public bool HasBrowse {
			get {
				if (FeaturesJson == null) {
					return false;
				}
				return FeaturesJson.GetValueOrDefault <bool> ("dakota2") ||
					FeaturesJson.GetValueOrDefault <bool> ("browse_page");
			}
		}

		public bool HasNewLeftNav {
			get {
				if (FeaturesJson == null) {
					return false;
				}
				return FeaturesJson.GetValueOrDefault <bool> ("dakota2");
			}
		}

		public bool HasCommentThreads {
			get {
				if (FeaturesJson == null) {
					return false;
				}
				return FeaturesJson.GetValueOrDefault <bool> ("comment_threads");
			}
		}

		/// <summary>
		/// Exact, case-sensitive match with FollowingState; any other value, including null, is
		/// neither following nor pending.
		/// </summary>
		public bool IsFollowing {
			get { return FollowingState == "approved"; }
		}

		public bool IsFollowPending {
			get { return FollowingState == "pending"; }
		}
		public bool CanShowNewOnboardingScreen {
			get {
				if (FeaturesJson == null) {
					return false;
				}
				return FeaturesJson.GetValueOrDefault <bool> ("new_onboarding_screen");
			}
		}

		public bool LandingPageIsBrowse {
			get {
				if (FeaturesJson == null) {
					return false;
				}
				return FeaturesJson.GetValueOrDefault <bool> ("landing_page_is_browse");
			}
		}
		public bool CanShowLongPressTutorial {
			get {
				if (FeaturesJson == null) {
					return false;
				}
				return FeaturesJson.GetValueOrDefault <bool> ("long_press_tutorial");
			}
		}
		public bool UseThorBackground {
			get {
				if (FeaturesJson == null) {
					return false;
				}
				return FeaturesJson.GetValueOrDefault <bool> ("thor_mobile_background_image");
			}
		}

		public bool ShowCatalogLabels {
			get {
				if (FeaturesJson == null) {
					return false;
				}
				return FeaturesJson.GetValueOrDefault <bool> ("mobile_catalog_labels");
			}
		}

		public bool SelbevioLiveAvailable {
			get {
				if (FeaturesJson == null) {
					return false;
				}
				return FeaturesJson.GetValueOrDefault <bool> ("selbevio_live");
			}
		}

		public bool ShowStationVotingOptions {
			get {
				if (FeaturesJson == null) {
					return false;
				}
				return FeaturesJson.GetValueOrDefault <bool> ("mobile_station_voting_options");
			}
		}

		public bool CanViewInappNotifications {
			get {
				if (FeaturesJson == null) {
					return false;
				}
				return FeaturesJson.GetValueOrDefault <bool> ("mobile_inapp_notifications");
			}
		}

		public bool BrowseRename {
			get {
				if (FeaturesJson == null) {
					return false;
				}
				return FeaturesJson.GetValueOrDefault <bool> ("browse_rename");
			}
		}

		public bool BrowseOn {
			get {
				if (FeaturesJson == null) {
					return false;
				}
				return FeaturesJson.GetValueOrDefault <bool> ("browse_on");
			}
		}

		/// <summary>
		/// Falls back to IconUriString when the base value is null. Readers, including CopyData's
		/// own fallback read of icon500, then see the icon URI when no large icon is stored. An
		/// empty string is not null and is returned as is; CopyData replaces empty or whitespace
		/// values separately.
		/// </summary>
		public override string BigIconString {
			get {
				return base.BigIconString != null
					? base.BigIconString
					: IconUriString;
			}
			set {
				base.BigIconString = value;
			}
		}

		/// <summary>
		/// Filled from tasteProfileRadioUnlock.unlockCount in CopyData. Neither this nor
		/// StationIconUri has an entry in ObjectModelProperties.
		/// </summary>
		private long station_unlock_count;
		public long StationUnlockCount
		{
			get { return station_unlock_count; }
			set {
				if (value != station_unlock_count)
				{
					station_unlock_count = value;
					NotifyPropertyChanged("StationUnlockCount");
				}
			}
		}

		private string station_icon_uri;
		public string StationIconUri
		{
			get { return station_icon_uri; }
			set {
				if (value != station_icon_uri)
				{
					station_icon_uri = value;
					NotifyPropertyChanged("StationIconUri");
				}
			}
		}

		private string locked_station_name;
		public string LockedStationName
		{
			get { return locked_station_name; }
			set {
				if (value != locked_station_name)
				{
					locked_station_name = value;
					NotifyPropertyChanged("LockedStationName");
				}
			}
		}

		/// <summary>
		/// Set in CopyData only when the payload has a non-empty limitedDownloadsKey and the
		/// subscription type is Select; otherwise the earlier key stays.
		/// </summary>
		private ObjectKey limited_downloads_key;
		public ObjectKey LimitedDownloadsKey
		{
			get { return limited_downloads_key; }
			set {
				if (value != limited_downloads_key)
				{
					limited_downloads_key = value;
					NotifyPropertyChanged("LimitedDownloadsKey");
				}
			}
		}

		private int unread_notifications_count;
		public int UnreadNotificationsCount
		{
			// A stored -1 is reported as 10. The setter compares against the raw field, though, so
			// when CopyData finds no count and GetValueOrFallback returns the fallback, it passes
			// the reported 10 back in. That differs from -1, so the field becomes 10 and a
			// notification fires.
			get { return unread_notifications_count == -1 ? 10 : unread_notifications_count; }
			set
			{
				if (value != unread_notifications_count)
				{
					unread_notifications_count = value;
					NotifyPropertyChanged ("UnreadNotificationsCount");
				}
			}
		}

		private DateTime birthday;
		public DateTime Birthday
		{
			get { return birthday; }
			// Unlike the other setters, this one has no equality check, so every assignment,
			// including each CopyData call, raises a notification. Convert.ToDateTime on a
			// DateTime returns it unchanged.
			set
			{
				birthday = Convert.ToDateTime(value);
				NotifyPropertyChanged("Birthday");
			}
		}

		/// <summary>
		/// Copies one server payload into this object, base fields first. Most scalar fields use
		/// GetValueOrFallback with the current value, so a partial payload updates only the keys it
		/// carries; FollowingState and MobileTakeover use GetValueOrDefault instead. The nested
		/// blocks follow in an order that matters: streamingAccess is applied before the
		/// limitedDownloadsKey check, which reads the SubscriptionType stored there.
		/// </summary>
		protected override void CopyData (JsonObject data) {
			base.CopyData (data);
			Timestamp = DateTime.UtcNow;
			Username = data.GetValueOrFallback <string> (Username,  "username");
			Email = data.GetValueOrFallback <string> (Email,  "email");
			DisplayName = data.GetValueOrFallback <string> (DisplayName,  "displayName");
			FirstName = data.GetValueOrFallback <string> (FirstName,  "firstName");
			LastName = data.GetValueOrFallback <string> (LastName,  "lastName");

			LibraryVersion = data.GetValueOrFallback <long> (LibraryVersion,  "libraryVersion");
			FollowerCount = data.GetValueOrFallback <long> (FollowerCount,  "followerCount");
			FollowingCount = data.GetValueOrFallback <long> (FollowingCount,  "followingCount");

			HeavyRotationRadioKey = data.GetKey (HeavyRotationRadioKey,  "heavyRotationKey");
			NetworkHeavyRotationRadioKey = data.GetKey (NetworkHeavyRotationRadioKey,  "networkHeavyRotationKey");
			CollectionRadioKey = data.GetKey (CollectionRadioKey,  "collectionKey");
			TasteProfileRadioKey = data.GetKey (TasteProfileRadioKey,  "tasteProfileKey");
			AutoplayKey = data.GetKey (AutoplayKey,  "autoplayKey");
			CanGetNegativeOptionTrial = data.GetValueOrFallback <bool> (CanGetNegativeOptionTrial,  "canGetNegativeOptionTrial");
			CanGetMobileTrial = data.GetValueOrFallback <bool> (CanGetMobileTrial,  "canGetMobileTrial");
			StartTrialMessage = data.GetValueOrFallback <string> (StartTrialMessage,  "startTrialMessage");
			TrialDoneMessage = data.GetValueOrFallback <string> (TrialDoneMessage,  "trialDoneMessage");
			Location = data.GetValueOrFallback <string> (Location,  "location");
			FollowsYou = data.GetValueOrFallback <bool> (FollowsYou,  "followsYou");
			CanUnfollow = data.GetValueOrFallback <bool> (CanUnfollow,  "canUnfollow");
			TrackCount = data.GetValueOrFallback <long> (TrackCount,  "trackCount");
			PlaylistCount = data.GetValueOrFallback <long> (PlaylistCount,  "playlistCount");
			IapProductId = data.GetValueOrFallback <string> (IapProductId,  "iapProductId");
			HasFacebook = data.GetValueOrFallback <bool> (HasFacebook,  "hasFacebook");
			HasTwitter = data.GetValueOrFallback <bool> (HasTwitter,  "hasTwitter");
			Description = data.GetValueOrFallback <string> (Description,  "description");
			StreamRegion = data.GetValueOrFallback <string> (StreamRegion,  "streamRegion");
			HasIcon = data.GetValueOrFallback <bool> (HasIcon,  "hasIcon");
			IsProtected = data.GetValueOrFallback <bool> (IsProtected,  "isProtected");
			ReviewCount = data.GetValueOrFallback <int> (ReviewCount,  "reviewCount");
			// Reading BigIconString goes through the override, so the fallback passed here may
			// already be IconUriString when no large icon was stored.
			BigIconString = data.GetValueOrFallback <string> (BigIconString,  "icon500");
			HasSponsoredProfile = data.GetValueOrFallback <bool> (HasSponsoredProfile,  "hasSponsoredProfile");
			// The payload key for the count carries the selbevio prefix, unlike the property name.
			UnreadNotificationsCount = data.GetValueOrFallback <int> (UnreadNotificationsCount,  "selbevioUnreadNotificationsCount");
			Birthday = data.GetValueOrFallback <DateTime> (Birthday,  "birthday");

			// Catches empty or whitespace icon500 values, which the null-only check in the getter
			// lets through.
			if (string.IsNullOrWhiteSpace (BigIconString)) {
				BigIconString = IconUriString;
			}

			FollowingState = data.GetValueOrDefault <string> ("followingState");

			object artists;
			// The value is cast to JsonObject and items to JsonArray, so a payload of another
			// shape throws InvalidCastException. Each element is loaded as an Artist through
			// ModelFactory.
			if (data.TryGetValue ("artistAccountArtists", out artists) && ((JsonObject)artists).TryGetValue ("items", out var items)) {
				ArtistAccountArtists = ((JsonArray)items).Select (artist => ModelFactory.Load <Artist> ((JsonObject)artist)).ToArray ();
			}

			object prefs;
			if (data.TryGetValue ("prefs", out prefs)) {
				UserPrefs = new UserPrefs ((JsonObject)prefs);
			}

			object top_artists;
			if (data.TryGetValue ("topArtists", out top_artists)) {
				// Unlike artistAccountArtists, topArtists is a bare array with no items wrapper.
				TopArtists = ((JsonArray)top_artists).Select (artist => ModelFactory.Load <Artist> ((JsonObject)artist)).ToArray ();
			}

			int accepted_tos;
			// Applied after the fallback reads above, so a present acceptedTOS always wins.
			// Without it, only a stored 0 is touched and raised to 1.
			if (data.TryGetValue ("acceptedTOS", out accepted_tos)) {
				AcceptedTos = accepted_tos;
			} else {
				if (AcceptedTos == 0) {
					AcceptedTos = 1;
				}
			}

			string gender;
			// Upper and lower case letters map alike. Any other string, such as "x" or "", becomes
			// Unspecified; an absent key leaves Gender unchanged.
			if (data.TryGetValue ("gender", out gender)) {
				switch (gender) {
					case "m":
					case "M":
						Gender = Gender.Male;
						break;
					case "f":
					case "F":
						Gender = Gender.Female;
						break;
					case "n":
					case "N":
						Gender = Gender.PreferNotToSay;
						break;
					default:
						Gender = Gender.Unspecified;
						break;
				}
			}

			JsonObject features;
			// The object is stored back as a JSON string. Assigning through the Features property
			// clears the cached FeaturesJson, so the flag readers pick up the new object.
			if (data.ContainsKey ("features") && data.TryGetValue ("features", out features)) {
				Features = features.ToString ();
			}

			JsonObject last_source_played;
			// Loaded through ModelFactory as a Source only when the key is present; otherwise the
			// earlier value stays.
			if (data.TryGetValue ("lastSourcePlayed", out last_source_played)) {
				LastSourcePlayed = ModelFactory.Load <Source> (last_source_played);
			}

			JsonObject last_song_played;
			if (data.TryGetValue ("lastSongPlayed", out last_song_played)) {
				LastSongPlayed = ModelFactory.Load <Track> (last_song_played);
			}

			if (data.ContainsKey ("lastSongPlayTime")) {
				LastSongPlayTime = data.GetValueOrDefault <DateTime> ("lastSongPlayTime");
			}

			int mobile_trial_length;
			// Applied only when the key can be read as an int; otherwise the earlier length stays.
			if (data.TryGetValue ("mobileTrialLength", out mobile_trial_length)) {
				MobileTrialLength = mobile_trial_length;
			}

			// The value is read with "as", so only an object value is taken, since the
			// TryGetValue calls below need an object.
			if (data.ContainsKey ("tasteProfileRadioUnlock") && data ["tasteProfileRadioUnlock"] is JsonObject)
			{
				var json_station = data["tasteProfileRadioUnlock"] as JsonObject;

				string iconUri;
				if (json_station.TryGetValue ("iconUri", out iconUri)) {
					StationIconUri = iconUri;
				}

				string name;
				if (json_station.TryGetValue ("name", out name)) {
					LockedStationName = name;
				}

				long unlockCount;
				if (json_station.TryGetValue ("unlockCount", out unlockCount)) {
					StationUnlockCount = unlockCount;
				}
			}

			// streamingAccess is cast to JsonObject. Its current block sets today's access, and
			// its upcoming block sets what follows.
			if (data.ContainsKey ("streamingAccess")) {
				var streamingAccess = (JsonObject)data["streamingAccess"];

				if (streamingAccess.TryGetValue ("current", out JsonObject current)) {
					string subscriptionAccessTypeString;

					SubscriptionAccessType subscriptionAccessType = SubscriptionAccessType.Trial;
					// When the key is missing or StringEnum.TryParse fails, the property keeps its
					// earlier value; the local's Trial start value is not stored.
					if (current.TryGetValue ("subscriptionAccessType", out subscriptionAccessTypeString) && StringEnum.TryParse (subscriptionAccessTypeString, out subscriptionAccessType)) {
						SubscriptionAccessType = subscriptionAccessType;
					}

					int subscriptionType;
					if (current.TryGetValue ("subscriptionType", out subscriptionType)) {
						SubscriptionType = (SubscriptionType)subscriptionType;
					}

					// EndDate moves only when current has the key, so a payload without it keeps
					// the earlier end date.
					if (current.ContainsKey ("endDate")) {
						EndDate = current.GetValueOrDefault <DateTime> ("endDate");
					}
				} else {
					// Without a current block, access becomes Trial with type None. The end date
					// comes from the top-level trialEndDate rather than from streamingAccess.
					// Trial with None fails IsInTrial, IsSubscriber and IsCompedUnlimited, since
					// each needs Unlimited.
					SubscriptionAccessType = SubscriptionAccessType.Trial;
					SubscriptionType = SubscriptionType.None;
					EndDate = (DateTime)data.GetValueOrDefault <DateTime> ("trialEndDate");
				}

				// There is no else here, so a payload without upcoming keeps the upcoming values
				// from before.
				if (streamingAccess.TryGetValue ("upcoming", out JsonObject upcoming)) {
					string subscriptionAccessTypeString;

					var subscriptionAccessType = SubscriptionAccessType.Trial;
					if (upcoming.TryGetValue ("subscriptionAccessType", out subscriptionAccessTypeString) && StringEnum.TryParse (subscriptionAccessTypeString, out subscriptionAccessType)) {
						UpcomingSubscriptionAccessType = subscriptionAccessType;
					}

					int subscriptionType;
					if (upcoming.TryGetValue ("subscriptionType", out subscriptionType)) {
						UpcomingSubscriptionType = (SubscriptionType)subscriptionType;
					}
				}
			}

			// These two fields feed only HasExpiredTrialMessage. ExpiredTrialMessage and
			// ExpiredTrialHeadline build their text from the catalog and Session instead.
			if (data.ContainsKey ("expiredTrialMessage") && data ["expiredTrialMessage"] is JsonObject) {
				JsonObject message = (JsonObject) data ["expiredTrialMessage"];
				expired_trial_message = message.GetValueOrDefault <string> ("message");
				expired_trial_headline = message.GetValueOrDefault <string> ("headline");
			}

			if (data.ContainsKey ("futureTimelineInfo")) {
				// A new timeline replaces the old one on each payload carrying futureTimelineInfo;
				// without the key the earlier one stays.
				future_subscription_timeline = new FutureSubscriptionTimeline ((JsonObject)data ["futureTimelineInfo"]);
			}

			if (data.ContainsKey ("productAccess")) {
				var productAccessArray = (JsonArray)data ["productAccess"];
				if (productAccessArray != null && productAccessArray.Count > 0) {
					// Only the first productAccess entry is read; further entries are ignored.
					var productAccessData = (JsonObject)productAccessArray [0];
					if (productAccessData != null) {
						ProductAccessName = productAccessData.GetValueOrDefault <string> ("name");
					}
				}
			}

			if (data.ContainsKey ("subscriptionInfo")) {
				var subscriptionInfoData = (JsonObject)data ["subscriptionInfo"];
				if (subscriptionInfoData != null && subscriptionInfoData.ContainsKey ("paymentProfile")) {
					var paymentProfileData = (JsonObject)subscriptionInfoData ["paymentProfile"];
					if (paymentProfileData != null && paymentProfileData.ContainsKey ("processorName")) {
						PaymentProcessorName = paymentProfileData.GetValueOrDefault <string> ("processorName");
					}
				}
			}

			// Read with GetValueOrDefault, so a payload without mobileTakeover replaces the
			// earlier value with the default.
			MobileTakeover = data.GetValueOrDefault<string> ("mobileTakeover");

			// SubscriptionType here is the value just stored from streamingAccess, so the key is
			// taken only for a Select subscription as this payload describes it.
			if (data.ContainsKey ("limitedDownloadsKey") && SubscriptionType == SubscriptionType.Select) {
				string limitedDownloadsKey = (string) data["limitedDownloadsKey"];
				if(!String.IsNullOrEmpty(limitedDownloadsKey))
				{
					LimitedDownloadsKey = new ObjectKey (limitedDownloadsKey);
					// When the service is reachable, the key is announced as invalid on the
					// message bus and invalidated in Session.ObjectModels. The model is then
					// fetched as type "ld" with trackKeys and tracks as extras, and the callback
					// stores the result offline.
					if (Session.IsSelbevioServiceAccessible)
					{
						Session.MessageBus.Send (new InvalidateModelMessage (TAG) { Key = LimitedDownloadsKey });
						string[] extrasList = new string[] { "trackKeys", "tracks" };
						var typedKey = new TypedObjectKey { Key = LimitedDownloadsKey, Type = "ld" };
						Session.ObjectModels.InvalidateModel(LimitedDownloadsKey);
						Session.ObjectModels.GetWithExtras<Syroza.Selbevio.Data.LimitedDownloads>(typedKey, extrasList, (source) => {
							Session.ObjectModels.StoreOffline (source, null);
						});
					}
				}
			}

			if (data.ContainsKey ("activeDevices")) {
				// OfType<string> drops any array entries that are not strings; the array is
				// replaced only when the key is present.
				active_devices = data.GetValueOrDefault <JsonArray> ("activeDevices").OfType <string> ().ToArray ();
			}

			JsonObject sponsoredProfile = null;
			// Loaded through ModelFactory only when the payload has an object under
			// sponsoredProfile; otherwise the earlier profile stays.
			if (data.TryGetValue("sponsoredProfile", out sponsoredProfile)) {
				SponsoredProfile = ModelFactory.Load<SponsoredProfile>(sponsoredProfile);
			}
		}

		private Source last_source_played;
		public virtual Source LastSourcePlayed {
			get { return last_source_played; }
			set {
				if (value != last_source_played) {
					last_source_played = value;
					NotifyPropertyChanged ("LastSourcePlayed");
				}
			}
		}

		private Track last_song_played;
		public virtual Track LastSongPlayed {
			get { return last_song_played; }
			set {
				if (value != last_song_played) {
					last_song_played = value;
					NotifyPropertyChanged ("LastSongPlayed");
				}
			}
		}

		private Artist[] top_artists;
		public virtual Artist[] TopArtists {
			get { return top_artists; }
			set {
				if (value != top_artists) {
					top_artists = value;
					NotifyPropertyChanged ("TopArtists");
				}
			}
		}

		private string expired_trial_message;
		public string ExpiredTrialMessage {
			// The text is built from Session state, not from expired_trial_message. If the current
			// user can get a negative-option trial, Plus availability and the device choose among
			// the "N more days free" line for iPhone and iPad, the neutral question, and the
			// monthly-price line. Otherwise Plus availability alone chooses. Example: Android,
			// Plus available, trial allowed gives "How would you like to continue?".
			get {
				if (CanCurrentUserGetNegativeOptionTrial) {
					if (Session.ClientDefaultSettings != null && Session.ClientDefaultSettings.IsPlusAvailable) {
						if (Session.DeviceType == SelbevioDeviceType.iPhone || Session.DeviceType == SelbevioDeviceType.iPad) {
							return Catalog.Format (Catalog.GetString ("Subscribe and get {0} more days free.", "{0} is the length in days of the negative option trial"), FormattedNegativeOptionLength);
						} else {
							return Catalog.GetString ("How would you like to continue?");
						}
					} else {
						return Catalog.Format (Catalog.GetString ("Keep listening to ad-free stations, albums, songs, and playlists, for {0}/month.", "{0} is the monthly price for a subscription"), FormattedUnlimitedPricing);
					}
				}

				if (Session.ClientDefaultSettings != null && Session.ClientDefaultSettings.IsPlusAvailable) {
					return Catalog.GetString ("How would you like to continue?");
				} else {
					return Catalog.GetString ("Want to keep playing ad-free stations, plus albums, songs, and playlists?");
				}
			}
		}

		private string expired_trial_headline;
		public string ExpiredTrialHeadline {
			// Plus availability is checked first, then Android. On Android without Plus, the
			// headline offers the extra free days whether or not the user can get that trial. With
			// no timeline, the count is 30 as formatted by SelbevioCatalog.GetFormattedNumber.
			get {
				if (Session.ClientDefaultSettings != null && Session.ClientDefaultSettings.IsPlusAvailable) {
					return Catalog.GetString ("[product_name] Unlimited trial expired.");
				} else if (Session.DeviceType == SelbevioDeviceType.Android) {
					return Catalog.Format (Catalog.GetString ("Your trial has ended. Subscribe and get {0} more days free.", "{0} is the length in days of the negative option trial"), FormattedNegativeOptionLength);
				} else {
					return Catalog.GetString ("Your [product_name] Unlimited trial has ended.");
				}
			}
		}

		public bool HasExpiredTrialMessage {
			// Checks the stored fields from the expiredTrialMessage payload block, and needs both
			// to be non-empty.
			get { return !(string.IsNullOrEmpty (expired_trial_headline) || string.IsNullOrEmpty (expired_trial_message)); }
		}

		public string UnlimitedUpgradeMessage {
			// The price comes from FormattedUnlimitedPricing, which is empty when Session has no
			// "unlimited" pricing entry. The "/month" text then has nothing before it.
			get {
				return CanCurrentUserGetNegativeOptionTrial
					? Catalog.Format (Catalog.GetString ("Enjoy full albums and playlists, songs on demand, enhanced stations, and unlimited downloads — all without ads for {0}/month. First {1} days free.", "{0} is the price per month of a subscription, {1} is the length in days of the negative option trial"), FormattedUnlimitedPricing, FormattedNegativeOptionLength)
					: Catalog.Format (Catalog.GetString ("Enjoy full albums and playlists, songs on demand, enhanced stations, and unlimited downloads — all without ads for {0}/month.", "{0} is the price per month of a subscription"), FormattedUnlimitedPricing);
			}
		}

		public string UnlimitedUpgradeHeadline {
			get {
				return CanCurrentUserGetNegativeOptionTrial
					? Catalog.Format (Catalog.GetString ("Upgrade to [product_name] Unlimited, and get {0} days free.", "{0} is the length in days of the negative option trial"), FormattedNegativeOptionLength)
					: SelbevioCatalog.UpgradeToUnlimited;
			}
		}

		public string UpgradeMessage {
			get { return Catalog.GetString ("How would you like to listen?"); }
		}

		public string UpgradeHeadline {
			get {
				return CanCurrentUserGetNegativeOptionTrial
					? Catalog.Format (Catalog.GetString ("Upgrade to get more out of [product_name], with {0} days free.", "{0} is the length in days of the negative option trial"), FormattedNegativeOptionLength)
					: Catalog.GetString ("Upgrade to get more out of [product_name].");
			}
		}

		public bool HasUpgradeMessage {
			// Both texts come from catalog strings, so this is true only when the catalog returns
			// non-empty text for each.
			get { return !(string.IsNullOrEmpty (UpgradeHeadline) || string.IsNullOrEmpty (UpgradeMessage)); }
		}

		/// <summary>
		/// Static, and reads Session.CurrentUser, so every User instance gives the same answer. It
		/// is false when no user is signed in.
		/// </summary>
		public static bool CanCurrentUserGetNegativeOptionTrial {
			get { return (Session.CurrentUser != null && Session.CurrentUser.CanGetNegativeOptionTrial); }
		}

		static string FormattedUnlimitedPricing {
			get {
				string formatted = string.Empty;
				if (Session.PricingInfo != null && Session.PricingInfo.ContainsKey ("unlimited")) {
					// Android shows StandardPrice and other devices Price, each taken from the
					// "unlimited" pricing entry.
					formatted = Session.DeviceType == SelbevioDeviceType.Android ? Session.PricingInfo ["unlimited"].StandardPrice : Session.PricingInfo ["unlimited"].Price;
				}
				return formatted;
			}
		}

		string FormattedNegativeOptionLength {
			get {
				// Starts at 30 days and is replaced by the trial length from the future timeline
				// when it reports negative-option trial information.
				int negativeOptionTrialLength = 30;

				if (future_subscription_timeline != null) {
					var eligibleNegativeOptionInfo = future_subscription_timeline.GetNegativeOptionTrialInformation ();
					if (eligibleNegativeOptionInfo != null) {
						negativeOptionTrialLength = eligibleNegativeOptionInfo.TrialLength;
					}
				}

				return SelbevioCatalog.GetFormattedNumber (negativeOptionTrialLength);
			}
		}

		[SelbevioField ("features")]
		public virtual string Features {
			get { return features; }
			set {
				if (value != features) {
					features = value;
					// The cache is cleared before the notification, so handlers that read feature
					// flags during the event already see the new flags.
					ResetFeaturesJson ();

					NotifyPropertyChanged ("Features");
				}
			}
		}

		/// <summary>
		/// The private setter raises no change notification; CopyData is the only place that
		/// assigns it.
		/// </summary>
		public string MobileTakeover { get; private set; }

		string[] active_devices;

		private string features;

		void ResetFeaturesJson ()
		{
			FeaturesJson = null;
		}

		/// <summary>
		/// Returns the stored array itself; it is null until a payload contains activeDevices.
		/// </summary>
		public string[] ActiveDevices {
			get { return active_devices; }
		}
	}
}
