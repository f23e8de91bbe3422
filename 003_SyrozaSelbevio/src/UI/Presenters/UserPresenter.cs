/*
 * Loads one user's profile by key and keeps an IUserView in step with it, covering follow and
 * unfollow, the now-playing bar, the taste-profile station row, favorites and, on the viewer's own
 * profile, profile, password, email and picture edits. Load starts two independent fetches: a
 * small extras request, and RefreshUser, which reads the cache first and then fetches the full
 * extras set. Both paths replace the shared user field and call PopulateView, which rebuilds the
 * whole view from that model. The user's PropertyChanged handler is unhooked before every swap and
 * re-hooked afterward, so only the model on screen drives updates. Every asynchronous callback
 * checks Disposed first, because results can arrive after the screen has closed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Hyena;
using Hyena.Json;
using Hyena.Net;
using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Local;
using Syroza.Selbevio.Localization;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.Util;
using Syroza.Selbevio.UI.Views;
using ObjectType = Syroza.Selbevio.Data.ObjectType;

namespace Syroza.Selbevio.UI.Presenters
{
    /// <summary>
    /// Presents one user. The list items are view Types set by SetNavigationList, and activating
    /// one navigates to that view for this user.
    /// </summary>
    public class UserPresenter : ListPresenter<Type, IUserView>
    {
        private const string TAG = "UserPresenter";

        /// <summary>
        /// The model currently on screen. Load callbacks, RefreshUser, the extras handler and the
        /// current-user reloads all replace it, and user_PropertyChanged is attached only to the
        /// instance held here.
        /// </summary>
        private User user;
        private bool can_play_stations;
        /// <summary>
        /// True only on the viewer's own profile, because the constructor ANDs the argument with
        /// IsCurrentUser.
        /// </summary>
        private bool can_unlock_taste_profile;
        private bool can_navigate_to_station_catalog;
        /// <summary>
        /// The requested key. IsCurrentUser compares against this key, not against the loaded
        /// model, so it is meaningful before any load finishes.
        /// </summary>
        private string user_key;
        /// <summary>
        /// When set, each completed Load follows the user, but FollowUser only sends a request if
        /// the user is not already followed.
        /// </summary>
        bool auto_follow;
        /// <summary>
        /// Becomes true once the extras handler receives a non-null user. PopulateView keeps the
        /// station row hidden until then.
        /// </summary>
        bool loaded_extras;

        public UserPresenter (string userKey, IUserView view, bool canPlayStations = false,
            bool canUnlockTasteProfile = true, bool canNavigateToStationCatalog = true, bool autoFollow = false) : base (view) 
        {
            // Load runs before any view handler is attached. The profile, password and email
            // handlers are attached only if the key matches the session user at construction time.
            Log.Info (TAG, "Showing user {0}", userKey);
            user_key = userKey;
            can_play_stations = canPlayStations;
            can_unlock_taste_profile = canUnlockTasteProfile && IsCurrentUser;
            can_navigate_to_station_catalog = canNavigateToStationCatalog;
            auto_follow = autoFollow;
            view.SetLoading (true);
            Load ();

            view.FollowActivated += view_FollowButtonActivated;
            view.SongsActivated += view_SongsActivated;
            view.PlaylistsActivated += view_PlaylistsActivated;
            view.FollowersActivated += view_FollowersActivated;
            view.FollowingActivated += view_FollowingActivated;
            view.NowPlayingActivated += view_NowPlayingActivated;
            view.NowPlayingMenuActivated += view_NowPlayingMenuActivated;
            view.PlayStationActivated += view_PlayStationActivated;

            if (IsCurrentUser) {
                view.ProfileChanged += view_ProfileChanged;
                view.PasswordChanged += view_PasswordChanged;
                view.EmailChanged += view_EmailChanged;
            }

            view.TrackActivated += view_TrackActivated;
            view.TrackActionActivated += view_TrackActionActivated;

            // Dispose detaches this handler again.
            Session.ConnectionStatusChanged += session_ConnectionStatusChanged;
        }

        /// <summary>
        /// True only for a protected user whom the viewer has not been accepted to follow and who
        /// is not the viewer. For example, a protected user with a pending request gives Pending,
        /// which is not Accepted, so details are hidden. A null user gives false.
        /// </summary>
        private bool ShouldHideUserDetails {
            get { return user != null && user.IsProtected
                    && GetUserFollowingState () != UserFollowingState.Accepted
                    && !IsCurrentUser; }
        }

        private bool IsCurrentUser
        {
            // Gives false when there is no session user.
            get { 
                return Session.CurrentUser != null && user_key == Session.CurrentUser.ObjectKey;
            }
        }

        /// <summary>
        /// Detaches every view handler, including the three profile-edit ones. Removing a delegate
        /// that was never added has no effect in C#, so this also works on other users' profiles.
        /// </summary>
        public override void Dispose ()
        {
            UnhookUserEvents ();

            View.FollowActivated -= view_FollowButtonActivated;
            View.SongsActivated -= view_SongsActivated;
            View.PlaylistsActivated -= view_PlaylistsActivated;
            View.FollowersActivated -= view_FollowersActivated;
            View.FollowingActivated -= view_FollowingActivated;
            View.NowPlayingActivated -= view_NowPlayingActivated;
            View.NowPlayingMenuActivated -= view_NowPlayingMenuActivated;
            View.PlayStationActivated -= view_PlayStationActivated;

            View.ProfileChanged -= view_ProfileChanged;
            View.PasswordChanged -= view_PasswordChanged;
            View.EmailChanged -= view_EmailChanged;
            View.TrackActivated -= view_TrackActivated;
            View.TrackActionActivated -= view_TrackActionActivated;

            Session.ConnectionStatusChanged -= session_ConnectionStatusChanged;

            base.Dispose ();
        }

        protected override void Load ()
        {
            // Detaches from any previously shown model before new results arrive.
            UnhookUserEvents ();

            var typedUserKey = new TypedObjectKey {
                Type = ObjectType.User,
                Key = user_key
            };

            // A minimal extras set: just the counts and the sponsored-profile data.
            string[] requiredExtras = {
                "trackCount",
                "playlistCount",
                "hasSponsoredProfile",
                "sponsoredProfile"
            };

            Session.ObjectModels.GetWithExtras<User> (typedUserKey, requiredExtras, result => {
                // The fetch is asynchronous and may complete after the screen has closed.
                if (Disposed) {
                    return;
                }

                // Detach from the old model before replacing it, so it can no longer trigger
                // PopulateView.
                UnhookUserEvents ();

                // A null result keeps whatever user was set before. If none was set, PopulateView
                // shows the error state.
                if (result != null) {
                    user = result;
                    user.PropertyChanged += user_PropertyChanged;

                    // The profile-viewed metric is sent only when a user came back.
                    SendProfileViewedEvent();

                    View.SetSponsoredProfile (user.HasSponsoredProfile);
                }

                PopulateView ();

                // Runs on every completion of Load that has a user, not just the first one.
                if (auto_follow && user != null) {
                    FollowUser (user);
                }
            });

            // Runs alongside the request above, and whichever callback finishes last leaves its
            // model in the user field.
            RefreshUser (user_key);

            View.SetNavigationList (new [] { typeof(IHeavyRotationView), typeof(IActivityStreamView), typeof(IHistoryView) });
        }

        /// <summary>
        /// Shared completion for both extras paths in RefreshUser. The extras are applied whether
        /// or not a user is already set. The callback runs either way, so a follow or unfollow toast
        /// still appears.
        /// </summary>
        void OnUserExtrasLoaded (Action fullyLoadedCallback, User userWithExtras)
        {
            // Exits early when the presenter is already disposed.
            if (Disposed) {
                return;
            }

            // Detach first, because the overload below replaces this.user.
            UnhookUserEvents ();

            // Uses the user already on screen. This is skipped when none is set yet.
            if (user != null) {
                View.SetSponsoredProfile (user.HasSponsoredProfile);
            }
            // Swaps in the new model, sets loaded_extras and repopulates, or sets the error state
            // on null.
            OnUserExtrasLoaded (userWithExtras);

            // Re-attach to whichever model the overload left in place.
            if (user != null) {
                user.PropertyChanged += user_PropertyChanged;
            }

            // Runs after the view is updated, so callers such as the follow toast see the
            // refreshed following state.
            if (fullyLoadedCallback != null) {
                fullyLoadedCallback ();
            }
        }

        /// <summary>
        /// Looks in the cache only. A loaded cached user is shown immediately and then topped up
        /// through LoadAdditionalExtras. Otherwise the full model is fetched with GetWithExtras.
        /// Both paths finish in OnUserExtrasLoaded(Action, User).
        /// </summary>
        void RefreshUser (ObjectKey userKey, Action fullyLoadedCallback = null)
        {
            var tk = new TypedObjectKey { Type = ObjectType.User, Key = userKey };
            // Thirteen extras: the counts, the last-played data, the following flags and the
            // taste-profile station data.
            string[] extras = {
                "trackCount",
                "playlistCount",
                "lastSourcePlayed",
                "lastSongPlayed",
                "lastSongPlayTime",
                "tasteProfileKey",
                "followingState",
                "canUnfollow",
                "followerCount",
                "followingCount",
                "tasteProfileRadioUnlock",
                "hasSponsoredProfile",
                "sponsoredProfile"
            };

            // CacheOnly means this first lookup makes no network request.
            Session.ObjectModels.Get<User> (tk.Key, cachedUser => {
                if (Disposed) {
                    return;
                }

                // A cached but not-yet-loaded model is treated like a cache miss.
                if (cachedUser != null && cachedUser.IsLoaded) {
                    user = cachedUser;
                    PopulateView ();
                    // Loading is cleared early so the cached data stays visible while the extras
                    // are fetched.
                    View.SetLoading (false);

                    ModelFactory.LoadAdditionalExtras<User> (tk, extras, userWithExtras => {
                        OnUserExtrasLoaded (fullyLoadedCallback, userWithExtras);
                    });
                } else {
                    Session.ObjectModels.GetWithExtras<User> (tk, extras, userWithExtras => {
                        OnUserExtrasLoaded (fullyLoadedCallback, userWithExtras);
                    });
                }
            }, ObjectModelLoadBehavior.CacheOnly);
        }

        /// <summary>
        /// The item is one of the view Types from SetNavigationList.
        /// </summary>
        protected override void view_ItemActivated (object sender, int index, int section, Type item)
        {
            NavigationManager.Navigate (item, user);
        }

        /// <summary>
        /// Navigation items have no secondary action.
        /// </summary>
        protected override void view_ItemActionActivated (object sender, int index, int section, Type item, object userData)
        {
        }

        /// <summary>
        /// Any property change on the loaded model re-renders the whole view, because the property
        /// name is not checked.
        /// </summary>
        void user_PropertyChanged (object sender, PropertyChangedEventArgs e)
        {
            if (Disposed) {
                return;
            }

            if (user != null && user.IsLoaded) {
                PopulateView ();
                View.SetLoading (false);
            }
        }

        /// <summary>
        /// The parameter shadows the field, so the field is written only at the explicit this.user
        /// assignment.
        /// </summary>
        private void OnUserExtrasLoaded (User user)
        {
            if (Disposed) {
                return;
            }

            // On null the error state is shown, loaded_extras stays false and the field keeps its
            // old model.
            if (user == null) {
                View.State = ListViewState.Error;
                return;
            }

            // PopulateView reads this flag to decide whether to show the station row.
            loaded_extras = true;

            if (user != null && user.IsLoaded) {
                PopulateView ();
                View.SetLoading (false);
            }

            // From here on, PopulateView renders the new model with loaded_extras already true.
            this.user = user;
            PopulateView ();

            // Display now playing bar
            if (user.LastSongPlayed != null && user.LastSourcePlayed != null) {
                var badgeState = user.LastSongPlayed.GetBadgeState (user.LastSourcePlayed);
                // The label is NOW PLAYING when the last play is under five minutes old. For
                // example, 3 minutes ago gives true, and 10 minutes ago gives LAST PLAYED.
                var isCurrentTrack = DateTime.UtcNow - user.LastSongPlayTime < TimeSpan.FromMinutes (5);
                // Station and track sources show the album name. Any other source shows its own
                // name, so a playlist gives "Artist - PlaylistName".
                var artistAndSourceString = (user.LastSourcePlayed is Station || user.LastSourcePlayed is Track) ? user.LastSongPlayed.AlbumName : user.LastSourcePlayed.Name;
                View.SetNowPlaying (user.LastSongPlayed.IconUri,
                    isCurrentTrack ? Vernacular.Catalog.GetString ("NOW PLAYING") : Vernacular.Catalog.GetString ("LAST PLAYED"),
                    user.LastSongPlayed.Name, string.Format ("{0} - {1}", user.LastSongPlayed.ArtistDisplayName,
                        artistAndSourceString),
                    isCurrentTrack, badgeState);
            } else {
                // The bar is hidden when either the song or the source is missing.
                View.HideNowPlaying ();
            }
            
            View.SetLoading (false);
        }

        /// <summary>
        /// Re-renders everything from the user field, and many paths call it. With no user it sets
        /// the error state and stops.
        /// </summary>
        void PopulateView ()
        {
            if (user == null) {
                View.State = ListViewState.Error;
                return;
            }

            // Each call on a sponsored profile starts a new favorites request, and its results
            // fill the track list.
            if (user.HasSponsoredProfile) {
                LoadFavoriteArtists ();
            }

            View.HeaderView.Title = user.Name;
            View.SetImageUri (user.BigIcon);
            View.SetUser (user.Name, user.Location, user.IsProtected);

            // Protected profiles that the viewer may not see get their details hidden.
            View.SetUserDetailsVisible (!ShouldHideUserDetails);

            if (user.HasIcon) {
                View.SetBackgroundImageUri (user.IconUri);
            } else {
                View.SetBackgroundImageUriNone ();
            }

            UpdateFollowButton ();

            View.SetFollows (user.FollowsYou, SelbevioCatalog.GetFollowsString (user.FirstName));
            View.SetFavoriteCount (user.TrackCount, user.PlaylistCount);
            View.SetFollowerCount (user.FollowerCount, user.FollowingCount);

            // The station row is managed only when the presenter was created with station playback
            // enabled.
            if (can_play_stations) {
                // Captured here so the Loaded handler below uses the value from this call.
                var shouldShowTasteProfile = user.ShouldShowTasteProfile();

                // There are three cases. With a radio key, visible details and loaded extras, the
                // station is looked up. With no key but visible details and loaded extras, a
                // placeholder row is shown. Otherwise the row is hidden.
                if (user.TasteProfileRadioKey != ObjectKey.Empty && !ShouldHideUserDetails && loaded_extras) {
                    Session.ObjectModels.Get<Station> (user.TasteProfileRadioKey, station => {
                        if (Disposed) {
                            return;
                        }

                        if (station != null) {
                            // The handler is declared null first so the lambda can refer to itself
                            // and detach after the first Loaded event.
                            EventHandler<ModelLoadedEventArgs> stationLoaded = null;
                            stationLoaded = (object sender, ModelLoadedEventArgs e) => {
                                if (Disposed) {
                                    return;
                                }

                                station.Loaded -= stationLoaded;
                                View.SetUserStationName (station.Name);
                                // ShouldHideUserDetails is evaluated again when the station
                                // finishes loading, not when the request was made.
                                View.SetUserStationVisible (!ShouldHideUserDetails && !string.IsNullOrEmpty (station.Name) && shouldShowTasteProfile );
                                View.SetUserStationAppearsEnabled (true);
                            };
                            station.Loaded += stationLoaded;
                        }
                    }, ObjectModelLoadBehavior.PreferCache);
                } else if (!ShouldHideUserDetails && loaded_extras) {
                    // The session user's locked station name is shown when unlocking is allowed.
                    // Otherwise the generic "Play station" text is used.
                    var name = can_unlock_taste_profile && Session.CurrentUser != null ? Session.CurrentUser.LockedStationName
                        : Vernacular.Catalog.GetString ("Play station");
                    View.SetUserStationName (name);
                    // The row looks disabled when the viewer cannot unlock the station.
                    View.SetUserStationAppearsEnabled (can_unlock_taste_profile);
                    View.SetUserStationVisible (shouldShowTasteProfile);
                } else {
                    View.SetUserStationVisible (false);
                }
            }

            // Editing needs both that the loaded model equals the session's current user (compared
            // with ==) and that the service is reachable.
            bool editable = user == Session.CurrentUser && Session.IsSelbevioServiceAccessible;
            View.SetProfileEditable (editable);
            if (editable) {
                View.SetEmail (user.Email);
                View.SetFullName (user.Name, user.FirstName, user.LastName);
                View.SetLocation (user.Location);
                View.SetGender (user.Gender);
                View.SetUserName (user.Username);

                // Facebook and Twitter are each offered only when linked, so the list can be
                // empty.
                List<LabeledPhotoSource> photoSources = new List<LabeledPhotoSource> ();
                if (user.HasFacebook) {
                    photoSources.Add (new LabeledPhotoSource {
                        Type = PhotoSourceTypes.Facebook,
                        Label = Vernacular.Catalog.GetString ("Import from Facebook"),
                        Service = "facebook"
                    });
                }

                if (user.HasTwitter) {
                    photoSources.Add (new LabeledPhotoSource {
                        Type = PhotoSourceTypes.Twitter,
                        Label = Vernacular.Catalog.GetString ("Import from Twitter"),
                        Service = "twitter"
                    });
                }

                View.SetAvailablePhotoSources (photoSources);
            }
        }

        void FollowUser (User user)
        {
            // Does nothing when the user is already followed.
            if (!user.CanUnfollow) {
                SelbevioServices.WebService.AddFriend (AddRemoveFriendCallback, user);
            }
        }

        void view_TrackActivated (object sender, KeyedListItemEventArgs args)
        {
            // The key is looked up in the favorites list. A missing item or one that is not a
            // Source is ignored.
            var m = GetTrack (args.Item.Key) as Source;
            if (m == null) {
                return;
            }

            NavigationManager.Navigate (m);
        }

        void view_TrackActionActivated (object sender, KeyedListItemEventArgs args)
        {
            var m = GetTrack (args.Item.Key) as Source;
            if (m == null) {
                return;
            }

            View.ShowSourceMenu (m, -1, null);
            return;
        }

        void view_FollowButtonActivated (object sender, EventArgs e)
        {
            // If the user is followed, an unfollow is confirmed in a dialog. Otherwise the user is
            // followed directly.
            if (user.CanUnfollow) {
                var message = Vernacular.Catalog.Format (Vernacular.Catalog.GetString ("Are you sure you want to unfollow {0}?",
                    "{0} is the name of a user."), user.DisplayName);

                // Empty title, no cancel action, and "Unfollow" as the confirm label.
                DialogManager.ShowConfirmDialog(string.Empty, message, () => {
                    if (Disposed) {
                        return;
                    }

                    SelbevioServices.WebService.RemoveFriend (AddRemoveFriendCallback, user);
                }, null, Vernacular.Catalog.GetString ("Unfollow"));
            } else {
                FollowUser (user);
            }
        }

        void view_SongsActivated (object sender, EventArgs e)
        {
            NavigationManager.Navigate (typeof(IFavoritesView), user);
        }

        void view_PlaylistsActivated (object sender, EventArgs e)
        {
            NavigationManager.Navigate (typeof(IPlaylistsView), user);
        }

        void view_FollowersActivated (object sender, EventArgs e)
        {
            // Tells the users view which list to show for this user.
            var extras = new Dictionary<string, string> (1) {
                { NavigationManager.EXTRAS_LIST_TYPE, "followers" }
            };
            NavigationManager.Navigate (typeof(IUsersView), user, extras);
        }

        void view_FollowingActivated (object sender, EventArgs e)
        {
            var extras = new Dictionary<string, string> (1) {
                { NavigationManager.EXTRAS_LIST_TYPE, "following" }
            };
            NavigationManager.Navigate (typeof(IUsersView), user, extras);
        }

        void view_NowPlayingActivated (object sender, EventArgs e)
        {
            if (user == null || user.LastSourcePlayed == null) {
                return;
            }

            // A station source opens the song itself. Any other source is loaded with its tracks
            // and played from the song's position.
            if (user.LastSourcePlayed is Station) {
                NavigationManager.Navigate (user.LastSongPlayed);
            } else {
                if (user.LastSongPlayed != null) {
                string[] extras = {
                        "trackKeys",
                        "tracks"
                    };

                    Session.ObjectModels.GetWithExtras<Source> (user.LastSourcePlayed.TypedObjectKey, extras,
                        loadedSource => {
                          // Re-checked because the user may have been replaced or disposed while
                          // the source loaded.
                          if (Disposed || user == null || user.LastSourcePlayed == null ||
                               user.LastSourcePlayed.Tracks == null) {
                                return;
                            }

                            // IndexOf gives -1 when the song is not in the list, and that value is
                            // passed on unchanged.
                            var index = user.LastSourcePlayed.Tracks.IndexOf(user.LastSongPlayed);
                            NavigationManager.PlaySource(user.LastSourcePlayed, index, false, false);
                        });
                }
            }
        }

        void view_NowPlayingMenuActivated (object sender, EventArgs e)
        {
            if (user.LastSourcePlayed == null) {
                return;
            }

            if (user.LastSongPlayed != null) {
                // Index 0 is passed for the menu.
                View.ShowSourceMenu (user.LastSongPlayed, 0, null);
            }
        }

        void view_PlayStationActivated (object sender, EventArgs e)
        {
            // The station-catalog and unlock flags from the constructor are passed through.
            user.NavigateToTasteProfileStation (can_navigate_to_station_catalog, can_unlock_taste_profile);
        }

        void AddRemoveFriendCallback (SelbevioResult<bool> result)
        {
            // Read before any refresh, so it reflects the state before the request. A followed
            // user (CanUnfollow true) means this was an unfollow, which leads to "Stopped
            // Following" or "Error unfollowing user".
            var unfollowed = user.CanUnfollow;

            if (result.Success && result.Result) {
                if (!unfollowed) {
                    // The metric is recorded only for follows.
                    Session.Metrics.UserFollowed();
                }

                // Refreshes the following flags from the server, then shows the toast with the new
                // state.
                RefreshUser (user.ObjectKey, () => {
                    if (Disposed) {
                        return;
                    }

                    PopulateView ();

                    // A follow that is still waiting for approval shows "Request Sent" instead.
                    if (user.IsFollowPending) {
                        DialogManager.ShowToast (ToastType.Success, Vernacular.Catalog.GetString ("Request Sent"), true);
                    } else {
                        DialogManager.ShowToast (ToastType.Success, unfollowed ?
                            Vernacular.Catalog.GetString ("Stopped Following") : Vernacular.Catalog.GetString ("Now Following"), true);
                    }
                });
            } else {
                var errorString = unfollowed ? Vernacular.Catalog.GetString ("Error unfollowing user")
                    : Vernacular.Catalog.GetString ("Error following user");
                DialogManager.ShowToast (ToastType.Error, errorString, true);
            }
        }

        /// <summary>
        /// The state is chosen in priority order: following, then pending, then not followable. A
        /// user who can be unfollowed but is neither following nor pending maps to Invalid, which
        /// hides the button. The button is also hidden on the viewer's own profile and when there
        /// is no session user.
        /// </summary>
        void UpdateFollowButton ()
        {
            if (user == null || Disposed) {
                return;
            }

            var followingState = UserFollowingState.Invalid;

            if (user.IsFollowing) {
                followingState = UserFollowingState.Accepted;
            } else if (user.IsFollowPending) {
                followingState = UserFollowingState.Pending;
            } else if (!user.CanUnfollow) {
                followingState = UserFollowingState.NotFollowing;
            }

            bool allowFollow = followingState != UserFollowingState.Invalid
                && Session.CurrentUser != null && user.ObjectKey != Session.CurrentUser.ObjectKey;

            View.SetFollowingState (followingState);
            View.SetFollowButtonVisible (allowFollow);
            View.SetFollow (allowFollow, user.CanUnfollow,
                SelbevioCatalog.GetFollowActionString (user.CanUnfollow));
        }

        /// <summary>
        /// Uses the same priority order as UpdateFollowButton. It reads user without a null check,
        /// so ShouldHideUserDetails checks user first.
        /// </summary>
        private UserFollowingState GetUserFollowingState ()
        {
            if (user.IsFollowing) {
                return UserFollowingState.Accepted;
            } else if (user.IsFollowPending) {
                return UserFollowingState.Pending;
            } else if (!user.CanUnfollow) {
                return UserFollowingState.NotFollowing;
            }
            return UserFollowingState.Invalid;
        }

        void session_ConnectionStatusChanged (object sender, ConnectionStatusArgs args)
        {
            if (Disposed) {
                return;
            }

            // Going back online re-evaluates the follow button. Going offline hides it and leaves
            // edit mode.
            if (Session.IsSelbevioServiceAccessible) {
                UpdateFollowButton ();
            } else {
                View.SetFollowButtonVisible (false);
                View.SetEditing (false);
            }
        }

        void UnhookUserEvents ()
        {
            // Removing a handler that is not attached has no effect, so this can run before every
            // swap.
            if (user != null) {
                user.PropertyChanged -= user_PropertyChanged;
            }
        }

        void CheckUpdatedImage (SelbevioResult<string> response)
        {
            if (Disposed) {
                return;
            }

            // On success the session's current user is reloaded and shown. The false argument is
            // passed through as is.
            if (response.Success) {
                Session.ReloadCurrentUser (user => {
                    if (Disposed) {
                        return;
                    }

                    this.user = user;
                    PopulateView ();
                }, false);
            } else {
                DialogManager.ShowToast (ToastType.Error, "Error updating image", true);
            }
        }

        protected void view_ImageUpdated (byte[] imageData)
        {
            if (!IsCurrentUser) {
                return;
            }

            // Sent as a JPEG file upload under the field name "picture".
            SelbevioServices.WebService.SetUserPicture (CheckUpdatedImage,
                new FileData (imageData, "picture", "image.jpg", "image/jpeg"));
        }

        protected void view_ImportImage (string service)
        {
            if (!IsCurrentUser) {
                return;
            }

            // service is the name string from the photo sources, "facebook" or "twitter".
            SelbevioServices.WebService.ImportUserPicture (CheckUpdatedImage, service);
        }

        string GetGenderString (Gender gender)
        {
            // Female, Male and PreferNotToSay map to one-letter codes, and any other value gives
            // null.
            string genderString = null;

            if (gender == Gender.Female) {
                genderString = "f";
            } else if (gender == Gender.Male) {
                genderString = "m";
            } else if (gender == Gender.PreferNotToSay) {
                genderString = "n";
            }

            return genderString;
        }

        protected void GenerateErrorMessage (SelbevioServiceException exception, string fallback)
        {
            // Takes the first message for each field under "user_error" and joins them with
            // newlines. For example, username ["taken"] and email ["invalid","x"] give
            // "taken\ninvalid". When there is no such object or no messages, the fallback is
            // shown.
            if (exception != null && exception.Json != null) {
                object userErrorValue;
                ((Dictionary<string, object>)exception.Json).TryGetValue ("user_error", out userErrorValue);
                JsonObject userError = userErrorValue as JsonObject;
                if (userError != null)
                {
                    List<string> errorMessages = new List<string> ();
                    foreach(string key in ((Dictionary<string, object>)userError).Keys) {
                        JsonArray errors = ((Dictionary<string, object>)userError)[key] as JsonArray;
                        if (errors != null && ((List<object>)errors).Count > 0) {
                            errorMessages.Add (((List<object>)errors)[0] as string);
                        }
                    }
                    if (errorMessages.Count > 0) {
                        DialogManager.ShowToast (ToastType.Error, StringExtensions.Join (errorMessages, "\n"), true);
                        return;
                    }
                }
            }

            DialogManager.ShowToast (ToastType.Error, fallback, true);
        }

        protected void view_ProfileChanged (string firstName, string lastName, string username, string location, Gender gender)
        {
            // Compares each field with the session user and returns when nothing differs or when
            // this is not the viewer's own profile.
            if (!IsCurrentUser || (firstName == Session.CurrentUser.FirstName
                && lastName == Session.CurrentUser.LastName
                && location == Session.CurrentUser.Location
                && username == Session.CurrentUser.Username
                && gender == Session.CurrentUser.Gender)) {
                // nothing changed
                return;
            }

            if (firstName == string.Empty) {
                DialogManager.ShowToast (ToastType.Error, Vernacular.Catalog.GetString ("First name is required"), true);
                // Re-rendering puts the stored values back into the edit fields.
                PopulateView ();
                return;
            }

            SelbevioServices.WebService.SetUserInfo (response => {
                if (Disposed) {
                    return;
                }

                if (response.Success) {
                    // A successful response whose result is false shows nothing.
                    bool success = response.Result;
                    if (success) {
                        Session.ReloadCurrentUser (user => {
                            if (Disposed) {
                                return;
                            }

                            this.user = user;
                            PopulateView ();
                            DialogManager.ShowToast (ToastType.Success, Vernacular.Catalog.GetString ("Profile updated"), true);
                        }, false);
                    }
                } else {
                    // Repopulating on failure discards the rejected edits in the view.
                    PopulateView ();
                    GenerateErrorMessage (response.Exception, Vernacular.Catalog.GetString ("Error updating profile"));
                }
            }, firstName, lastName, username, location, GetGenderString (gender));
        }

        protected void view_PasswordChanged (string oldPassword, string newPassword, string verifyPassword)
        {
            if (!IsCurrentUser) {
                return;
            }

            // The checks run in order, and only the first failure is shown.
            if (string.IsNullOrEmpty (oldPassword)) {
                DialogManager.ShowToast (ToastType.Error, Vernacular.Catalog.GetString ("Current password cannot be empty"), true);
                return;
            }

            if (string.IsNullOrEmpty (newPassword)) {
                DialogManager.ShowToast (ToastType.Error, Vernacular.Catalog.GetString ("New password cannot be empty"), true);
                return;
            }

            if (string.IsNullOrEmpty (verifyPassword)) {
                DialogManager.ShowToast (ToastType.Error, Vernacular.Catalog.GetString ("You must verify your new password"), true);
                return;
            }

            // The two strings are compared with ordinal equality.
            if (newPassword != verifyPassword) {
                DialogManager.ShowToast (ToastType.Error, Vernacular.Catalog.GetString ("New password does not match verified password"), true);
                return;
            }

            SelbevioServices.WebService.ChangePassword (response => {
                if (Disposed) {
                    return;
                }

                if (response.Success && response.Result) {
                    DialogManager.ShowToast (ToastType.Success, Vernacular.Catalog.GetString ("Password updated"), true);
                } else {
                    GenerateErrorMessage (response.Exception, Vernacular.Catalog.GetString ("Error updating password"));
                }
            }, oldPassword, newPassword);
        }

        protected void view_EmailChanged (string password, string newEmail)
        {
            if (!IsCurrentUser) {
                return;
            }

            // Only emptiness is checked here, and the address format is left to the service.
            if (string.IsNullOrEmpty (password)) {
                DialogManager.ShowToast (ToastType.Error, Vernacular.Catalog.GetString ("Must provide password to change email"), true);
                return;
            }

            if (string.IsNullOrEmpty (newEmail)) {
                DialogManager.ShowToast (ToastType.Error, Vernacular.Catalog.GetString ("Must provide valid email address"), true);
                return;
            }

            SelbevioServices.WebService.ChangeEmail (response => {
                if (Disposed) {
                    return;
                }

                if (response.Success && response.Result) {
                    DialogManager.ShowToast (ToastType.Success, Vernacular.Catalog.GetString ("Email updated"), true);
                } else {
                    GenerateErrorMessage (response.Exception, Vernacular.Catalog.GetString ("Error updating email"));
                }
            }, password, newEmail);
        }

        private void SendProfileViewedEvent() {
            // Sent only when a user is set.
            if (user != null) {
                Session.Metrics.SendSegmentScreenViewedEvent (SegmentIOEventType.ProfileViewed, new Dictionary <string, object> {
                    { "sponsoredProfile", user.HasSponsoredProfile },
                    { "vanityName", user.Username },
                    { "userKey", user.ObjectKey.ToString () }
                });
            }
        }

        /// <summary>
        /// Holds the favorites shown in the track list, and GetTrack searches it.
        /// </summary>
        ListModel<ObjectModel> favorite_artist_list;

        private ListModel<ObjectModel> FavoriteArtistList {
            get { return favorite_artist_list; }
            set {
                // A null value is ignored and the previous list is kept. Otherwise the order is
                // reversed into a new list, so A, B, C becomes C, B, A.
                if (value != null) {
                    var list = value.Reverse ();
                    favorite_artist_list = new ListModel<ObjectModel> (list);
                }
            }
        }

        private void LoadFavoriteArtists() {
            // Stations, tracks and albums, artists, and playlists are requested together with the
            // avatar and album-count extras.
            SelbevioServices.WebService.GetFavorites (OnArtistsLoaded, user, new List<GetFavorites_Types> { GetFavorites_Types.Stations, GetFavorites_Types.TracksAndAlbums, GetFavorites_Types.Artists, GetFavorites_Types.Playlists }, extras:"avatarIcon, Artist.albumCount");
        }

        private void OnArtistsLoaded(SelbevioResult<ListModel<ObjectModel>> result)
        {
            // A missing result leaves the current list and view as they are.
            if (Disposed || result == null || result.Result == null) {
                return;
            }

            // The setter reverses the list, and the view is built from that reversed copy.
            FavoriteArtistList = result.Result;
            View.SetTracks (FavoriteArtistList.Select (favorite => CreateKeyedListItem (favorite)).ToList ());
        }

        private KeyedListItem CreateKeyedListItem(ObjectModel favorite) {
            if (favorite == null) {
                // A null entry becomes an empty list item.
                return KeyedListItem.Empty;
            }
            var source = favorite as Source;

            KeyedListItem item = new KeyedListItem {
                IconUri = favorite.IconUri,
                PrimaryText = source.GetPrimaryText (),
                SecondaryText = source.GetSecondaryText (),
                TertiaryText = source.GetTertiaryText (true),
                Key = favorite.ObjectKey,
                BadgeState = source.GetBadgeState (null),
                IsStation = source is Station
            };

            // Albums also carry their artist key.
            if (source is Album) {
                Album album = favorite as Album;
                item.ArtistKey = album.ArtistKey;
            }

            return item;
        }

        private ObjectModel GetTrack (string key)
        {
            // A linear search by key. It gives null when favorites have not loaded or nothing
            // matches.
            return FavoriteArtistList == null ? null : FavoriteArtistList.FirstOrDefault (t => t.ObjectKey == key);
        }
    }
}
