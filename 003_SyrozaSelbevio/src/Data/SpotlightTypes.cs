/*
 * Compile-time string names of spotlight content types. Some constants share a value with another
 * constant, as noted below.
 */
namespace Syroza.Selbevio.Data
{
    public struct SpotlightTypes
    {
        public const string BRANDED_RECOMMENDATION = "branded_recommendation";
        public const string ONBOARDING = "onboarding";
        public const string PLAYLIST_UPDATES = "playlist_updates";
        public const string POPULAR_NETWORK = "popular_network";
        public const string SIMILAR_TO_ARTIST = "similar_to_artist";
        public const string SELBEVIO_RECOMMENDS = "selbevio_recommends";
        public const string NEW_MUSIC_TUESDAY = "new_music_tuesday";
        public const string COMMENT = "comment";
        public const string FRIEND_LISTENING = "friend_listening";
        public const string ON_THE_RISE = "on_the_rise";
        public const string POPULAR_STATIONS = "popular_stations";
        public const string POPULAR_TRACKS = "popular_tracks";
        public const string POPULAR_COMMENTS = "popular_comments";
        public const string MORE_BY_ARTIST = "more_by_artist";
        public const string UNTOUCHED = "untouched";
        public const string REMEMBER_ME = "remember_me";
        public const string NEW_PLAYLIST = "new_playlist";
        public const string PEOPLE_YOU_MAY_KNOW = "people_you_may_know";
        public const string NEW_MUSIC_WEEKLY_PLAYLIST = "new_music_weekly_playlist";
        public const string SELBEVIO_EXCLUSIVE = "selbevio_exclusive";
        public const string SELBEVIO_SESSIONS = "selbevio_session";
        public const string NEW_USER_FOLLOW = "new_user_follow";
        public const string UPLOAD_PHOTO = "upload_photo";
        public const string SYNC_TO_MOBILE = "sync_to_mobile";
        public const string CREATE_PLAYLIST = "create_playlist";
        public const string SHARE_ALBUM = "share_album";
        public const string COMMENT_ALBUM = "comment_album";
        public const string SHARE_PLAYLIST = "share_playlist";
        public const string NEW_USER_STATION = "new_user_station";
        public const string ARTIST_TO_WATCH = "artist_to_watch";
        public const string SELBEVIO_RECOMMENDS_STATIONS = "selbevio_recommends_stations";
        public const string ICON_EDUCATION = "icon_education";
        public const string COMMENT_TWITTER = "comment_twitter";
        public const string PLAY_YOU_FM = "play_you_fm";
        public const string COLLECTION_ADDS = "collection_adds";
        /// <summary>
        /// Same string as UPLOAD_PHOTO, so a switch on these strings cannot use both as case
        /// labels; one label matches both.
        /// </summary>
        public const string EDUCATION_ADD_PROFILE_PIC = "upload_photo";
        public const string EDUCATION_FOLLOW_PEOPLE = "follow_people";
        public const string KEEP_LISTENING = "keep_listening";
        public const string EDUCATION_COMPLETE_TASTE_PROFILE = "complete_taste_profile";
        /// <summary>
        /// Same string as PLAY_YOU_FM, so only one of the two can be a case label in a switch.
        /// </summary>
        public const string EDUCATION_PLAY_YOUFM = "play_you_fm";
        public const string EDUCATION_TRY_WEB = "try_platform";
        /// <summary>
        /// Same string as ICON_EDUCATION, so only one of the two can be a case label in a switch.
        /// </summary>
        public const string EDUCATION_LONG_PRESS = "icon_education";
        public const string EXPLORE_MORE_STATIONS = "explore_more_stations";
    }
}
