/*
 * Extension methods on Source turn a catalog item's syncing, offline, favorites and playback state
 * into UI values: collection and badge states, context-menu flags, display strings and per-type
 * player capabilities. Each method branches on the runtime subtype (Track, Album, Playlist,
 * Station, Artist, Label, LiveRadioStream, LimitedDownloads). It reads the item's own flags
 * together with static state from Session (current user, collection, offline sync and audio) and
 * from SelbevioPlayerFrontend (playback keys, queue, station). No state is stored here, so every
 * call reflects those objects as they are at call time. GetDownloadedSongCountString can fall back
 * to GetFinishedDownloadingSongCountString, both use GetTotalDownloadCount, and GetSecondaryText
 * calls Station.GetDescriptiveText.
 */
using System;
using System.Linq;
using Syroza.Data;
using Syroza.Selbevio;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Localization;
using Syroza.Selbevio.Player;
using Syroza.Selbevio.UI.Views;
using Vernacular;
using Hyena;

namespace Syroza.Selbevio.UI
{
    public static class SourceExtensions
    {
        /// <summary>
        /// Log tag built from the class name and passed to Log.Error when a source has neither
        /// loaded tracks nor track keys.
        /// </summary>
        private readonly static string TAG = typeof(SourceExtensions).Name;

        #region Collection States

        /// <summary>
        /// Checks run in priority order: syncing first, then offline status, then favorites. When
        /// nothing matches, only Track, Album and Playlist fall back to None, and any other type
        /// returns null, for example an Artist that is not in favorites. context_source only
        /// affects tracks.
        /// </summary>
        public static SourceCollectionState? GetCollectionState (this Source source, Source context_source = null)
        {
            if (source.IsSyncing) {
                return SourceCollectionState.Syncing;
            }

            if (source is Track)
            {
                // Inside a Playlist context, being offline playable is enough for Synced even if
                // the set-offline flag is false. Outside a playlist, that same track skips both
                // offline cases and falls through to the favorites check.
                if (context_source is Playlist)
                {
                    if (source.IsOfflinePlayable) {
                        return SourceCollectionState.Synced;
                    } else if (source.IsSetAvailableOffline) {
                        return SourceCollectionState.WillSync;
                    }
                }
                else if (source.IsSetAvailableOffline && source.IsOfflinePlayable)
                {
                    return SourceCollectionState.Synced;
                } else if (source.IsSetAvailableOffline && !source.IsOfflinePlayable) {
                    return SourceCollectionState.WillSync;
                }
            }
            else if (!(source is Station) && source.IsSetAvailableOffline)
            {
                // Stations are excluded from this branch, so a station can only report Syncing,
                // InFavorites or null. Other non-track types that are set offline report WillSync
                // until they become offline playable.
                if (source.IsOfflinePlayable) {
                    return SourceCollectionState.Synced;
                }
                return SourceCollectionState.WillSync;
            }

            if (source.IsInFavorites) {
                // A playlist where user is the owner will check isInFavorites as true even when it isn't in favorites
                var playlist = source as Playlist;
                // Owned playlists skip InFavorites and reach the None fallback below.
                if (playlist == null || !playlist.IsOwner) {
                    return SourceCollectionState.InFavorites;
                }
            }

            // Reached only when no state applied.
            if (source is Track || source is Album || source is Playlist) {
                return SourceCollectionState.None;
            }

            return null;
        }

        #endregion

        #region Source Menu States

        /// <summary>
        /// Passes a null context, so CanRemoveFromPlaylist is never set through this overload.
        /// </summary>
        public static SourceContextMenuState GetContextMenuState (this Source source, IView view)
        {
            return source.GetContextMenuState (null, view);
        }

