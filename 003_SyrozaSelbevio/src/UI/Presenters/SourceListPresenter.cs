/*
 * Drives the track-list screen for one album or playlist. It looks the source up in the offline
 * object store first, fills in missing tracks and extras from the service when it is reachable,
 * and pushes header text, colors, counts, reviews, comment and control-bar state to the view.
 * Loading flows SetSource by type and key → LoadOfflineTracks → SetSource by Source → SetList, and
 * assigning ListSource re-subscribes to the source's property changes and re-runs Load to refresh
 * the header. View events wired in the constructor navigate to related screens, play or shuffle,
 * and toggle favorites and downloads with optimistic view updates guarded by pending flags.
 * Connection changes and the current user's ReviewCount changes restart loading, and Dispose
 * detaches the view and session handlers the constructor attached.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Syroza.Data;


using Syroza.Selbevio.Commands;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Localization;
using Syroza.Selbevio.Local;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.Player;
using Syroza.Selbevio.UI.Views;
using Syroza.Selbevio.Util;

using Hyena;
using Hyena.Json;
using Vernacular;
using Util;

namespace Syroza.Selbevio.UI.Presenters {

	public class SourceListPresenter<TView> : ListModelPresenter<Track, TView> where TView : class, ISourceListView {

		private const string TAG = "SourceListPresenter";

		// The UI page on which the source is displayed in words for metrics
		private const string METRICS_ORIGINATING_UI = "MobileCatalogPage";

		/// <summary>
		/// Type and key given at construction; Refresh and ReviewCount changes reload from these,
		/// not from the current ListSource.
		/// </summary>
		protected readonly string type;
		private readonly string key;
		
		//Last item in source when navigating from recently played
		private readonly ObjectKey selected_key;
		
		/// <summary>
		/// True when only offline-playable tracks are shown. The constructor also forces it on
		/// whenever the service is unreachable, and it is readonly after that.
		/// </summary>
		private readonly bool synced_only;
		private readonly bool disable_more_by_artist;
		

		/// <summary>
		/// Once a connection change finds the service unreachable, this is ANDed to false and stays
		/// false.
		/// </summary>
		private bool fetch_network_consumers;
		private bool fetch_reviews;
		private bool can_write_reviews;
		/// <summary>
		/// Number of streamable tracks counted so far, capped at 2 by CheckShuffle. SetList resets
		/// it and AddRangeToList keeps adding to it.
		/// </summary>
		private int shuffle_count = 0;
		
		/// <summary>
		/// Displayed favorite and download states. The pending flags stop UpdateControlBar from
		/// overwriting an optimistic state while its command is still running.
		/// </summary>
		private bool is_favorited = false;
		private bool pending_favorite_request = false;
		private bool is_downloaded = false;
		private bool pending_download_request = false;
		
		/// <summary>
		/// Stores the flags, subscribes to session, user and view events, then starts loading by
		/// type and key.
		/// </summary>
		public SourceListPresenter(string type, string key, string selectedKey, 
			bool syncedOnly, bool disableMoreByArtist, bool fetchNetworkConsumers, TView view, 
			bool fetchReviews = false, bool canWriteReviews = false) : base(view, false) {

			Log.Info(TAG, "Showing source {0}", key);
			
			this.type = type;
			this.key = key;
			
			// A null selectedKey maps to ObjectKey.Empty, which SetList treats as nothing to
			// scroll to.
			this.selected_key = selectedKey == null ? ObjectKey.Empty : (ObjectKey)selectedKey;
			
			this.synced_only = syncedOnly || !Session.IsSelbevioServiceAccessible;
			this.disable_more_by_artist = disableMoreByArtist;
			
			this.fetch_network_consumers = fetchNetworkConsumers;
			this.fetch_reviews = fetchReviews;
			this.can_write_reviews = canWriteReviews;

			Session.ConnectionStatusChanged += Session_ConnectionStatusChanged;
			
			if(Session.CurrentUser != null) {
				Session.CurrentUser.PropertyChanged += OnCurrentUserPropertyChanged;
			}

			view.SourceActionActivated += view_SourceActionActivated;
			view.PlayActivated += view_PlayActivated;
			view.ShareActivated += view_ShareActivated;
			view.FavoriteActivated += view_FavoriteActivated;
			view.DownloadActivated += view_DownloadActivated;
			view.ShuffleSourceActivated += view_ShuffleSourceActivated;
			view.MoreFromArtistActivated += view_MoreFromArtistActivated;
			view.AlbumPlaylistsActivated += view_AlbumPlaylistsActivated;
			view.RecentListenersActivated += view_RecentListenersActivated;
			view.LabelActivated += view_LabelActivated;
			view.CommentButtonActivated += view_CommentButtonActivated;
			view.RecentListenerActivated += view_RecentListenerActivated;

			// Loading starts only after every handler is attached, so its callbacks can update a
			// fully wired presenter.
			SetSource(type, key, synced_only);
		}

		private Source list_source = null;
		/// <summary>
		/// Once true, GetExtrasToLoad returns null and no further extras requests are made until
		/// OnCurrentUserPropertyChanged clears it.
		/// </summary>
		private bool requested_all_extras = false;
		protected Source ListSource {
			get {
				return list_source;
			}
			// Moves the PropertyChanged subscription to the new source and re-runs Load. Assigning
			// the same instance does nothing, so the header is not refreshed twice for one source.
			private set {
				if(list_source != value) {
					if(list_source != null) {
						list_source.PropertyChanged -= source_PropertyChanged;
					}

					list_source = value;

					if(list_source != null) {
						list_source.PropertyChanged += source_PropertyChanged;
					}
					
					Load();
				}
			}
		}
		
		/// <summary>
		/// Tracks as displayed, which is the filtered list in synced-only mode; PlaySource and
		/// shuffle work in these indexes.
		/// </summary>
		protected ListModel<Track> ListTracks { get; private set; }
		private ListModel<User> NetworkConsumers { get; set; }
		
		bool HasComments {
			get { return CommentCount > 0; }
		}

		/// <summary>
		/// Zero when no source is loaded, so the comment button falls back to its write-a-comment
		/// state.
		/// </summary>
		long CommentCount {
			get { return ListSource != null ? ListSource.CommentCount : 0; }
		}
		
		/// <summary>
		/// Limits the catalog-viewed event to one send per presenter.
		/// </summary>
		bool CatalogViewedMetricsSent { get; set; }
					
		/// <summary>
		/// Mirrors the constructor's subscriptions, plus the source handler added by the ListSource
		/// setter, before base disposal. Load callbacks elsewhere check Disposed before touching
		/// the view.
		/// </summary>
		public override void Dispose() {
			if(list_source != null) {
				list_source.PropertyChanged -= source_PropertyChanged;
			}
			
			View.PlayActivated -= view_PlayActivated;
			View.ShareActivated -= view_ShareActivated;
			View.FavoriteActivated -= view_FavoriteActivated;
			View.DownloadActivated -= view_DownloadActivated;
			View.ShuffleSourceActivated -= view_ShuffleSourceActivated;
			View.SourceActionActivated -= view_SourceActionActivated;
			View.MoreFromArtistActivated -= view_MoreFromArtistActivated;
			View.AlbumPlaylistsActivated -= view_AlbumPlaylistsActivated;
			View.RecentListenersActivated -= view_RecentListenersActivated;
			View.LabelActivated -= view_LabelActivated;
			View.CommentButtonActivated -= view_CommentButtonActivated;
			View.RecentListenerActivated -= view_RecentListenerActivated;
			
			Session.ConnectionStatusChanged -= Session_ConnectionStatusChanged;
			
			if(Session.CurrentUser != null)	{
				Session.CurrentUser.PropertyChanged -= OnCurrentUserPropertyChanged;
			}

			base.Dispose();
		}
		
		/// <summary>
		/// Adds "duration" only when the stored duration is not positive. For example, a source
		/// with Duration zero and no other names requested asks for duration plus the usual
		/// per-type extras.
		/// </summary>
		private JsonArray GetExtrasToLoad(Source source, params string[] additionalExtras) {
			//Need to load duration if it's not available LOCALY
			if(source.Duration <= TimeSpan.Zero) {
				additionalExtras = new List<string>(additionalExtras) { "duration" }.ToArray();
			}
			return GetExtrasToLoad(source.Type, additionalExtras);
		}
		
		/// <summary>
		/// Builds the extras request in this order: the caller's names, network consumers (count
		/// 30) and comments (count 0) when enabled, album or playlist fields, then color and artist
		/// Twitter names, plus playback tokens for a signed-in user. For example, an album with
		/// reviews and consumers off and no user gives the caller's names, seven album names, then
		/// three common ones. It returns null offline or after a full request, and callers treat
		/// null as no network request.
		/// </summary>
		protected JsonArray GetExtrasToLoad(ObjectType sourceType, params string[] additionalExtras) {
            // Don't request for the offline case; access to that is controlled by whether all extras were requested and not partial stuff
			if(!Session.IsSelbevioServiceAccessible || requested_all_extras) {
                return null;
            }
			JsonArray extras = new JsonArray();
			foreach(string e in additionalExtras) {
				extras.Add(SelbevioService.GetExtraJsonObject(e));
			}
			
			if(fetch_network_consumers) {
				JsonObject networkConsumersExtra = SelbevioService.GetExtraJsonObject("networkConsumers");
				networkConsumersExtra["count"] = 30;
				extras.Add(networkConsumersExtra);
			}

			if(fetch_reviews) {
				JsonObject commentsExtra = SelbevioService.GetExtraJsonObject ("comments");
				commentsExtra ["count"] = 0;
				extras.Add (commentsExtra);
			}
			
			if(sourceType.IsAlbum) {
				string[] albumExtras = new string[] {
					"copyright", "labelName", "playCount", "playlistCount", "labelKey", "length", "releaseDate"
				};
				
				foreach(string e in albumExtras) {
					extras.Add(SelbevioService.GetExtraJsonObject(e));
				}
				
				if(fetch_reviews) {
					extras.Add (SelbevioService.GetExtraJsonObject ("review"));
					extras.Add (SelbevioService.GetExtraJsonObject ("miniReview"));
				}

				if(Session.CurrentUser != null && Session.CurrentUser.UseThorBackground) {
					extras.Add(SelbevioService.GetExtraJsonObject("backgroundImageUrl"));
				}
			} else if(sourceType.IsPlaylist) {
				string[] playlistExtras = new string[] {
					"length", "lastUpdated"
				};
				
				foreach(string e in playlistExtras) {
					extras.Add(SelbevioService.GetExtraJsonObject(e));
				}
			}
			
			extras.Add(SelbevioService.GetExtraJsonObject("dominantColor"));
			extras.Add(SelbevioService.GetExtraJsonObject("Album.artistTwitterName"));
			extras.Add(SelbevioService.GetExtraJsonObject("Track.artistTwitterName"));
			
			if(Session.CurrentUser != null) {
				extras.Add(SelbevioService.GetExtraJsonObject("Track.playbackToken"));
			}
			return extras;
		}
		
		/// <summary>
		/// Resolves a source by type and key: the offline store first, then a network fetch with
		/// duration, track keys and tracks. A null type or key leaves the view untouched.
		/// </summary>
		protected virtual void SetSource(string type, string key, bool syncedOnly) {
			if(type == null || key == null) {
				return;
			}
			TypedObjectKey tk = new TypedObjectKey { Type = type, Key = key };
			
			// First, try to load it offline-only
			Session.ObjectModels.Get<Source>(tk.Key,
				(offlineOnlySource) => {
					// A local copy exists. It is shown as soon as its tracks are read, then
					// replaced by the network-refreshed copy. A null refreshed copy clears the
					// list but keeps the offline source as header.
					if(offlineOnlySource != null) {
						LoadOfflineTracks(tk, offlineOnlySource, 
							(partialSource) => { 
								// An offline source may be partially complete, and we need to show the user.
								SetSource(partialSource, syncedOnly);
							},
							(loadedSource) => {
								if(loadedSource != null) {
									SetSource(loadedSource, syncedOnly);
									// The explicit Load refreshes the header even if the instance
									// is unchanged, because the ListSource setter only reloads on
									// change.
									Load();
								} else {
									SetList(null, offlineOnlySource);
								}
							}
						);
                        return;
					} 

					// Did not find it locally, load everything and save it
                    JsonArray extras = GetExtrasToLoad(tk.Type, "duration", "trackKeys", "tracks");
					// Offline, or extras were already requested: nothing can be fetched, so an
					// empty state with no header is shown.
					if(extras == null) {
						SetList(null, null);
						return;
					}
					Session.ObjectModels.GetWithExtras<Source>(tk, extras,
						(sourceWithExtras) => {
							if(Disposed) {
								return;
							}

							// A failed network load is only logged; the view keeps whatever it
							// already showed.
							if(sourceWithExtras == null) {
								Log.Error(TAG, "Failed to load source {0}", tk);
								return;
							}
							
							SetSource(sourceWithExtras, syncedOnly);
						}
					);
				}, ObjectModelLoadBehavior.OfflineOnly);
		}

		/// <summary>
		/// Reads an offline source's tracks and reports through two callbacks. partiallyCompleted
		/// gets the offline data, and loadCompleted gets a network-refreshed copy or null. Tracks
		/// with errors or not fully inflated are discarded before LoadTracksFromOfflineOnly runs.
		/// On the success path, loadCompleted fires only when extras could be requested; otherwise
		/// the partial result stands.
		/// </summary>
		protected void LoadOfflineTracks<T>(TypedObjectKey tk, T offlineOnlySource, Action<T> partiallyCompleted, Action<T> loadCompleted) where T : Source {
			if(offlineOnlySource.HasTracks) {
				if(offlineOnlySource.Tracks.HasErrors || !offlineOnlySource.Tracks.IsFullyInflated) {
					offlineOnlySource.Tracks = null;
				}
			} 
			
			offlineOnlySource.LoadTracksFromOfflineOnly(
				(successful) => {
					if(Disposed) {
						return;
					}
					
					if(successful) {
						JsonArray offlineOnlyExtras = GetExtrasToLoad(offlineOnlySource);
						// Partially loaded; inflate tracks from the ObjectModelStore 
						partiallyCompleted(offlineOnlySource);
						
						if(offlineOnlyExtras != null) {
							// An offline album tracks can still be updated when connected to the internet.
							// More details about the album is hidden behind the actionsheet and backstage
							requested_all_extras = true;
							Session.ObjectModels.GetWithExtras<T>(tk, offlineOnlyExtras,
								(sourceWithExtras) => {
									if(Disposed || sourceWithExtras == null) {
										return;
									}
									
									loadCompleted(sourceWithExtras);
								}
							);
						}
					} else { 
						// Not loaded; load all the things from the web 
						JsonArray postExtrasTask = null;
						// True only for a playlist with no local track keys. The keys are
						// requested alone, and the tracks are fetched by key once the keys arrive.
						bool loadKeysAndTracksSeparate = tk.Type.IsPlaylist &&
							(offlineOnlySource.TrackKeys == null || offlineOnlySource.TrackKeys.Length < 1);

						if(loadKeysAndTracksSeparate) {
							// Special case for a playlist where we don't have track keys.  
							// This may not actually correspond to a playlist with no tracks.
							// We will check for this is a moment and load the tracks separately.
							postExtrasTask = GetExtrasToLoad(tk.Type, "duration", "trackKeys");
						} else {
							postExtrasTask = GetExtrasToLoad(tk.Type, "duration", "trackKeys", "tracks");
						}
						
						// Partially complete, we may want to display something.
						ListSource = offlineOnlySource;
						
						if(postExtrasTask != null) {
							Session.ObjectModels.GetWithExtras<T>(tk, postExtrasTask,
								(sourceWithExtras) => {
									if(Disposed)
										return;
	
									// Split playlist load: track objects are fetched by the new
									// keys with PreferCache, then loadCompleted receives the
									// offline source object, not the fetched one.
									if(loadKeysAndTracksSeparate && sourceWithExtras != null && sourceWithExtras.TrackKeys != null) {
										Session.ObjectModels.Get<Track>(sourceWithExtras.TrackKeys,
											(result) => {
												loadCompleted(offlineOnlySource);
											}, ObjectModelLoadBehavior.PreferCache);
									} else if(sourceWithExtras != null && sourceWithExtras.TrackKeys == null) {
										loadCompleted(null);
									} else {
										loadCompleted(sourceWithExtras);
									}
								});
						} else {
							// Service unreachable: there is nothing to fetch, so null is reported
							// at once.
							loadCompleted(null);
						}
					}
				}
			);
		}

		/// <summary>
		/// Puts a resolved source on screen. A null source or null Tracks gives an empty list and
		/// returns. Loaded tracks go straight to SetList, filtered to offline-playable ones in
		/// synced-only mode; unloaded tracks wait for a one-shot Loaded handler. Either track path
		/// then updates network consumers, the comment button, the control bar and the
		/// catalog-viewed metric.
		/// </summary>
		protected virtual void SetSource(Source source, bool syncedOnly) {
			Action SetEmptyList = () => {
				ListModel<Track> emptyList = new ListModel<Track>();
				emptyList.DoneLoading(false);
				SetList(emptyList);
			};
			
			// either it didn't exist or it was invalid, so set to empty
            if(source == null) {
                Log.Wtf(TAG, "source is null");
                SetEmptyList();
                return;
            }
			
			if(source.Tracks == null) {
				Log.Error(TAG, "source.Tracks is null. Source={0}, InCollection={1}", source.ObjectKey, source.IsInFavorites);
				SetEmptyList();
				return;
			}

			// before we have the tracks, we don't know how long it is, but we need to set the source
			if(source.Tracks.IsLoaded) {
				ListModel<Track> tracksList = source.Tracks;
				if(syncedOnly && tracksList != null) {
					tracksList = tracksList.Filter(x => x != null && x.IsOfflinePlayable);
				}
				SetList(tracksList, source);
			} else {
				// Setting ListSource first lets the header render while tracks are still loading.
				ListSource = source;
				EventHandler<ModelLoadedEventArgs> loaded = null;
				// Removes itself on first use after the Disposed check, so later Loaded events
				// don't reset the list. A failed load still calls SetList, with the unfiltered
				// sender.
				loaded = (sender, e) => {
					if(Disposed) {
						return;
					}
					
					source.Tracks.Loaded -= loaded;
					ListModel<Track> tracks = (ListModel<Track>)sender;
					if(e.Success) {
						if(syncedOnly && tracks != null) {
							tracks = tracks.Filter(x => x != null && x.IsOfflinePlayable);
						}
					} else {
						Log.Warning(TAG, "Tracks failed to load");
					}
					SetList(tracks, source);
				};
				source.Tracks.Loaded += loaded;
			}

            if(View != null) {
				// Kept so view_RecentListenerActivated can map a tapped index to a user.
				if(source.NetworkConsumers != null) {
					NetworkConsumers = source.NetworkConsumers;
					View.SetSocialHeatUsers(source.NetworkConsumers);
				}
                UpdateCommentButton();
                UpdateControlBar();
            }
			SendCatalogViewedMetrics();
        }
		 		
		/// <summary>
		/// The view gets the track context before the base list is set. ListSource is assigned
		/// afterwards, which runs Load when the source changed. A null headerSource clears
		/// ListSource.
		/// </summary>
		protected override void SetList(ListModel<Track> list, Source headerSource = null) {
            View.SourceContextForTracks = headerSource;
            base.SetList(list, headerSource);
            ListSource = headerSource;
            ListTracks = list;
			
			// Scrolls to the track given at construction. Nothing happens when the key isn't in
			// this list and IndexOf returns -1.
			if(selected_key != ObjectKey.Empty && list != null) {
				int index = list.IndexOf(selected_key);
				if(index != -1) {
					View.ScrollToIndex(index);
				}
			}

			// The count restarts for a new list, while AddRangeToList keeps counting over appended
			// ranges.
			shuffle_count = 0;
			CheckShuffle(list);
		}

		protected override void AddRangeToList(ListModel<Track> list) {
			base.AddRangeToList(list);
			CheckShuffle(list);
		}
		
		/// <summary>
		/// Refreshes the header from ListSource: title, color (a fixed color offline), image,
		/// texts, control bar, selected track and length line, then album- or playlist-specific
		/// fields. A null ListSource clears the list. The "More by" button is set last from the
		/// source type and connection state.
		/// </summary>
		protected override void Load() {
			if(Disposed) {
				return;
			}

			// Update the source header view
			Album album = ListSource as Album;
			Playlist playlist = ListSource as Playlist;
			
			if(ListSource != null) {				
				if(View.HeaderView != null)
					View.HeaderView.Title = ListSource.Name;

				var sourceColor = Session.IsSelbevioServiceAccessible ? ListSource.DominantColor : OFFLINE_DOMINANT_COLOR;
				View.SetDominantColor(sourceColor);

				View.SetSourceImageUri(ListSource.IconUri);
             	
				View.SetSourceText(ListSource.GetPrimaryText(), ListSource.GetSecondaryText(), ListSource.GetTertiaryText(true));

				View.SetSource(ListSource);

				UpdateControlBar();
				View.SetSelectedTrack(selected_key);
				
				View.SetDisplayArtists(ListSource.GetDisplayArtists());
				// Length is cast to int for the song-count text, which is followed by the duration
				// string in parentheses.
				string songCountString = SelbevioCatalog.GetSongCountString((int)ListSource.Length);
				string sourceLength = Catalog.Format("{0} ({1})", songCountString, ListSource.DurationString);
				View.SetSourceLength(sourceLength);
				
				bool showCatalogLabels = Session.CurrentUser != null && Session.CurrentUser.ShowCatalogLabels;
				View.SetShowCatalogLabels(showCatalogLabels);

				if(album != null) {
					album = (Album)ListSource;

					string copyright = album.Copyright;
					if(!String.IsNullOrEmpty(copyright)) {
						copyright = "© " + copyright;
					}
					View.SetCopyright(copyright);
					
					string dateInfo = null;
					string releaseDate = View.GetFormattedDate(album.ReleaseDate);
					// The date line needs a year above 0, a label name and a non-empty formatted
					// date; otherwise null is sent.
					if(album.ReleaseDate.Year > 0 && !String.IsNullOrEmpty(album.LabelName)
							&& !String.IsNullOrEmpty(releaseDate)) {
						dateInfo = String.Format(Catalog.GetString("Released {0} on {1}", 
							"{0} is the date an album was released, {1} is the name of the record label."),
							releaseDate, album.LabelName);
					}
					View.SetDateInfo(dateInfo);
					
					if(album.HasCounts) {
						View.SetPlayCount(SelbevioCatalog.GetFormattedNumber(album.PlayCount));
						// Negative playlist counts display as 0.
						View.SetPlaylistCount(SelbevioCatalog.GetFormattedNumber(Math.Max(0, album.PlaylistCount)));
					}
					
					if(fetch_reviews) {
						SetCriticReviews(album);
					}

					bool useThorBackground = Session.CurrentUser != null && Session.CurrentUser.UseThorBackground;
					// Uses BackgroundImageUrl when the user's UseThorBackground is set, which is
					// the same flag that requests that extra; otherwise it uses the cover icon.
					System.Uri backgroundImageUri = useThorBackground ? album.BackgroundImageUrl : album.IconUri;
					View.SetBackgroundImageUri(backgroundImageUri, useThorBackground);
				}
				else if(playlist != null) {
					string lastUpdated = View.GetFormattedDate(playlist.LastUpdated);
					// The date line is only set for a non-empty formatted date; otherwise it is
					// not updated.
					if(!String.IsNullOrEmpty(lastUpdated)) {
						string formatString = Catalog.GetString("Last updated {0}", 
							"{0} is the date a playlist was last updated");
						View.SetDateInfo(Catalog.Format(formatString, lastUpdated));
					}
					
					View.SetBackgroundImageUri(playlist.IconUri, false);
				}
			} else {
				SetList(null);
			}
            
			// Album: shown only online, when not disabled and not a compilation. Playlist: the
			// label is always set, but it is visible only online, when signed in and when the user
			// does not own the playlist. Any other case, including a disabled album button, hides
			// it.
			if(!disable_more_by_artist && album != null && !album.IsCompilation && Session.IsSelbevioServiceAccessible) {
				string moreArtistLabel = Catalog.Format(
					Catalog.GetString("More by {0}", "More by artist button. Parameter is artist name."), album.ArtistName);
				View.SetMoreButton(true, moreArtistLabel);
			} else if(playlist != null) {
				bool visible = Session.IsSelbevioServiceAccessible && Session.CurrentUser != null && Session.CurrentUser.ObjectKey != playlist.OwnerKey;
				string playlistLabelFormatString = Catalog.GetString("More by {0}", 
					"More by playlist creator button. Parameter is a user's name.");
				string playlistLabel = Catalog.Format(playlistLabelFormatString, playlist.OwnerName);
				View.SetMoreButton(visible, playlistLabel);
			} else {
				View.SetMoreButton(false, String.Empty);
			}
		}
		
		/// <summary>
		/// Ignores the callback, index and cache flag: it refreshes the header and returns the
		/// current track list without invoking the callback.
		/// </summary>
		protected override ListModel<Track> Load(SelbevioResultCallback<ListModel<Track>> callback, int index = 0, bool useCache = false) {
			Load();
			return ListTracks;
		}

		protected override void view_LoadActivated(object sender, ListLoadType type, int index) {
			switch(type) {
				// Refresh restarts from the original type and key rather than from the current
				// source.
				case ListLoadType.Refresh:
					SetSource(this.type, key, synced_only);
					break;
				default:
					base.view_LoadActivated(sender, type, index);
					break;

			}
		}
		
		/// <summary>
		/// Collection and offline-state changes rebuild the header only once the source reports
		/// IsLoaded. Sync progress just re-sends the source to the view.
		/// </summary>
		private void source_PropertyChanged(object sender, PropertyChangedEventArgs e) {
			switch(e.PropertyName) {
				case "IsInCollection":
				case "IsSyncing":
				case "IsSetAvailableOffline":
				case "IsOfflinePlayable":
					if(ListSource.IsLoaded) {
						Load();
					}
					break;
				case "SyncProgress":
					View.SetSource(ListSource);
					break;
			}
		}
		
		/// <summary>
		/// Reloads from the current source only when both it and its tracks exist, passing
		/// synced-only whenever the service is unreachable. The header is refreshed in every case.
		/// </summary>
		private void Session_ConnectionStatusChanged(object sender, ConnectionStatusArgs e) {
			fetch_network_consumers &= Session.IsSelbevioServiceAccessible;
			if(ListSource != null && ListTracks != null) {
                SetSource(ListSource.Type, ListSource.ObjectKey, synced_only || !Session.IsSelbevioServiceAccessible);
			}
			Load(); 
		}

		protected override void view_CollectionChanged(object sender, ListModel<Track> list) {
			if(ListSource != null) {
             	View.SetSourceText(ListSource.GetPrimaryText(), ListSource.GetSecondaryText(), ListSource.GetTertiaryText(true));
			}
			base.view_CollectionChanged(sender, list);
		}
		
		protected override void view_ItemActivated(object sender, int index, int section, Track item) {
			// Rows that can't stream are ignored. The row index is in displayed-list terms, and
			// PlaySource maps it back in synced-only mode.
			if(item == null || !item.CanStream) { 
				return; // Track is not playable, no deal abort.
			}
		
			PlaySource(index: index);
		}

		protected override void view_ItemActionActivated(object sender, int index, int section, Track item, object userData) {
			View.ShowTrackMenu(item, index, userData);
		}
		
		void view_SourceActionActivated (object sender, object userData) {
			SendActionMetrics(SegmentIOEventType.MoreClicked);
			View.ShowSourceMenu(ListSource, 0, userData);
		}
		
		/// <summary>
		/// Play keeps the player's current shuffle setting, which PlaySource writes back.
		/// </summary>
		private void view_PlayActivated(object sender, EventArgs args) {
			SendActionMetrics(SegmentIOEventType.PlayNowClicked);
			bool shuffle = SelbevioPlayerFrontend.Shuffle;
			PlaySource(shuffled: shuffle);
		}

		private void view_ShareActivated(object sender, EventArgs args) {
			if(ListSource != null) {
				SendActionMetrics(SegmentIOEventType.ShareClicked);
				
				var extras = new Dictionary<string, string>() {
					{ NavigationManager.EXTRAS_KEY, ListSource.ObjectKey },
					{ NavigationManager.EXTRAS_TYPE, ListSource.Type },
					{ NavigationManager.EXTRAS_TRANSITION_TYPE, NavigationManager.TRANSITION_TYPE_FADE }
				};
				
				NavigationManager.Navigate( typeof(ISharingView), extras );
			}
		}
		
		/// <summary>
		/// Flips the displayed state at once and runs the matching command. The pending flag keeps
		/// UpdateControlBar from resetting it mid-request, and a failed request restores the
		/// previous state. For example, unfavorited shows favorited at once and reverts to
		/// unfavorited on failure.
		/// </summary>
		private void view_FavoriteActivated(object sender, EventArgs eventArgs) {
			if(Session.CurrentUser == null || Disposed || ListSource == null) {
				return;
			}
			bool shouldBeFavorited = !is_favorited;
			pending_favorite_request = true;
			Action<bool> requestCallback = (success) => {
				if(!Disposed) {
					pending_favorite_request = false;
					if(!success) {
						// Reverse the displayed state
						is_favorited = !shouldBeFavorited;
						View.SetFavoriteStatus(is_favorited);
					}
				}
			};
			
			is_favorited = !is_favorited;
			View.SetFavoriteStatus(is_favorited);
			
			if(shouldBeFavorited) {
				var command = new AddToFavoritesCommand(ListSource, METRICS_ORIGINATING_UI, requestCallback);
				command.Execute();
			} else {
				var command = new RemoveFromFavoritesCommand(ListSource, METRICS_ORIGINATING_UI, requestCallback);
				command.Execute();
			}
		}

		/// <summary>
		/// Shows the opposite of the last known download state at once. The command depends on
		/// IsFullySetAvailableOffline. On completion, success or not, UpdateControlBar re-reads the
		/// real state.
		/// </summary>
		private void view_DownloadActivated(object sender, EventArgs args) {
			if(ListSource != null) {
				bool shouldBeDL = !is_downloaded;
				pending_download_request = true;
				Action<bool> requestCallback = (success) => {
					if(!Disposed) {
						pending_download_request = false;
						UpdateControlBar();
					}
				};
				View.SetDownloadStatus(!is_downloaded);
				
				if(!ListSource.IsFullySetAvailableOffline){
					var command = new DownloadToMobileCommand(ListSource, METRICS_ORIGINATING_UI, requestCallback);
					command.Execute();
				} else {
					var command = new RemoveFromMobileCommand(ListSource, METRICS_ORIGINATING_UI, requestCallback);
					command.Execute();
				}
			}
		}
		
		private void view_ShuffleSourceActivated(object sender, EventArgs args) {
			PlaySource(shuffled: true);
		}
		
		/// <summary>
		/// An album goes to its artist view; a playlist goes to its owner's user view.
		/// </summary>
		private void view_MoreFromArtistActivated(object sender, EventArgs e) {
			// Go to the artist that created this albumor playlist
			Album album = ListSource as Album;
			Playlist playlist = ListSource as Playlist;
			if(album != null) {
				NavigationManager.Navigate(typeof(IArtistView),
					new Dictionary<string, string> {
						{ NavigationManager.EXTRAS_TYPE, typeof(Artist).Name },
						{ NavigationManager.EXTRAS_KEY, album.ArtistKey }
					});
			} else if(playlist != null) {
				Dictionary<string, string> navigateExtras = new Dictionary<string, string> {
					{ NavigationManager.EXTRAS_KEY, playlist.OwnerKey },
					{ NavigationManager.EXTRAS_TYPE, "s" }
				};
				NavigationManager.Navigate(typeof(IUserView), navigateExtras);
			}
		}
		
		/// <summary>
		/// Navigates only when the album has at least one playlist; other sources do nothing.
		/// </summary>
		private void view_AlbumPlaylistsActivated(object sender, EventArgs e) {
			Album album = ListSource as Album;
			if(album != null && album.PlaylistCount > 0) {
				NavigationManager.Navigate(typeof(IAlbumPlaylistsView), 
					new Dictionary<string, string> {{ NavigationManager.EXTRAS_KEY, album.RootObjectKey }});
			}
		}

		/// <summary>
		/// Navigation needs a source with a positive play count.
		/// </summary>
		private void view_RecentListenersActivated(object sender, EventArgs e) {
			Source source = ListSource;
			if(source != null && source.PlayCount > 0) {
				NavigationManager.Navigate(typeof(IRecentListenersView), 
					new Dictionary<string, string> {{ NavigationManager.EXTRAS_KEY, source.RootObjectKey }});
			}
		}

		/// <summary>
		/// Opens the playlist owner or, for a non-compilation album, the artist; other sources do
		/// nothing.
		/// </summary>
		private void view_SourceInfoActivated(object sender, EventArgs e) {
			// Go to the artist that created this albumor playlist
			if(ListSource is Playlist) {
				NavigationManager.Navigate(typeof(IUserView), 
					new Dictionary<string, string> {{ NavigationManager.EXTRAS_KEY, ((Playlist)ListSource).OwnerKey }});
			} else if(ListSource is Album) {
				Album cast = (Album)ListSource;
				if(!cast.IsCompilation) {
					NavigationManager.Navigate(typeof(IArtistView), 
						new Dictionary<string, string>(){{ NavigationManager.EXTRAS_KEY, cast.ArtistKey }});
				}
			}
		}
		
		private void view_LabelActivated(object sender, EventArgs e) {
			Album album = ListSource as Album;
			if(album != null) {
				ObjectKey labelKey = album.LabelKey;
				// A null label key means there is no label page to open.
				if(labelKey != (ObjectKey)null) {
					NavigationManager.Navigate (typeof (ILabelView), new Dictionary<string, string> { 
						{ NavigationManager.EXTRAS_KEY, labelKey } 
					});
				}
			}
		}
		
		/// <summary>
		/// With comments, opens the comment list; without, opens the writer. The
		/// navigate-after-post flag is the interpolated bool text, "True" when there are no
		/// comments.
		/// </summary>
		private void view_CommentButtonActivated(object sender, EventArgs e) {
			if(ListSource != null) {
				Type typeOfCommentTargetView = HasComments ? typeof(ICommentsView) : typeof(ICommentWriterView);
				ObjectKey objectWithRootObjectToOpenFor = ListSource.RootObjectKey;
				NavigationManager.Navigate(typeOfCommentTargetView, new Dictionary<string, string> {
					{ NavigationManager.EXTRAS_KEY, objectWithRootObjectToOpenFor },
					{ NavigationManager.EXTRAS_NAVIGATE_AFTER_POST, $"{!HasComments}" }
				});
			}
		}
		
		private void view_RecentListenerActivated(object sender, EventArgs<int> args) {
			int index = args.Value;
			// Ignores taps when no consumers are stored or the index is not below their count.
			if(NetworkConsumers != null && NetworkConsumers.Count > index) {
				User user = NetworkConsumers[index];
				NavigationManager.Navigate(user, null);
			}
		}

		/// <summary>
		/// Plays from a row index (-1 when none is given), or a random row when shuffled. In
		/// synced-only mode, the index counts displayed offline-playable rows and is mapped to the
		/// full-list index. For example, with tracks [A offline, B online-only, C offline] and
		/// index 1, offline_index reaches 1 at C, so index becomes 2.
		/// </summary>
		private void PlaySource(int index = -1, bool shuffled = false) {
			if(ListSource == null || ListTracks == null || !ListSource.CanStream) {
				return;
			}
			if(shuffled) {
				// The range is ListTracks, which is the displayed list, so the random index is in
				// displayed terms before the mapping below.
				index = new Random().Next(0, ListTracks.Count);
			}
			SelbevioPlayerFrontend.Shuffle = shuffled;
			
			if(synced_only) {
				// Need to convert from index of all tracks to index of offline tracks
				var offline_index = -1;
				for(var i = 0; i < ListSource.Tracks.Count; i++) {
					var kv = ListSource.Tracks.KeyValuePairAt(i);
					if(kv.Value != null && kv.Value.IsOfflinePlayable) {
						offline_index++;
					}
					if(offline_index == index) {
						index = i;
						break;
					}
				}
			}

			NavigationManager.PlaySource(ListSource, trackIndex: index, isSyncedOnlyScope: synced_only);
		}

		/// <summary>
		/// Counts streamable tracks until two are found, and shows the button once the running
		/// count passes 1. For example, [unstreamable, streamable, streamable] reaches 2 and shows
		/// it.
		/// </summary>
		private void CheckShuffle(ListModel<Track> list) {
			if(list == null) {
				return;
			}

			foreach(Track track in list) {
				if(shuffle_count > 1) {
					break;
				}
				if(track != null && track.CanStream) {
					shuffle_count++;
				}
			}

			bool show = shuffle_count > 1;
			View.SetShowsShuffleButton(show);
		}
		
		/// <summary>
		/// The empty flags override the text. The mini review gets a localized "More" span before
		/// its closing &lt;/p&gt;, or at the end when it has none. For example,
		/// "&lt;p&gt;Great&lt;/p&gt;" becomes "&lt;p&gt;Great&lt;span id=selbevio-more&gt;
		/// More&lt;/span&gt;&lt;/p&gt;".
		/// </summary>
		private void SetCriticReviews(Album album) {
			string review = album.IsReviewEmpty ? String.Empty : album.Review;
			string miniReview = album.IsMiniReviewEmpty ? String.Empty : album.MiniReview;
			
			if(!String.IsNullOrEmpty(miniReview)) {
				// @"..review text.." <span id="selbevio-more";"> More</span>
				int moreTextInsertIndex = miniReview.EndsWith(@"</p>") ? 
					miniReview.LastIndexOf(@"</p>") : miniReview.Length;

				string moreText = Catalog.GetString("More", null);
				string moreTextContent = $"<span id=selbevio-more> {moreText}</span>";
				miniReview = miniReview.Insert(moreTextInsertIndex, moreTextContent);
			}
			
			View.SetCriticReviews(review, miniReview);
		}
		
		private void OnCurrentUserPropertyChanged(object sender, PropertyChangedEventArgs args) {
			// A change in the user's ReviewCount clears the one-request guard and reloads from the
			// original key, so extras are fetched again.
			if(args.PropertyName == "ReviewCount") {
				requested_all_extras = false;
				SetSource(type, key, synced_only);
			}
		}

		/// <summary>
		/// The button is visible when there are comments or writing is allowed. For example, 3
		/// comments give "See all comments" with "3 comments", and 0 gives "Write a comment" with
		/// "No comments yet".
		/// </summary>
		private void UpdateCommentButton() {
			string buttonText = HasComments ? 
				Catalog.GetString("See all comments", null) : Catalog.GetString("Write a comment", null);
			string label = String.Empty;
			if(HasComments) {
				label = Catalog.GetPluralString("{0} comment", "{0} comments", (int)CommentCount, "{0} is the number of comments");
				label = Catalog.Format(label, CommentCount);
			} else {
				label = Catalog.GetString("No comments yet", null);
			}
			View.SetCommentButton(HasComments || can_write_reviews, buttonText, label);
		}

		/// <summary>
		/// Needs a user with a collection and a source. Each status is re-read from the source
		/// unless its own request is pending.
		/// </summary>
		private void UpdateControlBar() {
			// Could be offline, which does not allow for connecting to favorites
			var currentUser = Session.CurrentUser;
			if(currentUser != null && currentUser.Collection != null && ListSource != null) {
				if(!pending_favorite_request) {
					is_favorited = ListSource.IsFullyInFavorites;
					View.SetFavoriteStatus(is_favorited);
				}

				if(!pending_download_request) {
					is_downloaded = ListSource.IsFullySetAvailableOffline;
					View.SetDownloadStatus(is_downloaded);
				}
			} 
		}

		/// <summary>
		/// Action metrics are sent only while the service is reachable.
		/// </summary>
		private void SendActionMetrics(SegmentIOEventType eventType) {
			if(Session.IsSelbevioServiceAccessible) {
				SendActionMetrics(eventType, ListSource, METRICS_ORIGINATING_UI);
			} 
		}

		/// <summary>
		/// Sent at most once per presenter, and only online with a source present.
		/// </summary>
		private void SendCatalogViewedMetrics() {
			if(CatalogViewedMetricsSent || !Session.IsSelbevioServiceAccessible || ListSource == null || Disposed) {
				return;
			}
			Session.Metrics.SendSegmentEvent(SegmentIOEventType.CatalogPageViewed,
																			 new Dictionary<string, object> {
																				 { "objectKey", ListSource.ObjectKey.ToString() },
																				 { "objectName", ListSource.Name },
																				 { "objectTypeName", ListSource.GetType().Name }
																			 });
			CatalogViewedMetricsSent = true;
		}
		
		/// <summary>
		/// Header color used in place of the source's dominant color while the service is
		/// unreachable.
		/// </summary>
		private static DominantColor OFFLINE_DOMINANT_COLOR = 
			new DominantColor(255, 242, 244, 245);
	}
}
