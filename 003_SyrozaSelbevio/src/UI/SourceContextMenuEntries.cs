/*
 * Builds a source's context menu as a dictionary from action to localized title, doing all the
 * work in the constructor. It first asks the source for a flags value describing its state. An
 * AutoPlayStation gets no entries, and station-like sources get a short list of favorites, start
 * and share. Every other source gets every possible entry added and then the ones that do not
 * apply removed, based on its type, the state flags, the containing context source and the view.
 * Because the base is a SortedDictionary, entries iterate in ascending action key order rather
 * than insertion order.
 */
using System;
using System.Collections.Generic;

using Vernacular;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.UI.Views;

using Syroza.Selbevio.Localization;
using Syroza.Selbevio.UI;


namespace Syroza.Selbevio.UI
{
    /// <summary>
    /// A simple class that keeps track of the mapping between each context menu "action"
    /// and its title.
    /// </summary>
    public class SourceContextMenuEntries : SortedDictionary<ContextMenuItemAction, string>
    {
        /// <summary>
        /// source is the item the menu is for, context_source is what it is shown inside and may be
        /// null, and view is the view displaying it. All three shape the result.
        /// </summary>
        public SourceContextMenuEntries (Source source, Source context_source, IView view)
            : base () {

            // Sometimes, tracks appear in albums. We want to know if the track is being shown in the context of an album.
            SourceContextMenuState state = source is Track ? source.GetContextMenuState (context_source, view) : source.GetContextMenuState (view);

            // The state is computed even on this early return, which leaves the menu empty.
            if (source is AutoPlayStation) {
                // AutoPlayStation takes no context menu options of its own
                return;
            } else if (source.ShouldShowStationSourceContextMenu ()) { // most probably a station
                // Each flag is tested by masking, so the test passes only when all bits of that
                // flag are set in state.
                if ((state & SourceContextMenuState.InFavorites) == SourceContextMenuState.InFavorites)
                    Add (ContextMenuItemAction.RemoveFromFavorites, Catalog.GetString ("Remove from Favorites"));
                else
                    Add (ContextMenuItemAction.AddToFavorites, Catalog.GetString ("Add to Favorites"));

                Add (ContextMenuItemAction.PlayStationSource, Catalog.GetString("Start station"));

                // Share needs a non-empty ShortUriString, the same value GetSmsString puts into
                // the share message.
                if (!(source is HeavyRotationStation) && !(source is HeavyRotationUserStation) && !String.IsNullOrEmpty(source.ShortUriString))
                    Add (ContextMenuItemAction.Share, Catalog.GetString ("Share"));
            } else { // anything other than a station, e.g. a track or album or playlist
                // Add throws on a duplicate key, so each action is added exactly once. Remove on
                // an absent key simply returns false, so the later removals can overlap without
                // harm. PlayTrackInSource and PlaySource share the "Play now" title, and the check
                // further down removes one of the two.
                Add (ContextMenuItemAction.PlayTrackInSource, Catalog.GetString("Play now")); // For tracks in album
                Add (ContextMenuItemAction.PlaySource, Catalog.GetString("Play now"));
                Add (ContextMenuItemAction.PlayFavorites, Catalog.GetString("Play favorite songs"));
                Add (ContextMenuItemAction.AddToFavorites, Catalog.GetString("Add to Favorites"));
                Add (ContextMenuItemAction.RemoveFromFavorites, Catalog.GetString("Remove from Favorites"));
                Add (ContextMenuItemAction.SyncToMobile, Catalog.GetString("Download to mobile"));
                Add (ContextMenuItemAction.RemoveFromMobile, Catalog.GetString("Remove from Downloads"));
                Add (ContextMenuItemAction.PlayShuffle, Catalog.GetString("Shuffle"));
                Add (ContextMenuItemAction.AddToPlaylist, Catalog.GetString("Add to playlist"));
                Add (ContextMenuItemAction.RemoveFromPlaylist, Catalog.GetString("Remove from this playlist"));
                Add (ContextMenuItemAction.DeletePlaylist, Catalog.GetString("Delete playlist"));
                Add (ContextMenuItemAction.GoToAlbum, Catalog.GetString("View this album"));
                Add (ContextMenuItemAction.RemoveFromQueue, Catalog.GetString("Don't play later"));
                Add (ContextMenuItemAction.AddToQueue, Catalog.GetString("Play later"));
                Add (ContextMenuItemAction.Share, CreateShareString (source));
                Add (ContextMenuItemAction.MoreBy, CreateMoreByString (source));
                Add (ContextMenuItemAction.PlayStation, CreateStationString (source));

                // Shuffle stays only for playlists and albums.
                if (!(source is Playlist) && !(source is Album))
                    Remove (ContextMenuItemAction.PlayShuffle);

                // Leaves at most one of the add/remove favorites entries, according to the
                // InFavorites flag.
                if ((state & SourceContextMenuState.InFavorites) == SourceContextMenuState.InFavorites)
                    Remove (ContextMenuItemAction.AddToFavorites);
                else
                    Remove (ContextMenuItemAction.RemoveFromFavorites);
                if (source is Label) {
                    Remove (ContextMenuItemAction.SyncToMobile);
                    Remove (ContextMenuItemAction.AddToQueue);
                }
                // LimitedDownloads loses favorites, download and share actions, and further down
                // also AddToQueue.
                if (source is LimitedDownloads) {
                    Remove (ContextMenuItemAction.AddToFavorites);
                    Remove (ContextMenuItemAction.SyncToMobile);
                    Remove (ContextMenuItemAction.RemoveFromMobile);
                    Remove (ContextMenuItemAction.Share);
                }
                // Collection albums cannot be played as a whole source or added to favorites from
                // here.
                if (source is AlbumFromCollection) {
                    Remove (ContextMenuItemAction.PlaySource);
                    Remove (ContextMenuItemAction.AddToFavorites);
                }
                // PlayFavorites survives only for an Album whose state has PartiallyInFavorites.
                if (!(source is Album) || (state & SourceContextMenuState.PartiallyInFavorites) != SourceContextMenuState.PartiallyInFavorites)
                    Remove (ContextMenuItemAction.PlayFavorites);

                // A track inside any context except a live radio stream keeps PlayTrackInSource,
                // for example a track on an album page. Otherwise the source plays on its own and
                // keeps PlaySource.
                if (source is Track && context_source != null && !(context_source is LiveRadioStream))
                    Remove (ContextMenuItemAction.PlaySource);
                else
                    Remove (ContextMenuItemAction.PlayTrackInSource);

                // When the source cannot stream, both play entries go, whichever one survived
                // above.
                if (!source.CanStream) {
                    Remove (ContextMenuItemAction.PlayTrackInSource);
                    Remove (ContextMenuItemAction.PlaySource);
                }


                bool in_current_track_list = (state & SourceContextMenuState.InCurrentTrackList) == SourceContextMenuState.InCurrentTrackList;
                bool in_a_queue = (state & SourceContextMenuState.InQueue) == SourceContextMenuState.InQueue;
                bool in_a_station = (state & SourceContextMenuState.InStation) == SourceContextMenuState.InStation;

                // Artists never get AddToQueue, as enforced by the queue check below.
                bool source_is_artist = source is Artist; // Since the artist page where this action is "more from artist", we really wouldn't want to play any tracks that we know are from the artist

                // The track-list flag counts only when there is a context source, and it is also
                // true whenever the context is the source itself.
                in_current_track_list = (in_current_track_list && context_source != null) || context_source == source;
                // The station flag counts only when the context is a Station.
                in_a_station = in_a_station && (context_source is Station);

                // RemoveFromQueue survives only when the source is queued, is not in the current
                // track list or a station context, and is shown in a player view or player list
                // view.
                if ((!in_a_queue || in_current_track_list || in_a_station) || (!(view is IPlayerListView) && !(view is IPlayerView)))
                    Remove (ContextMenuItemAction.RemoveFromQueue);

                // AddToQueue goes when the item is already queued in a player view, for artists,
                // and for LimitedDownloads.
                if (((in_a_queue && (view is IPlayerListView || view is IPlayerView)) || source_is_artist) || source is LimitedDownloads)
                    Remove (ContextMenuItemAction.AddToQueue);

                // Don't allow clicking on tracks and albums in the album track list, as this causes a nav to the same page
                if ((!(source is Track) && !(source is Album)) || (context_source is Album && view is ISourceListView))
                    Remove (ContextMenuItemAction.GoToAlbum);

                // The station entry requires HasRadio, and its title comes from
                // CreateStationString.
                if (!source.HasRadio)
                    Remove (ContextMenuItemAction.PlayStation);

                var playlist = source as Playlist;
                // Delete is offered only for playlists whose IsOwner is true.
                if (playlist == null || !playlist.IsOwner)
                    Remove (ContextMenuItemAction.DeletePlaylist);

                // Offline sources keep only RemoveFromMobile. Others keep only SyncToMobile, and
                // lose that too when CantTether is set, so neither download entry may appear.
                if ((state & SourceContextMenuState.AvailableOffline) == SourceContextMenuState.AvailableOffline)
                    Remove (ContextMenuItemAction.SyncToMobile);
                else {
                    Remove (ContextMenuItemAction.RemoveFromMobile);

                    bool cant_tether = (state & SourceContextMenuState.CantTether) == SourceContextMenuState.CantTether;
                    if (cant_tether)
                        Remove (ContextMenuItemAction.SyncToMobile);
                }

                // Compilation albums drop "More by", since their title would use the album's
                // ArtistDisplayName.
                if (source is Album && ((Album)source).IsCompilation == true)
                    Remove (ContextMenuItemAction.MoreBy);

                // AddToPlaylist is kept only for tracks and albums, and MoreBy only for tracks,
                // albums and artists.
                if (!(source is Track || source is Album)) {
                    Remove (ContextMenuItemAction.AddToPlaylist);

                    if (!(source is Artist))
                        Remove (ContextMenuItemAction.MoreBy);
                } else {
                    // we have an individual track in a synced playlist by itself in the Heavy Rotation playlists section.
                    if (context_source is Playlist && (context_source as Playlist).IsSetAvailableOffline)
                        Remove (ContextMenuItemAction.RemoveFromMobile);
                }

                // RemoveFromPlaylist needs the CanRemoveFromPlaylist flag in state.
                if ((state & SourceContextMenuState.CanRemoveFromPlaylist) != SourceContextMenuState.CanRemoveFromPlaylist)
                    Remove (ContextMenuItemAction.RemoveFromPlaylist);
            }
        }