        /// <summary>
        /// Builds a flag set by OR-ing independent checks, so several states can be combined in one
        /// result. Each check only adds a bit and none clears one, and the result is None when
        /// nothing applies.
        /// </summary>
        public static SourceContextMenuState GetContextMenuState (this Source source, Source context, IView view)
        {
            var ctx_menu_state = SourceContextMenuState.None;

            // Only albums distinguish full offline from partial offline. For other types,
            // IsSetAvailableOffline alone qualifies for any user, and a plus subscriber also
            // qualifies with the item fully set offline. Artists never get the offline flag.
            if (source is Album) {
                if (source.IsFullySetAvailableOffline) {
                    ctx_menu_state |= SourceContextMenuState.AvailableOffline;
                } else if (source.IsSetAvailableOffline) {
                    ctx_menu_state |= SourceContextMenuState.PartiallyAvailableOffline;
                }
            } else {
                if ((Session.CurrentUser.IsPlusSubscriber && source.IsFullySetAvailableOffline) || source.IsSetAvailableOffline) {
                    if (!(source is Artist)) {
                        ctx_menu_state |= SourceContextMenuState.AvailableOffline;
                    }
                }
            }

            // Only albums can be marked as partially in favorites; other types get InFavorites
            // only when fully favorited.
            if (source.IsFullyInFavorites) {
                ctx_menu_state |= SourceContextMenuState.InFavorites;
            } else if (source is Album && source.IsInFavorites) {
                ctx_menu_state |= SourceContextMenuState.PartiallyInFavorites;
            }

            // A track is flagged CantTether only when both the general check and the
            // region-specific check fail. For other types, the inner condition limits the flag to
            // albums and artists.
            if (source is Track) {
                var track = source as Track;
                if (!track.CanTether && !track.CanTetherForRegion) {
                    ctx_menu_state |= SourceContextMenuState.CantTether;
                }
            } else if (!source.CanTether) {
                if (source is Album || source is Track || source is Artist) {
                    ctx_menu_state |= SourceContextMenuState.CantTether;
                }
            }

            // Removal is offered only for a track shown inside an editable playlist context, and
            // not from a player list view.
            if (source is Track && context is Playlist && (context as Playlist).CanEdit && !(view is IPlayerListView)) {
                ctx_menu_state |= SourceContextMenuState.CanRemoveFromPlaylist;
            }

            // Each playback key is cast to ObjectKey before it is compared with the source's key.
            // This check and the queue and station checks below are null-guarded, so missing
            // player state just leaves those bits unset.
            if (SelbevioPlayerFrontend.PlaybackKeys != null &&
                SelbevioPlayerFrontend.PlaybackKeys.Any (key => (ObjectKey) key == source.ObjectKey)) {
                ctx_menu_state |= SourceContextMenuState.InCurrentTrackList;
            }

            if (SelbevioPlayerFrontend.Queue != null && SelbevioPlayerFrontend.Queue.IndexOf (source.ObjectKey) >= 0) {
                ctx_menu_state |= SourceContextMenuState.InQueue;
            }

            if (SelbevioPlayerFrontend.Station != null && SelbevioPlayerFrontend.Station.Tracks != null && SelbevioPlayerFrontend.Station.Tracks.IndexOf (source.ObjectKey) >= 0) {
                ctx_menu_state |= SourceContextMenuState.InStation;
            }

            return ctx_menu_state;
        }

        #endregion

        #region Catalog Overview Display Properties

        /// <summary>
        /// True for types whose rows show artist names; an album qualifies only when it is a
        /// compilation.
        /// </summary>
        public static bool GetDisplayArtists (this Source source)
        {
            var album = source as Album;
            return source is Playlist || source is Station || source is Track || source is LimitedDownloads ||
                   source is LiveRadioStream || (album != null && album.IsCompilation);
        }

        /// <summary>
        /// Same set of types as GetDisplayArtists, except that compilation albums are not included.
        /// </summary>
        public static bool ShouldDisplayArtwork (this Source source)
        {
            var shouldDisplay = source is Playlist || source is Station || source is Track || source is LimitedDownloads || source is LiveRadioStream;

            return shouldDisplay;
        }

        public static string GetPrimaryText (this Source source)
        {
            return source.Name;
        }

