/*
 * User profile page contract. The view raises navigation, follow, now-playing and editing events.
 * The presenter fills in the name, counts, now-playing row, follow state, editable fields and
 * tracks. Edits come through delegate-typed events that carry the changed values.
 */
namespace Syroza.Selbevio.UI.Views
{
    using Syroza;
    using Syroza.Data;
    using Syroza.Selbevio.Data;
    using Syroza.Selbevio.UI.Presenters;

    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Invalid is -1, so the default value 0 is NotFollowing; Pending is 1 and Accepted is 2.
    /// </summary>
    public enum UserFollowingState
    {
        Invalid = -1,
        NotFollowing = 0,
        Pending,
        Accepted
    }

    /// <summary>
    /// Carries the old, new and verify passwords together; comparing verifyPassword with
    /// newPassword is the handler's job.
    /// </summary>
    public delegate void PasswordChangedHandler(string oldPassword, string newPassword, string verifyPassword);

    /// <summary>
    /// The list items are Type values for destination screens, set through SetNavigationList.
    /// </summary>
    public interface IUserView : IListView<Type>, IHeaderedView, IContextMenuView
    {
        event EventHandler<KeyedListItemEventArgs> TrackActivated;
        event EventHandler<KeyedListItemEventArgs> TrackActionActivated;

        event EventHandler FollowActivated;
        event EventHandler SongsActivated;
        event EventHandler PlaylistsActivated;
        event EventHandler FollowersActivated;
        event EventHandler FollowingActivated;
        event EventHandler NowPlayingActivated;
        event EventHandler NowPlayingMenuActivated;
        event EventHandler PlayStationActivated;

        // Editing Events 
        event ProfileChangedHandler ProfileChanged;
        event EmailChangedHandler EmailChanged; 
        event PasswordChangedHandler PasswordChanged;

        void SetLoading(bool is_loading);
        void SetImageUri(Uri uri);
        void SetBackgroundImageUri(Uri uri);
        void SetBackgroundImageUriNone();
        /// <summary>
        /// Fills the now-playing row; HideNowPlaying removes it.
        /// </summary>
        void SetNowPlaying(Uri sourceArtUri, string primary, string secondary, string tertiary, bool showSpeakerIcon, SourceBadgeState badgeState);
        void HideNowPlaying();
        void SetUser(string name, string location, bool isProtected);
        void SetUserDetailsVisible(bool visible);
        void SetUserStationName(string name);
        void SetUserStationVisible(bool visible);
        void SetUserStationAppearsEnabled(bool enabled);
        /// <summary>
        /// Counts are raw long values, not formatted strings.
        /// </summary>
        void SetFavoriteCount(long songs, long playlists);
        void SetFollowerCount(long followers, long following);
        /// <summary>
        /// params lets callers pass destination types one by one.
        /// </summary>
        void SetNavigationList(params Type[] destinations);
        /// <summary>
        /// The returned bool tells the caller whether the menu was shown; userData is passed along
        /// with the source and index.
        /// </summary>
        bool ShowSourceMenu(Source source, int index, object userData);
        void SetFollowingState(UserFollowingState state);
        /// <summary>
        /// visible shows or hides the follow control, and text is its label.
        /// </summary>
        void SetFollow(bool visible, bool isFollowing, String text);
        void SetFollows(bool visible, string text);
        void SetFollowButtonVisible(bool visible);
        void SetProfileEditable(bool editable);
        /// <summary>
        /// SetProfileEditable allows editing at all, while SetEditing enters or leaves edit mode.
        /// </summary>
        void SetEditing(bool editing);
        void SetFullName(string name, String first, String last);
        void SetUserName(string name);
        void SetAvailablePhotoSources(List<LabeledPhotoSource> types);
        void SetEmail(string email);
        void SetLocation(string location);
        void SetGender(Gender gender);
        void SetSponsoredProfile(bool containsSponsoredProfile);
        void SetTracks(IList<KeyedListItem> tracks);
    }
}