        /// <summary>
        /// Picks the station title by source type. Types not listed keep the generic "Start
        /// station" text.
        /// </summary>
        static string CreateStationString (Source source)
        {
            string str = Catalog.GetString("Start station");

            if (source is Track) // Track or LimitedTrack
                str = Catalog.GetString("Start song station");
            else if (source is Album) // Album or HeavyRotation album or AlbumFromCollection
                str = Catalog.GetString("Start album station");
            else if (source is Playlist) // Playlist or HeavyRotation playlist
                str = Catalog.GetString("Start playlist station");
            else if (source is Artist) // Artist or HeavyRotation artist
                str = Catalog.GetString("Start artist station");

            return str;
        }

        static string CreateMoreByString (Source source)
        {
            // Stays empty for other types, though the constructor removes MoreBy for every type
            // except tracks, albums and artists.
            string name = String.Empty;

            if (source is Track) {
                Track track = source as Track;
                name = track.ArtistDisplayName;
            }
            else if (source is Album) {
                Album album = source as Album;
                name = album.ArtistDisplayName;
            }
            else if (source is Artist) {
                name = (source as Artist).Name;
            }

            string more_by = Catalog.GetString("More by {0}", "More by artist/playlist menu item. Parameter is artist name, or user's name");
            // Uses String.Format rather than Catalog.Format as GetSmsString does.
            return String.Format (more_by, name);
        }

        static string CreateShareString (Source source)
        {
            // A null display text formats as an empty string, leaving the title as "Share " with
            // nothing after it. Otherwise the type name is lowercased to sit inside the sentence.
            string display_text = source.GetDisplayTextForClrType ();
            if (display_text != null)
                display_text = display_text.ToLower ();

            string share = Catalog.GetString ("Share {0}", "Share artist/playlist/track/station");
            return String.Format (share, display_text);
        }
    }
}