        /// <summary>
        /// Picks a single subtitle from the first matching cast; unlisted types return null.
        /// Despite the variable name, the text is not always artists: labels show a localized
        /// "Label", artists show an album count, downloads show the user's download limit and
        /// streams show their market.
        /// </summary>
        public static string GetSecondaryText (this Source source)
        {
            var album = source as Album;
            var playlist = source as Playlist;
            var track = source as Track;
            var label = source as Label;
            var station = source as Station;
            var artist = source as Artist;
            var downloads = source as LimitedDownloads;
            var stream = source as LiveRadioStream;

            string artists = null;

            if (album != null) {
                artists = album.ArtistDisplayName;
            } else if (playlist != null) {
                artists = SelbevioCatalog.GetPlaylistCreatorString (playlist);
            } else if (track != null) {
                // For example, an artist name A and an album name B give "A - B".
                artists = Catalog.Format ("{0} - {1}", track.ArtistDisplayName, track.AlbumName);
            } else if (label != null) {
                artists = Catalog.GetString ("Label");
            } else if (station != null) {
                artists = station.GetDescriptiveText ();
            } else if (artist != null) {
                artists = SelbevioCatalog.GetAlbumCountString ((int) artist.AlbumCount);
            } else if (downloads != null) {
                // The second argument to GetString is a note for translators, and the placeholder
                // is filled with Session.SelectDownloadLimits.
                artists = Catalog.Format (Catalog.GetString ("Your {0} songs to play anytime",
                    "{0} is the number of downloads a user is allowed"), Session.SelectDownloadLimits);
            } else if (stream != null) {
                artists = stream.Market;
            }

            return artists;
        }

        /// <summary>
        /// Albums show "{year} - {song count}" and add " ({duration})" when the duration is
        /// nonzero. Playlists show the song count and add the duration only when it is nonzero and
        /// showExtra is true. Tracks show only a nonzero duration, and streams show their format.
        /// Everything else, including zero-duration tracks, returns null.
        /// </summary>
        public static string GetTertiaryText (this Source source, bool showExtra = true)
        {
            var album = source as Album;
            var playlist = source as Playlist;
            var track = source as Track;
            var stream = source as LiveRadioStream;
            string extra = null;
            if (album != null) {
                var length = SelbevioCatalog.GetSongCountString ((int) album.Length);
                if (album.Duration != TimeSpan.Zero) {
                    extra = Catalog.Format ("{0} - {1} ({2})", album.ReleaseDate.Year, length, album.DurationString);
                } else {
                    extra = Catalog.Format ("{0} - {1}", album.ReleaseDate.Year, length);
                }
            } else if (playlist != null) {
                var length = SelbevioCatalog.GetSongCountString ((int) playlist.Length);
                if (playlist.Duration != TimeSpan.Zero && showExtra) {
                    extra = Catalog.Format ("{0} - {1}", length, playlist.DurationString);
                } else {
                   extra = length;
                }
            } else if (track != null) {
                if (track.Duration != TimeSpan.Zero) {
                    extra = track.DurationString;
                }
            } else if (stream != null) {
                extra = stream.Format;
            }

            return extra;
        }

        /// <summary>
        /// A partly favorited album shows the number of its favorited tracks, worded by the
        /// favorites formatter. For example, a 12-track album with 3 favorites gives
        /// GetFavoriteCountString(3). Otherwise the album's full Length is used as the song count.
        /// </summary>
        public static string GetSongCountString (this Album album)
        {
            int songCount = (int) album.Length;
            if (album.IsInFavorites && !album.IsFullyInFavorites) {
                songCount = NumberOfFavoritedSongs (album);
                return SelbevioCatalog.GetFavoriteCountString (songCount);
            }

            return SelbevioCatalog.GetSongCountString (songCount);
        }

        /// <summary>
        /// Counts track keys that the current user's collection reports as favorites. Returns 0
        /// when there is no user or collection, or when the album has no track keys.
        /// </summary>
        public static int NumberOfFavoritedSongs (this Album album)
        {
            if (Session.CurrentUser == null || Session.CurrentUser.Collection == null)
                return 0;

            if (album.TrackKeys != null && album.TrackKeys.Length > 0)
                return album.TrackKeys.Where (Session.CurrentUser.Collection.IsInFavorites).Count ();

            return 0;
        }

