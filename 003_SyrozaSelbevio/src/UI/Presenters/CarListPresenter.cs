/*
 * Builds the nested lists for a car head-unit browser and turns each activation in the view into
 * the matching content load. The view raises item, scroll and source events carrying an index
 * path, and the presenter picks a loader from the path's depth and root index. Each loader fills a
 * caller-supplied list, sometimes over several paged requests, then hands it to SetList, which
 * pushes it or an empty message to the view and reports to the completion handler. The root menu
 * depends on whether the service is reachable; session events rebuild it and refresh the
 * taste-profile station entry. Async callbacks mostly check Disposed before touching the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Hyena.Json;
using Vernacular;

using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Local;
using Syroza.Selbevio.Localization;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.Player;

using Syroza.Selbevio.UI.Views;

namespace Syroza.Selbevio.UI.Presenters
{
  /// <summary>
  /// Row order in the online and offline root lists must match the index tests in IsKeepListening,
  /// IsCollection, IsPlaylists and IsBrowse.
  /// </summary>
  public class CarListPresenter : Presenter<ICarListView>
  {
    /// <summary>
    /// The same object sits at index 0 of the cached online root list, so ResetTasteProfileStation
    /// can update its fields in place. It stays null until OnlineGroups is first read.
    /// </summary>
    private PlayableContentItem taste_profile_station_item;
    /// <summary>
    /// Built once by the lazy properties and reused after that; nothing shown here clears these
    /// caches.
    /// </summary>
    private List<PlayableContentItem> online_groups;
    private List<PlayableContentItem> offline_groups;

    /// <summary>
    /// The handlers are subscribed before the first reload. ReloadLists runs before
    /// ResetTasteProfileStation, so when online the cached taste-profile item already exists by the
    /// time the station callback looks for it.
    /// </summary>
    public CarListPresenter (ICarListView view) : base (view)
    {
      view.SourceActivated += view_SourceSelected;
      view.ItemActivated += view_ItemActivated;
      view.ScrollLoadActivated += view_ScrollLoadActivated;

      Session.ConnectionStatusChanged += session_ConnectionStatusChanged;
      Session.SessionStatusChanged += session_StatusChanged;

      ReloadLists ();
      ResetTasteProfileStation ();
    }

    /// <summary>
    /// Unsubscribes the same handlers the constructor attached so the view and the session no
    /// longer call into a disposed presenter.
    /// </summary>
    public override void Dispose ()
    {
      View.SourceActivated -= view_SourceSelected;
      View.ItemActivated -= view_ItemActivated;
      View.ScrollLoadActivated -= view_ScrollLoadActivated;

      Session.ConnectionStatusChanged -= session_ConnectionStatusChanged;
      Session.SessionStatusChanged -= session_StatusChanged;

      base.Dispose ();
    }

    /// <summary>
    /// Clears the view, then passes an empty list so SetList shows only the given message at the
    /// root path.
    /// </summary>
    private void ReloadLists (string emptyString)
    {
      View.ReloadLists ();
      SetList (new List<PlayableContentItem> (), new List<uint> (), emptyString, (c, e) => {});
    }

    /// <summary>
    /// Checks run in order: no login or no current user gives the login prompt first. A free-radio
    /// user who is offline gets the upgrade prompt. Anyone else gets the online or the offline root
    /// list.
    /// </summary>
    public void ReloadLists ()
    {
      if (!Session.IsAuthenticated || Session.CurrentUser == null) {
        ReloadLists (Catalog.GetString ("Log in to listen"));
        return;
      } else if (!Session.IsSelbevioServiceAccessible && Session.CurrentUser != null && Session.CurrentUser.IsFreeRadio) {
        ReloadLists (Catalog.GetString ("Upgrade to listen offline"));
        return;
      }

      var groups = Session.IsSelbevioServiceAccessible ? OnlineGroups : OfflineGroups;

      View.ReloadLists ();
      SetList (groups, new List<uint> (), string.Empty, (c, e) => {});
    }

    /// <summary>
    /// Joins path indices with underscores, so [2, 0, 5] becomes "2_0_5"; an empty path gives an
    /// empty string.
    /// </summary>
    public string BuildIndexKey (List<int> indexPath)
    {
      return string.Join ("_", indexPath.ToArray ());
    }

    /// <summary>
    /// A connectivity change switches the root between the online and offline lists, so the view's
    /// availability flag is updated before the lists are rebuilt.
    /// </summary>
    private void session_ConnectionStatusChanged (object sender, ConnectionStatusArgs args)
    {
      View.SetServiceAvailable (Session.IsSelbevioServiceAccessible);
      ReloadLists ();
      ResetTasteProfileStation ();
    }

    private void session_StatusChanged (object sender, SessionStatusArgs args)
    {
      ReloadLists ();
      ResetTasteProfileStation ();
    }

    /// <summary>
    /// Looks up the taste-profile station, preferring the cache, and copies its name, key, subtitle
    /// and icon onto the shared root item before the root lists are reloaded. Nothing happens if
    /// the user is missing, the service is offline or the key is empty.
    /// </summary>
    private void ResetTasteProfileStation ()
    {
      if (Session.CurrentUser != null && Session.IsSelbevioServiceAccessible) {

        var secondaryText = Catalog.GetString ("A station featuring your favorites");

        var key = Session.CurrentUser.TasteProfileRadioKey;

        if (Session.CurrentUser != null && key != ObjectKey.Empty) {

          Session.ObjectModels.Get<Station> (key, station => {

            // The lookup can finish after disposal or logout, so both are rechecked before the
            // item or the view is touched.
            if (Disposed) {
              return;
            }

            if (Session.CurrentUser == null) {
              return;
            }

            var title = Session.CurrentUser.LockedStationName;

            if (taste_profile_station_item != null) {
              // A missing station or locked name blanks the title instead of leaving a stale one;
              // subtitle and artwork are cleared the same way when the station is null.
              if (station == null || title == null) {
                taste_profile_station_item.Title = string.Empty;
              } else {
                taste_profile_station_item.Title = title;
              }
              taste_profile_station_item.Key = Session.CurrentUser.TasteProfileRadioKey.ToString ();
              taste_profile_station_item.PlayableSource = Session.CurrentUser.TasteProfileRadioKey.ToString ();
              taste_profile_station_item.Subtitle = station != null ? secondaryText : string.Empty;
              taste_profile_station_item.Artwork = station != null ? station.IconUri : null;
            }

            // Reloading pushes the updated taste-profile item to the view, because the view is
            // handed the same cached list.
            ReloadLists ();

          }, ObjectModelLoadBehavior.PreferCache);
        }
      }
    }

    /// <summary>
    /// Offline root: Downloads is row 0 and Playlists is row 1, which matches the offline branches
    /// of IsCollection and IsPlaylists.
    /// </summary>
    protected List<PlayableContentItem> GetOfflineGroups ()
    {
      return new List<PlayableContentItem> () {
        new PlayableContentItem () {
          // Keys for the menu rows are the localized titles, so they only label the row and are
          // not object keys.
          Title = Catalog.GetString ("Downloads"),
          Key = Catalog.GetString ("Downloads"),
          IsContainer = true
        },
        PlaylistsEntry
      };
    }

    /// <summary>
    /// Online root: taste profile 0, Keep Listening 1, Favorites 2, Playlists 3, Stations 4. Its
    /// type "tp" is not an Album or Playlist, so activating it does not take the LoadSource branch.
    /// </summary>
    protected List<PlayableContentItem> GetOnlineGroups ()
    {
      // Also stores the new item in the field so later station lookups change what the cached list
      // holds.
      taste_profile_station_item = new PlayableContentItem () {
        Title = Session.CurrentUser != null ? Session.CurrentUser.LockedStationName : string.Empty,
        Key = Session.CurrentUser != null ? Session.CurrentUser.TasteProfileRadioKey.ToString () : string.Empty,
        Type = "tp",
        IsContainer = false,
        IsPlayable = true,
        PlayableSource = Session.CurrentUser != null ? Session.CurrentUser.TasteProfileRadioKey.ToString () : string.Empty,
        PlayableSourceType = "tp"
      };

      return new List<PlayableContentItem> () {
        taste_profile_station_item,
        new PlayableContentItem () {
          Title = Catalog.GetString ("Keep Listening"),
          Key = Catalog.GetString ("Keep Listening"),
          IsContainer = true
        },
        new PlayableContentItem () {
          Title = Catalog.GetString ("Favorites"),
          Key = Catalog.GetString ("Favorites"),
          IsContainer = true
        },
        PlaylistsEntry,
        new PlayableContentItem () {
          Title = Catalog.GetString ("Stations"),
          Key = Catalog.GetString ("Stations"),
          IsContainer = true
        }
      };
    }

    private List<PlayableContentItem> OnlineGroups {
      get {
        if (online_groups == null) {
          online_groups = GetOnlineGroups ();
        }
        return online_groups;
      }
    }

    private List<PlayableContentItem> OfflineGroups {
      get {
        if (offline_groups == null) {
          offline_groups = GetOfflineGroups ();
        }
        return offline_groups;
      }
    }

    /// <summary>
    /// Maps a model to a row. Topics use their image URL and headline in place of the icon and
    /// name. Tracks, stations and live streams are leaves and are the only playable rows. Albums
    /// and playlists are source containers that open through LoadSource. The source context
    /// supplies what the player loads when the row is chosen.
    /// </summary>
    private PlayableContentItem CreateContentItem (ObjectModel model, bool includeArtwork, bool includeSecondary = true, ObjectModel sourceContext = null)
    {
      var topic = model as Topic;

      var artwork = includeArtwork ? model.IconUri : null;
      // The topic's image replaces the icon only when artwork was requested at all.
      if (includeArtwork && topic != null) {
        artwork = topic.ImageUrl;
      }

      return new PlayableContentItem () {
        Key = model.ObjectKey,
        Title = topic != null ? topic.Headline : model.Name,
        Subtitle = includeSecondary ? GetSecondary (model) : null,
        Artwork = artwork,
        Type = model.Type,
        IsContainer = !(model is Track || model is Station || model is LiveRadioStream),
        IsSourceContainer = model is Album || model is Playlist,
        PlayableSourceType = sourceContext != null ? sourceContext.Type : null,
        PlayableSource = sourceContext != null ? sourceContext.ObjectKey : null,
        IsStation = model is Station,
        IsLiveStation = model is LiveRadioStream,
        IsPlayable = model is Station || model is Track || model is LiveRadioStream
      };
    }

    /// <summary>
    /// Every loader ends here. An empty list shows the given message and reports false with that
    /// message; otherwise the list is shown under indexPath and the handler gets true with no
    /// message.
    /// </summary>
    private void SetList (List<PlayableContentItem> list, List<uint> indexPath, string primaryEmptyString, Action<bool, string> completionHandler)
    {
      if (list.Count == 0) {
        View.SetEmpty (primaryEmptyString, indexPath);
        completionHandler (false, primaryEmptyString);
        return;
      }

      View.SetList (list, indexPath);
      completionHandler (true, null);
    }

    /// <summary>
    /// Only TracksAndAlbums keeps its own download type; every other favorite type, Artists and
    /// Stations included, maps to Playlists.
    /// </summary>
    private GetSynced_Type FavoriteToDownloadType (GetFavorites_Types type)
    {
      switch (type) {
        case GetFavorites_Types.TracksAndAlbums:
        return GetSynced_Type.TracksAndAlbums;
        default:
        return GetSynced_Type.Playlists;
      }
    }

    /// <summary>
    /// Pages through favorites into the shared list. Each non-empty page triggers the next request,
    /// starting after the last item received, until a page comes back empty. For example, pages of 50 and 12 items
    /// are followed by a request at 62. Offline data arrives in a single call and ends at once.
    /// </summary>
    public void GetFavorites (List<PlayableContentItem> list, List<uint> indexPath, GetFavorites_Types type, Action<bool, string> completionHandler, int start = 0)
    {
      // Every page appends to the same list, so the view receives everything gathered so far once
      // paging ends.
      SelbevioResultCallback<ListModel<ObjectModel>> favoritesCallback = (SelbevioResult<ListModel<ObjectModel>> response) => {

        // After disposal the callback returns without calling the completion handler.
        if (Disposed) {
          return;
        }

        if (response == null || response.Result == null) {
          completionHandler (false, Catalog.GetString ("Error retrieving content"));
          return;
        }

        foreach (var entry in response.Result) {
          // Each entry is its own playable source, so choosing it later loads that model itself.
          list.Add (CreateContentItem (entry, true, true, entry));
        }

        // The message is kept even when earlier pages filled the list; SetList shows it only if
        // the list is still empty.
        if (response.Result.Count == 0 || !Session.IsSelbevioServiceAccessible) {
          string empty = string.Empty;
          if (Session.IsSelbevioServiceAccessible) {
            switch (type) {
              case GetFavorites_Types.TracksAndAlbums:
              empty = "No albums or songs in favorites.";
              break;
              case GetFavorites_Types.Artists:
              empty = "No artists in favorites.";
              break;
              case GetFavorites_Types.Stations:
              empty = "No stations in favorites.";
              break;
              case GetFavorites_Types.Playlists:
              empty = "No playlists in favorites.";
              break;
            }
          } else {
            // Offline, the collection shows only Albums & Songs (row 0) and Playlists (row 1). Row
            // 1 maps to Artists in GetCollection, and this conversion turns it into the playlist
            // downloads. Its empty text is the downloaded-playlists one.
            switch (FavoriteToDownloadType (type)) {
              case GetSynced_Type.TracksAndAlbums:
              empty = "No downloaded albums or songs.";
              break;
              case GetSynced_Type.Playlists:
              empty = "No downloaded playlists.";
              break;
            }
          }
          SetList (list, indexPath, empty, completionHandler);
          return;
        }

        GetFavorites (list, indexPath, type, completionHandler, start + response.Result.Count);
      };

      // Read once after the callback is built; without a user the handler gets an error and no
      // request is made.
      var user = Session.CurrentUser;

      if (user == null) {
        completionHandler (false, Catalog.GetString ("Error retrieving content"));
        return;
      }

      var collection = user.Collection;

      if (Session.IsSelbevioServiceAccessible) {
        // For TracksAndAlbums the favorites come back as artists sorted by name; opening one at
        // depth 3 then loads that artist's favorite albums.
        if (type == GetFavorites_Types.TracksAndAlbums) {
          SelbevioServices.WebService.GetArtistsFromFavoriteTracks (favoritesCallback, user,
                                                                sort: GetArtistsFromFavoriteTracks_Sort.Name, start: start);
        } else {
          collection.GetFavorites (favoritesCallback, type, start: start);
        }
      } else {
        if (type == GetFavorites_Types.TracksAndAlbums) {
          // Offline artists arrive all at once and are wrapped in a result so they reach the same
          // callback and its end-of-paging branch.
          var artists = collection.GetArtistsFromDownloadedTracks ();
          favoritesCallback (new SelbevioResult<ListModel<ObjectModel>> () {
            Result = artists
          });
        } else {
          collection.GetDownloads (favoritesCallback, FavoriteToDownloadType (type));
        }
      }
    }

    /// <summary>
    /// Offline, synced playlists are listed in one pass. Online, owned playlists are paged until a
    /// page is empty, then paging restarts at 0 for collaborative ones. An empty collaborative page
    /// ends the load.
    /// </summary>
    public void GetPlaylists (List<PlayableContentItem> list, List<uint> indexPath, Action<bool, string> completionHandler, int start = 0, GetUserPlaylists_Kind kind = GetUserPlaylists_Kind.Owned)
    {
      ListModel<Playlist> sourceList = null;

      if (!Session.IsSelbevioServiceAccessible) {
        // Offline playlists
        sourceList = Session.ObjectModels.Offline.Queries.GetSyncedPlaylists ();
        // A null source context leaves PlayableSource unset on playlist rows; they open through
        // LoadSource as source containers.
        foreach (var playlist in sourceList) {
          list.Add (CreateContentItem (playlist, true, true, null));
        }

        SetList (list, indexPath, Catalog.GetString ("You haven’t created any playlists yet."), completionHandler);
        return;
      }

      SelbevioResultCallback<ListModel<Playlist>> playlistsCallback = (SelbevioResult<ListModel<Playlist>> response) => {

        if (Disposed) {
          return;
        }

        if (response == null || response.Result == null) {
          completionHandler (false, Catalog.GetString ("Error retrieving content"));
          return;
        }

        foreach (var playlist in response.Result) {
          list.Add (CreateContentItem (playlist, true, true, null));
        }

        // The Owned to Collab switch happens only once; an empty Collab page then goes to SetList.
        if (response.Result.Count == 0) {
          if (kind == GetUserPlaylists_Kind.Owned) {
            kind = GetUserPlaylists_Kind.Collab;
            GetPlaylists (list, indexPath, completionHandler, 0, kind);
          } else {
            SetList (list, indexPath, Catalog.GetString ("You haven’t created any playlists yet."), completionHandler);
          }
        } else {
          // The next offset is the total gathered so far: an owned first page of 20 leads to a
          // request starting at 20.
          GetPlaylists (list, indexPath, completionHandler, list.Count, kind);
        }
      };

      sourceList = SelbevioServices.WebService.GetUserPlaylists (playlistsCallback, Session.CurrentUser, kind, start: start, extras: "isPublished,collaborationMode");
    }

    public void GetKeepListening (List<PlayableContentItem> list, List<uint> indexPath, Action<bool, string> completionHandler)
    {
      // A single request with no paging; the result always goes to SetList, which shows the empty
      // text when nothing came back.
      SelbevioResultCallback<ListModel<ObjectModel>> keepListeningCallback = (SelbevioResult<ListModel<ObjectModel>> response) => {

        if (Disposed) {
          return;
        }

        if (response == null || response.Result == null) {
          completionHandler (false, Catalog.GetString ("Error retrieving content"));
          return;
        }

        foreach (var entry in response.Result) {
          var item = CreateContentItem (entry, true, true, entry);
          // Replaces the subtitle from CreateContentItem with the model's own secondary text, so
          // tracks here do not show their album name.
          item.Subtitle = entry.GetSecondary ();
          list.Add (item);
        }

        SetList (list, indexPath, Catalog.GetString ("You haven’t listened to anything yet."), completionHandler);
      };

      SelbevioServices.WebService.GetKeepListening (keepListeningCallback, 10);
    }

    /// <summary>
    /// Tracks show their album name. Albums and playlists show a song count from their length, but
    /// only online; offline they show no subtitle. Any other model supplies its own secondary text.
    /// </summary>
    private string GetSecondary (ObjectModel model)
    {
      var track = model as Track;
      var album = model as Album;
      var playlist = model as Playlist;
      if (track != null) {
        return track.AlbumName;
      } else if (album != null || playlist != null) {
        if (Session.IsSelbevioServiceAccessible) {
          return SelbevioCatalog.GetSongCountString ((int)(model as Source).Length);
        } else {
          return null;
        }
      } else {
        return model.GetSecondary ();
      }
    }

    /// <summary>
    /// Online, pages are read through the returned list's Loaded event, not the request callback,
    /// which does nothing here. Each page reads from the count already gathered until an empty page
    /// arrives. Offline, downloaded albums by the artist are listed in one pass.
    /// </summary>
    public void LoadFavoriteAlbumsForArtist (string artistKey, List<PlayableContentItem> list, List<uint> indexPath, Action<bool, string> completionHandler, int start = 0)
    {
      var user = Session.CurrentUser;

      if (Session.IsSelbevioServiceAccessible) {
        ListModel<ObjectModel> sourceList = SelbevioServices.WebService.GetFavoritesByArtist (
          (SelbevioResult<ListModel<ObjectModel>> x) => { }, artistKey, (ObjectKey)user, start: start);

        // The handler detaches itself first so it runs only once for its list; each later page
        // builds a fresh list and handler.
        EventHandler<ModelLoadedEventArgs> albumsLoaded = null;
        albumsLoaded = (object sender, ModelLoadedEventArgs args) => {
          sourceList.Loaded -= albumsLoaded;
          foreach (var album in sourceList) {
            list.Add (CreateContentItem (album, true, true, album));
          }
          // An empty page is the stop signal; SetList then shows whatever earlier pages added, or
          // the "No albums" text.
          if (sourceList.Count == 0) {
            SetList (list, indexPath, Catalog.GetString ("No albums"), completionHandler);
            return;
          }

          LoadFavoriteAlbumsForArtist (artistKey, list, indexPath, completionHandler, list.Count);
        };
        sourceList.Loaded += albumsLoaded;
      } else {
        var albums = Session.CurrentUser.Collection.GetDownloadedByArtist (artistKey);
        foreach (var album in albums) {
          list.Add (CreateContentItem (album, true, true, album));
        }
        SetList (list, indexPath, Catalog.GetString ("No albums"), completionHandler);
      }
    }

    /// <summary>
    /// Fetches the artist with its album keys, then loads those albums from the cache where
    /// possible and lists them once that list raises Loaded. Unlike favorite albums, these rows
    /// carry no source context.
    /// </summary>
    public void LoadAlbumsForArtist (string artistKey, List<PlayableContentItem> list, List<uint> indexPath, Action<bool, string> completionHandler)
    {
      // The type code "r" selects the artist object type; the extras ask for the album key list.
      Session.ObjectModels.GetWithExtras<Artist> (new TypedObjectKey { Type = "r", Key = artistKey }, new [] { "albumKeys" }, artist => {
        if (Disposed) {
          return;
        }

        if (artist == null) {
          completionHandler (false, Catalog.GetString ("Error retrieving content"));
          return;
        }

        var sourceList = Session.ObjectModels.Get<Album> (artist.AlbumKeys, behavior: ObjectModelLoadBehavior.PreferCache);
        
        EventHandler<ModelLoadedEventArgs> albums_loaded = null;
        albums_loaded = (object sender, ModelLoadedEventArgs args) => {
          sourceList.Loaded -= albums_loaded;
          foreach (var album in sourceList) {
            list.Add (CreateContentItem (album, true, true, null));
          }
          SetList (list, indexPath, Catalog.GetString ("No albums"), completionHandler);
        };
        sourceList.Loaded += albums_loaded;
      });
    }

    /// <summary>
    /// One request for topics; each topic becomes a container row showing its headline and image.
    /// </summary>
    public void GetBrowse (List<PlayableContentItem> list, List<uint> indexPath, Action<bool, string> completionHandler)
    {
      SelbevioResultCallback<ListModel<Topic>> browseCallback = (SelbevioResult<ListModel<Topic>> response) => {
        if (response == null || response.Result == null) {
          completionHandler (false, Catalog.GetString ("Error retrieving content"));
          return;
        }

        foreach (var entry in response.Result) {
          list.Add (CreateContentItem (entry, true, true, null));
        }
        SetList (list, indexPath, Catalog.GetString ("No stations"), completionHandler);
      };

      SelbevioServices.WebService.GetTopics (browseCallback, true, 5);
    }

    /// <summary>
    /// Lists a source's tracks with a running Index that the player later uses as the start
    /// position. Online it asks for tracks with extras; offline it loads only locally stored
    /// tracks.
    /// </summary>
    public void LoadSource (TypedObjectKey key, List<PlayableContentItem> list, List<uint> indexPath, Action<bool, string> completionHandler)
    {
      if (Session.IsSelbevioServiceAccessible) {
        Session.ObjectModels.GetWithExtras<Source> (key, new JsonArray { "tracks", "trackList" }, source => {
          if (Disposed) {
            return;
          }

          if (source == null) {
            completionHandler (false, Catalog.GetString ("Error retrieving content"));
            return;
          }

          int index = 0;
          foreach (var track in source.Tracks) {
            // Only playlists get per-track artwork and subtitles; album tracks share the album's.
            var includeArtwork = source is Playlist;
            var item = CreateContentItem (track, includeArtwork, includeArtwork, source);
            item.Index = index++;
            list.Add (item);
          }

          SetList (list, indexPath, Catalog.GetString ("No songs"), completionHandler);
        });
      } else {
        // Inside this offline branch the condition below is false, so the lookup always uses
        // OfflineOnly.
        Session.ObjectModels.Get<Source> (key.Key, source => {

          if (Disposed) {
            return;
          }

          if (source == null) {
            completionHandler (false, Catalog.GetString ("Error retrieving content"));
            return;
          }

          // The tracks are listed and the handler called only when the offline load reports
          // success.
          source.LoadTracksFromOfflineOnly (successful => {
            if (successful) {
              int index = 0;
              foreach (var track in source.Tracks) {
                // Tracks that cannot play offline are skipped without using an index, so of tracks
                // A, B and C with B unavailable, A gets 0 and C gets 1.
                if (track.IsOfflinePlayable) {
                  var includeArtwork = source is Playlist;
                  var item = CreateContentItem (track, includeArtwork, includeArtwork, source);
                  item.Index = index++;
                  list.Add (item);
                }
              }
              SetList (list, indexPath, Catalog.GetString ("No songs"), completionHandler);
            }
          });
        }, Session.IsSelbevioServiceAccessible ? ObjectModelLoadBehavior.PreferNetwork : ObjectModelLoadBehavior.OfflineOnly);
      }
    }


    /// <summary>
    /// The extras ask for the topic's contents field with topic extras attached, so every content
    /// entry comes back ready to be turned into a row.
    /// </summary>
    public void GetTopic (string topicKey, List<PlayableContentItem> list, List<uint> indexPath, Action<bool, string> completionHandler)
    {
      var ext = new JsonObject (new Dictionary<string, object> () { { "field", "contents" }, { "extras", SelbevioService.GetTopicExtras (true) } });
      var tracks = new JsonArray () { ext };

      Session.ObjectModels.GetWithExtras<Topic> (new TypedObjectKey { Type = "tpc", Key = topicKey }, tracks, topicWithExtras => {

        if (Disposed) {
          return;
        }

        // A topic that loaded but reports errors is treated the same as a failed load.
        if (topicWithExtras == null || topicWithExtras.HasErrors) {
          completionHandler (false, Catalog.GetString ("Error retrieving content"));
          return;
        }

        foreach (var content in topicWithExtras.Contents) {
          var item = content.Content;
          list.Add (CreateContentItem (item, true, true, item));
        }

        SetList (list, indexPath, Catalog.GetString ("No stations"), completionHandler);
      });
    }

    /// <summary>
    /// One static instance is shared by the online and offline root lists.
    /// </summary>
    protected static PlayableContentItem PlaylistsEntry = new PlayableContentItem () {
      Title = Catalog.GetString ("Playlists"),
      Key = Catalog.GetString ("Playlists"),
      IsContainer = true
    };

    /// <summary>
    /// All four tests read only the first index of the path and need at least one element. Online,
    /// [3, 0] is a playlist row; offline the same path is invalid, since Playlists is row 1 there.
    /// </summary>
    public bool IsKeepListening (List<uint> indexPath)
    {
      return Session.IsSelbevioServiceAccessible ? indexPath[0] == 1 : false;
    }

    public bool IsCollection (List<uint> indexPath)
    {
      return Session.IsSelbevioServiceAccessible ? indexPath[0] == 2 : indexPath[0] == 0;
    }

    public bool IsPlaylists (List<uint> indexPath)
    {
      return Session.IsSelbevioServiceAccessible ? indexPath[0] == 3 : indexPath[0] == 1;
    }

    public bool IsBrowse (List<uint> indexPath)
    {
      return Session.IsSelbevioServiceAccessible ? indexPath[0] == 4 : false;
    }

    /// <summary>
    /// The last path index picks the collection scope; any index outside 0 to 3 keeps
    /// TracksAndAlbums.
    /// </summary>
    private void GetCollection (List<PlayableContentItem> list, List<uint> indexPath, Action<bool, string> completionHandler)
    {
      GetFavorites_Types type = GetFavorites_Types.TracksAndAlbums;
      switch (indexPath[indexPath.Count - 1]) {
        case 0:
        type = GetFavorites_Types.TracksAndAlbums;
        break;
        case 1:
        type = GetFavorites_Types.Artists;
        break;
        case 2:
        type = GetFavorites_Types.Stations;
        break;
        case 3:
        type = GetFavorites_Types.Playlists;
        break;
      }

      GetFavorites (list, indexPath, type, completionHandler);
    }

    /// <summary>
    /// Online the scopes are Albums &amp; Songs, Artists, Stations and Playlists. Offline only the
    /// first and last are listed, so Playlists moves to row 1.
    /// </summary>
    private void GetCollectionScopes (List<PlayableContentItem> list, List<uint> indexPath, Action<bool, string> completionHandler)
    {
      list.Add (new PlayableContentItem () { Title = Catalog.GetString ("Albums & Songs"), Key = Catalog.GetString ("Albums & Songs"), IsContainer = true });
      if (Session.IsSelbevioServiceAccessible) {
        list.Add (new PlayableContentItem () { Title = Catalog.GetString ("Artists"), Key = Catalog.GetString ("Artists"), IsContainer = true });
        list.Add (new PlayableContentItem () { Title = Catalog.GetString ("Stations"), Key = Catalog.GetString ("Stations"), IsContainer = true });
      }
      list.Add (new PlayableContentItem () { Title = Catalog.GetString ("Playlists"), Key = Catalog.GetString ("Playlists"), IsContainer = true });

      // The list is never empty here, so the empty string passed in is never shown.
      SetList (list, indexPath, string.Empty, completionHandler);
    }

    /// <summary>
    /// Dispatch order matters. Albums and playlists open as sources at any depth. Next, collection
    /// scopes and topics at depth 2 are handled, then artist rows at depth 3. Last come the root
    /// sections, matched by first index only. A row matching none of these reports success without
    /// loading anything.
    /// </summary>
    public void view_ItemActivated (List<uint> indexPath, PlayableContentItem item, Action<bool, string> completionHandler)
    {
      var list = new List<PlayableContentItem> ();

      if (item.IsSourceContainer) {
        TypedObjectKey key = new TypedObjectKey { Type = item.Type, Key = item.Key };
        LoadSource (key, list, indexPath, completionHandler);
        return;
      }

      if (indexPath.Count == 2) {
        if (IsCollection (indexPath)) {
          GetCollection (list, indexPath, completionHandler);
          return;
        } else if (IsBrowse (indexPath)) {
          GetTopic (item.Key, list, indexPath, completionHandler);
          return;
        }
      }

      if (indexPath.Count == 3) {
        if (IsCollection (indexPath)) {
          // Under Albums & Songs the rows are artists from favorite tracks, so only that artist's
          // favorites are listed. Under Artists, all of the artist's albums are listed.
          if (indexPath[1] == 0) {
            LoadFavoriteAlbumsForArtist (item.Key, list, indexPath, completionHandler);
            return;
          } else if (indexPath[1] == 1) {
            LoadAlbumsForArtist (item.Key, list, indexPath, completionHandler);
            return;
          }
        }
      }

      if (IsKeepListening (indexPath)) {
        GetKeepListening (list, indexPath, completionHandler);
      } else if (IsCollection (indexPath)) {
        GetCollectionScopes (list, indexPath, completionHandler);
      } else if (IsPlaylists (indexPath)) {
        GetPlaylists (list, indexPath, completionHandler);
      } else if (IsBrowse (indexPath)) {
        GetBrowse (list, indexPath, completionHandler);
      } else {
        // Reached by, for example, the taste-profile row at the online root, which is played
        // through the source event instead.
        completionHandler (true, null);
      }
    }

    /// <summary>
    /// Handles only depth-2 paths under the online collection row 2; other paths are ignored.
    /// Paging continues from start until an empty page, and the results are pushed to the view with
    /// no completion report.
    /// </summary>
    public void view_ScrollLoadActivated (List<uint> indexPath, int start)
    {
      var list = new List<PlayableContentItem> ();

      if (indexPath.Count == 2 && indexPath[0] == 2) {
        GetFavorites_Types type = GetFavorites_Types.TracksAndAlbums;
        switch (indexPath[indexPath.Count - 1]) {
          case 0:
          type = GetFavorites_Types.TracksAndAlbums;
          break;
          case 1:
          type = GetFavorites_Types.Artists;
          break;
          case 2:
          type = GetFavorites_Types.Stations;
          break;
          case 3:
          type = GetFavorites_Types.Playlists;
          break;
        }

        GetFavorites (list, indexPath, type, (c, e) => { }, start);
        return;
      }
    }

    /// <summary>
    /// Only the playable source key is used for the lookup; once the source is found it goes to the
    /// player with the row's index and its station and live-station flags.
    /// </summary>
    public void view_SourceSelected (PlayableContentItem content)
    {
      TypedObjectKey key = new TypedObjectKey { Type = content.PlayableSourceType, Key = content.PlayableSource };
      Session.ObjectModels.Get<Source> (key.Key, source => {
        SelbevioPlayerFrontend.Load (source, content.Index, content.IsStation, false, content.IsLiveStation);
      }, ObjectModelLoadBehavior.PreferCache);
    }
  }
}