        /// <summary>
        /// A source missing from the sync engine's SourcesToSync list gets the finished-state text
        /// directly. Otherwise, tracks the offline audio store can stream now are compared with
        /// GetTotalDownloadCount. For example, 10 of 10 gives the finished text, while 4 of 10
        /// gives GetPartiallyDownloadedCountString(4, 10).
        /// </summary>
        public static string GetDownloadedSongCountString (this Source source)
        {
            var hasBeenSynced = Session.OfflineSync.SyncEngine.SourcesToSync.Contains (source.ObjectKey);
            if (!hasBeenSynced) {
                return GetFinishedDownloadingSongCountString (source);
            }

            var currentlyDownloaded = 0;
            // currentlyDownloaded stays 0 when there is no user, no collection or no track key
            // list.
            if (Session.CurrentUser != null && Session.CurrentUser.Collection != null && source.TrackKeys != null) {
                currentlyDownloaded = source.TrackKeys.Where (key => Session.OfflineAudio.CanStreamTrack (key)).Count ();
            }
            var totalDownloadCount = source.GetTotalDownloadCount ();

            if (totalDownloadCount > 0) {
                if (totalDownloadCount == currentlyDownloaded) {
                    return GetFinishedDownloadingSongCountString (source);
                } else {
                    return SelbevioCatalog.GetPartiallyDownloadedCountString (currentlyDownloaded, totalDownloadCount);
                }
            }

            // Reached only with a total of zero or less, giving the plain song-count text for that
            // value.
            return SelbevioCatalog.GetSongCountString (totalDownloadCount);
        }

        /// <summary>
        /// Uses the song-count wording when the source is both fully set offline and fully offline
        /// playable, and the download-count wording otherwise. Both wordings are applied to the
        /// same GetTotalDownloadCount value.
        /// </summary>
        public static string GetFinishedDownloadingSongCountString (Source source)
        {
            var totalDownloadCount = source.GetTotalDownloadCount ();
            var isFullySet = source.IsFullySetAvailableOffline;
            var isFullyOfflinePlayable = source.IsFullyOfflinePlayable;

            if (isFullySet && isFullyOfflinePlayable) {
                return SelbevioCatalog.GetSongCountString (totalDownloadCount);
            } else {
                return SelbevioCatalog.GetDownloadCountString (totalDownloadCount);
            }
        }

        /// <summary>
        /// Returns 0 without a current user, and only albums and playlists can give a nonzero
        /// count. Loaded Tracks are preferred over TrackKeys. Album tracks count only if the user
        /// set them offline, and loaded album tracks must also be tetherable. Playlists count every
        /// tetherable loaded track, or every key when tracks aren't loaded, with no offline check.
        /// When neither list exists, an error is logged and 0 is returned.
        /// </summary>
        public static int GetTotalDownloadCount (this Source source)
        {
            if (Session.CurrentUser == null)
                return 0;

            var totalDownloadCount = 0;
            if (source is Album) {
               if (source.HasLoadedTracks) {
                    totalDownloadCount = source.Tracks.Where (track => track != null && track.CanTether && Session.CurrentUser.Collection.IsSetOffline (track.ObjectKey)).Count ();
                } else if (source.TrackKeys != null) {
                    totalDownloadCount = source.TrackKeys.Where (key => Session.CurrentUser.Collection.IsSetOffline (key)).Count ();
                } else {
                   Log.Error (TAG, "TrackKeys null for source {0}", source.ObjectKey);
                }
            } else if (source is Playlist) {
                if (source.HasLoadedTracks) {
                    totalDownloadCount = source.Tracks.Where (track => track != null && track.CanTether).Count ();
                } else if (source.TrackKeys != null) {
                    totalDownloadCount = source.TrackKeys.Length;
                } else {
                    Log.Error (TAG, "TrackKeys null for source {0}", source.ObjectKey);
                }
            }

            return totalDownloadCount;
        }

        #endregion

        #region Review

        /// <summary>
        /// Returns an empty string, not null, for types other than album, playlist and track.
        /// </summary>
        public static string GetReviewSubtitleText (this Source source)
        {
            var subtitleText = string.Empty;

            var album = source as Album;
            var playlist = source as Playlist;
            var track = source as Track;

            if (album != null) {
                subtitleText = Catalog.Format ("{0} - {1}", album.Name, album.ArtistDisplayName);
            } else if (playlist != null) {
                // The pattern is localized first and then filled, so a translation can reorder the
                // playlist name and the owner name.
                subtitleText = Catalog.GetString ("{0} by {1}", "{0} is the name of the playlist, {1} is the name of a user");
                subtitleText = Catalog.Format (subtitleText, playlist.Name, playlist.OwnerName);
            } else if (track != null) {
                subtitleText = Catalog.Format ("{0} - {1}", track.Name, track.ArtistDisplayName);
            }

            return subtitleText;
        }

        #endregion

        #region Badges

        /// <summary>
        /// Returns false when no tracks are loaded. With syncedOnly, tracks that are not offline
        /// playable are skipped, so only the playable ones need a positive TrackNumber. The first
        /// number of 0 or less stops the loop with false. If syncedOnly skips every track, the
        /// result stays true.
        /// </summary>
        public static bool AreAllTrackNumbersAvailable (this Source source, bool syncedOnly)
        {
            // if we have no tracks loaded, or don't want undownloaded tracks, we're done
            var hasAllTrackNumbers = false;

            if (source.Tracks != null && source.Tracks.Count > 0) {

                hasAllTrackNumbers = true;
                foreach (var track in source.Tracks) {
                    if (syncedOnly && !track.IsOfflinePlayable) {
                        continue;
                    }

                    if (track.TrackNumber <= 0) {
                        hasAllTrackNumbers = false;
                        break;
                    }
                }
            }

            return hasAllTrackNumbers;
        }

        public static SourceBadgeState GetBadgeState (this Source source, Source contextSource = null, bool syncedOnly = false)
        {
            // Badges are suppressed entirely when the service is unreachable or syncedOnly is set,
            // before any type is checked.
            if (!Session.IsSelbevioServiceAccessible || syncedOnly) {
                return SourceBadgeState.None;
            }

            var track = source as Track;
            var playlist = source as Playlist;
            var album = source as Album;
            var station = source as Station;
            var artist = source as Artist;
            var label = source as Label;
            var stream = source as LiveRadioStream;

            var badgeState = SourceBadgeState.None;
            var album_ctx = contextSource as Album;
            var playlist_ctx = contextSource as Playlist;
            var track_ctx = contextSource as Track;
            var downloads_ctx = contextSource as LimitedDownloads;

            // A track in an album context hides its badge when the album as a whole already has
            // that state: fully set offline for the sync badges, or fully favorited for the
            // favorites badge. For example, a syncing track in a fully offline album gets None,
            // while in a partially offline album it gets Syncing.
            if (track != null && album_ctx != null) {
                var fullAlbum = album_ctx.IsFullySetAvailableOffline;
                if (track.IsSyncing) {
                    badgeState = fullAlbum ? SourceBadgeState.None : SourceBadgeState.Syncing;
                } else if (track.IsSetAvailableOffline && track.IsOfflinePlayable) {
                    badgeState = fullAlbum ? SourceBadgeState.None : SourceBadgeState.Synced;
                } else if (track.IsSetAvailableOffline) {
                    badgeState = fullAlbum ? SourceBadgeState.None : SourceBadgeState.WillSync;
                } else if (track.IsInFavorites) {
                    badgeState = album_ctx.IsFullyInFavorites ? SourceBadgeState.None : SourceBadgeState.InFavorites;
                }
            } else if (track != null && (playlist_ctx != null || track_ctx != null || downloads_ctx != null || contextSource == null)) {
                if (track.IsSyncing) {
                    badgeState = SourceBadgeState.Syncing;
                } else if (track.IsSetAvailableOffline && track.IsOfflinePlayable) {
                    badgeState = SourceBadgeState.Synced;
                } else if (track.IsSetAvailableOffline) {
                    badgeState = SourceBadgeState.WillSync;
                } else if (track.IsInFavorites) {
                    badgeState = SourceBadgeState.InFavorites;
                }
            } else if (playlist != null) {
                if (playlist.IsSyncing) {
                    badgeState = SourceBadgeState.Syncing;
                } else if (playlist.IsSetAvailableOffline && playlist.IsFullyOfflinePlayable) {
                    badgeState = SourceBadgeState.Synced;
                } else if (playlist.IsSetAvailableOffline) {
                    badgeState = SourceBadgeState.WillSync;
                } else if (playlist.IsInFavorites) {
                    badgeState = SourceBadgeState.InFavorites;
                }
            } else if (album != null) {
                // There is a bug with the Selbevio service where isInAllDownloads is false even when isInAnyDownloads is true, for partially downloaded Albums (notably Pandora).
                // We used to check 'allTracksOfflinePlayable' below to check isAvailableOffline, but this was giving back inconsistent results for albums and movies.
                // So we go back to using allTrackAreInSourceDownloads but still check allTracksOfflinePlayable to deal with the Selbevio API bug.

                if (album.IsSyncing && album.IsFullySetAvailableOffline && !album.IsFullyOfflinePlayable) {
                    badgeState = SourceBadgeState.Syncing;
                } else if (album.IsFullyOfflinePlayable) {
                    badgeState = SourceBadgeState.Synced;
                } else if (album.IsFullySetAvailableOffline) {
                    badgeState = SourceBadgeState.WillSync;
                } else if (album.IsFullyInFavorites) {
                    badgeState = SourceBadgeState.InFavorites;
                }
            } else if (station != null) {
                // Stations, artists, labels and streams can only get the favorites badge.
                if (station.IsInFavorites) {
                    badgeState = SourceBadgeState.InFavorites;
                }
            } else if (artist != null) {
                if (artist.IsInFavorites) {
                    badgeState = SourceBadgeState.InFavorites;
                }
            } else if (label != null) {
                if (label.IsInFavorites) {
                    badgeState = SourceBadgeState.InFavorites;
                }
            } else if (stream != null) {
                if (stream.IsInFavorites) {
                    badgeState = SourceBadgeState.InFavorites;
                }
            }

            return badgeState;
        }

        #endregion

        /// <summary>
        /// The Replace calls match the English words only, so a translation keeps its line breaks
        /// as written. Types other than track, album and playlist get a message that starts with a
        /// newline followed by the free-stations line.
        /// </summary>
        public static string GetTakeoverMessage (this Source source)
        {
            var message = string.Empty;
            if (source is Track) {
                // title changed based on feedback. localized version wasn't taken into account
                message = Catalog.GetString ("We've started a song-based station for you.").Replace ("song-based", "\nsong-based");
            } else if (source is Album) {
                // title changed based on feedback. localized version wasn't taken into account
                message = Catalog.GetString ("We've started an album-based station for you.").Replace ("album-based", "\nalbum-based");
            } else if (source is Playlist) {
                // title changed based on feedback. localized version wasn't taken into account
                message = Catalog.GetString ("We've started a playlist-based station for you.").Replace ("playlist-based", "\nplaylist-based");
            }
            message += "\n" + Catalog.GetString ("Stations are always free.");

            return message;
        }

        /// <summary>
        /// Upsell text chosen by type; anything other than a track, album or playlist gets the
        /// generic line.
        /// </summary>
        public static string GetTakeoverSecondaryMessage (this Source source)
        {
            if (source is Track) {
                return Catalog.GetString ("Upgrade to play any song, anytime.");
            } else if (source is Album || source is Playlist) {
                return Catalog.GetString ("Upgrade to play albums and playlists.");
            } else {
                return Catalog.GetString ("Play albums, songs, and playlists.");
            }
        }

        /// <summary>
        /// Returns false for a null source or no current user. Streams, and radio-capable sources
        /// for free-radio users, depend only on service access. For unlimited or plus users,
        /// stations, labels and artists need service access, and labels and artists also need
        /// HasRadio. Other content needs service access or to be set offline. For example, a plus
        /// user offline can play an album set offline but not one that isn't. Any other user gets
        /// false.
        /// </summary>
        public static bool IsPlayableFromSearch (this Source source)
        {
            if (source != null && Session.CurrentUser != null) {

                if (source is LiveRadioStream) {
                    return Session.IsSelbevioServiceAccessible;
                }

                if (Session.CurrentUser.IsFreeRadio && source.HasRadio) { // if they have radio, a station is playable
                    return Session.IsSelbevioServiceAccessible;
                }

                if (Session.CurrentUser.HasUnlimited || Session.CurrentUser.IsPlusSubscriber) {
                    var isRadio = source is Station || source is Label || source is Artist;

                    // if it's a radio, we must be able to stream radio
                    if (isRadio && !Session.IsSelbevioServiceAccessible) {
                        return false;
                    }

                    if (source is Station) {
                        return true; // all stations are playable
                    }

                    // if it's a playable content OR we're fully available offline, OR it's playable from cache, it can be played
                    if (isRadio && !source.HasRadio) {
                        return false;
                    }

                    if (!Session.IsSelbevioServiceAccessible && !source.IsSetAvailableOffline) {
                        return false;
                    }

                    return true;
                }
            }

            return false;
        }

        public static string GetSponsoredSourceName (this Source source)
        {
            // Uses the source's Type flags rather than runtime subtype checks; unmatched types get
            // the plain "SPONSORED" label.
            if (source.Type.IsStation) {
                return Catalog.GetString ("SPONSORED STATION");
            } else if (source.Type.IsAlbum) {
                return Catalog.GetString ("SPONSORED ALBUM");
            } else if (source.Type.IsTrack) {
                return Catalog.GetString ("SPONSORED TRACK");
            } else if (source.Type.IsPlaylist) {
                return Catalog.GetString ("SPONSORED PLAYLIST");
            } else {
                return Catalog.GetString ("SPONSORED");
            }
        }

        #region Player States for different Source types (Stations, Streams, Tracks, Albums, etc)

        public static bool SupportsSkips (this Source source)
        {
            // Stations defer to their own CanSkip flag, live streams never allow skips, and every
            // other type allows them.
            if (source is Station) {
                var station = source as Station;
                return station.CanSkip;
            }

            return !(source is LiveRadioStream);
        }

        public static bool ShowsStationCatalogButton (this Source source)
        {
            return source is Station || source is LiveRadioStream;
        }

        public static bool SupportsVoting (this Source source)
        {
            return source is Station || source is LiveRadioStream;
        }

        public static bool SupportsShuffleRepeat (this Source source)
        {
            // Stations and live streams are excluded from shuffle/repeat here and from autoplay
            // below.
            return !(source is Station) && !(source is LiveRadioStream);
        }

        public static bool SupportsAutoPlay (this Source source)
        {
            return !(source is Station) && !(source is LiveRadioStream);
        }

        public static bool SupportsPresetControl (this Source source)
        {
            // The options for SourceType.Mixed are Album and Playlist, both of which are reachable from AlbumListViewPage or PlaylistListViewPage
            // where one can enable / disable shuffle / repeat
            return source is Station;
        }

        public static bool ShouldTruncateMiddle (this Source source)
        {
            return source is Station || source is LiveRadioStream;
        }

        public static bool ShouldShowBufferingStateOnSkip (this Source source)
        {
            return source is Station || source is LiveRadioStream;
        }

        public static bool ShouldNavigateOrPlayOnSelected (this Source source)
        {
            return source is Station || source is LiveRadioStream;
        }

        public static bool ShouldIncludeStationDataOnNavigate (this Source source)
        {
            // Exact inverse of ShouldNavigateOrPlayOnSelected: true for everything except stations
            // and live streams.
            return !(source is Station || source is LiveRadioStream);
        }

        // include live_radio_stream here even though streams can't reach the PlayerListViewPage (current track options)
        public static bool ShouldShowStopButton (this Source source)
        {
            return source is LiveRadioStream;
        }

        public static bool ShouldShowVotingOptionsOnVote (this Source source)
        {
            return source is Station;
        }

        public static bool ShouldShowStationSourceContextMenu (this Source source)
        {
            return source is Station || source is LiveRadioStream;
        }

        public static bool ShouldReformatStationPlayerMetadata (this Source source)
        {
            return source is Station || source is LiveRadioStream;
        }

        #endregion
    }
}
