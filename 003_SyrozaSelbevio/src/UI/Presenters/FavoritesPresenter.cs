/*
 * Presents one user's favorites as a list split into scopes, with a header, station text, a
 * dismissible banner and a personalized radio button. The constructor resolves the user from a
 * key, restores the saved scope for the signed-in user, fills in the texts and calls Load, which
 * also fetches the favorite types that decide which scopes appear. Load(callback, …) picks a
 * request by scope; in the albums-and-songs scope it loads in steps, guarded by
 * progressive_loading_in_progress, and chains scroll loads from its own callback. Scope changes
 * are saved to the session only for the signed-in user.
 */
using System;
using Syroza.Data;
using Syroza.Selbevio.UI.Views;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Net.Secret;
using System.Collections.Generic;
using Hyena;
using Vernacular;
using Syroza.Selbevio.Localization;

namespace Syroza.Selbevio.UI.Presenters
{
	public class FavoritesPresenter : BaseCollectionPresenter<IFavoritesView>
	{
		const string TAG = "FavoritesPresenter";
		/// <summary>
		/// Starts as Overview; for the signed-in user the constructor replaces it with the scope
		/// saved in the session.
		/// </summary>
		protected ScopeAction current_scope = ScopeAction.Overview;
		
		int list_count;
		bool can_navigate_to_station_catalog;
		/// <summary>
		/// When false, the albums-and-songs scope is left to a subclass: this class neither loads
		/// it in Load nor reloads it on collection changes.
		/// </summary>
		bool handle_albums_and_songs_scope;		
		
		/// <summary>
		/// This order fixes the order in which Scopes adds scope buttons after Overview.
		/// </summary>
		static readonly List<GetFavorites_Types> PossibleFavoritesTypes = new List<GetFavorites_Types> {
			GetFavorites_Types.TracksAndAlbums,
			GetFavorites_Types.Artists,
			GetFavorites_Types.Playlists,
			GetFavorites_Types.Stations,
			GetFavorites_Types.Labels,
		};
		
		List<GetFavorites_Types> favorites_types;
		/// <summary>
		/// Last fully loaded list, set by SetList or by the first progressive response; its Count
		/// gives the index of the next chained scroll load.
		/// </summary>
		ListModel<ObjectModel> source_list;
        /// <summary>
        /// Set when an albums-and-songs request starts and cleared only when its response succeeds,
        /// so a failed response leaves it set, blocking further loads in that scope, until a plain
        /// Load in view_LoadActivated resets it.
        /// </summary>
        bool progressive_loading_in_progress = false;
		
		public FavoritesPresenter (IFavoritesView view, string userKey, 
			int count = 250, bool canNavigateToStationCatalog = true, 
			bool handleAlbumsAndSongsScope = true) : base (view, UserFromUserKey(userKey))
		{
			list_count = count;
			can_navigate_to_station_catalog = canNavigateToStationCatalog;
			handle_albums_and_songs_scope = handleAlbumsAndSongsScope;
            
            if(null != user && user == Session.CurrentUser) {
                // Load out session state
                current_scope = Session.FavoritesScopeState;
            }
            
		    ScopeAction prevScope = CurrentScope;

			if (null != user) {
				string sub;
				// The user's own favorites get a first-person subtitle; other users get one chosen
				// by their language gender.
				if(user.ObjectKey == Session.CurrentUser.ObjectKey)
				{
					sub = Catalog.GetString("A station featuring your favorites");
				}
				else
				{
					sub = Catalog.GetGenderString (user.LanguageGender, 
					"Starring all his favorites", 
					"Starring all her favorites", 
					"Staring all their favorites", 
					"Gendered string for a user's favorites");
				}

				View.SetStationText (Catalog.Format (Catalog.GetString ("{0} FM",
                			"{0} is the user's first name"), 
					user.FirstName), sub);
			}

			UpdateHeader(user);
			InitScope(prevScope);
			Load();
			
			View.SetBannerText (Catalog.GetString ("Everything you love in one place."),
					Catalog.GetString("Favorites is your collection, evolved. Add anything to "
					+ "your favorites — from songs to stations, albums to artists — with a tap "
					+ "of the heart."), 
					Catalog.Format(Catalog.GetString("{0} >", "{0} prompts the user to learn "
					+ "more about Favorites"), 
					Catalog.GetString("Learn More")));
		}

		protected override ScopeAction CurrentScope
		{
			get {
				return current_scope;
			}
		}
		
		bool UseProgressiveLoading
        {
            get { return CurrentScope == ScopeAction.AlbumsAndSongs; }
        }
        
        protected override bool SupportsScrollLoad
        {
            get { return true; }
        }
		
		/// <summary>
		/// A null or empty key means the signed-in user; any other key is wrapped in a typed key
		/// and the user model is loaded through ModelFactory.
		/// </summary>
		static User UserFromUserKey (string userKey)
		{
			if (String.IsNullOrEmpty (userKey)) {
				return Session.CurrentUser;
			}
			
			TypedObjectKey key = new TypedObjectKey { 
				Type = (ObjectType) "s",
				Key = userKey
			};
			
			return ModelFactory.Load<User> (key);
		}

		protected override void collection_CollectionChanged (object sender, CollectionEventArgs e)
		{
			// Skips the reload in the albums-and-songs scope when a subclass handles that scope.
			bool bail = !handle_albums_and_songs_scope && CurrentScope == ScopeAction.AlbumsAndSongs;
			if(null == collection || bail) {
				return;
			}
			
			Reload();
		}

		protected override void OnSessionConnectionStatusChanged (object sender, ConnectionStatusArgs e)
		{
			base.OnSessionConnectionStatusChanged(sender, e);
			UpdateBanner();
		}

		public override string GetSecondaryStationText ()
		{
			string text;
			// A null user is treated like the signed-in user here and gets the first-person text.
			if(user == null || user.ObjectKey == Session.CurrentUser.ObjectKey)
			{
				text = Catalog.GetString("A station featuring your favorites");
			}
			else
			{
				text = Catalog.GetGenderString(user.LanguageGender, "A station featuring all his favorites", 
					"A station featuring all her favorites", "A station featuring all their favorites", 
			       "Gendered string for a user's favorites");
			}
			return text;
		}
		
		protected override void Load()
		{
            // The radio state and favorite types are refreshed even when the base load is skipped.
            if(handle_albums_and_songs_scope || CurrentScope != ScopeAction.AlbumsAndSongs) {
                base.Load();
            }
            
			UpdatePersonalizedRadioEnabled();
			UpdateFavoritesTypes();
		}

		void UpdateFavoritesTypes()
		{
			// Asynchronous: until this result arrives, Scopes lists only Overview; afterwards the
			// header's scope actions are rebuilt from the types returned for this user.
			SelbevioServices.WebService.GetFavoritesTypes (result => {
				if (!Disposed && result.Success) {
					favorites_types = result.Result;
					View.HeaderView.UpdateScopeActions (Scopes);
				}
			}, user);
		}
		
		
		/// <summary>
		/// Overview, and any scope not listed here, maps to null, so GetFavorites is asked for all
		/// types.
		/// </summary>
		GetFavorites_Types? GetTypeParameter(ScopeAction scope)
		{
			if (scope == ScopeAction.Playlists)
				return GetFavorites_Types.Playlists;
			if (scope == ScopeAction.Artists) 
				return GetFavorites_Types.Artists;
			if (scope == ScopeAction.Stations)
				return GetFavorites_Types.Stations;
			if (scope == ScopeAction.AlbumsAndSongs)
				return GetFavorites_Types.TracksAndAlbums;
			if (scope == ScopeAction.Labels)
				return GetFavorites_Types.Labels;
			return null;
		}

		/// <summary>
		/// Overview is sorted by date added and every other scope by name.
		/// </summary>
		GetFavorites_Sort? GetSortParameter(ScopeAction scope)
		{
			return scope == ScopeAction.Overview ? 
					GetFavorites_Sort.DateAdded : 
					GetFavorites_Sort.Name;
		}
		
		protected override ListModel<ObjectModel> Load (SelbevioResultCallback<ListModel<ObjectModel>> callback, 
			int index = 0, bool useCache = false)
		{
            if(UseProgressiveLoading && progressive_loading_in_progress) {
                // Do not perform load if there's a progressively loaded load in progress
                return null;
            }
            
			// With no user, an empty list that is already marked loaded is returned and callback
			// is never called.
			if (user == null) {
				var emptySource = new ListModel<ObjectModel>();
				emptySource.DoneLoading (true);
				return emptySource;
			}
			
			string title;
			string subtitle;
			SelbevioCatalog.GetFavoritesEmptyText(user.Name, 
			                                  (user == Session.CurrentUser), 
			                                  user.LanguageGender,
			                                  out title, out subtitle);
			View.SetEmptyText (title, subtitle);

			int? i      = index > 0 ? index : (int?) null;
			int? cnt    = list_count > 0 ? list_count : (int?) null;
			GetFavorites_Types? typeParam = GetTypeParameter(CurrentScope);
			GetFavorites_Sort? sortParam = GetSortParameter(CurrentScope);
			SelbevioResultCallback<ListModel<ObjectModel>> progressiveCallback = callback;
            if(UseProgressiveLoading) {
                progressive_loading_in_progress = true;
                // Wraps callback. Disposal or a failed or empty response drops it silently. A
                // success is forwarded, clears the flag and, for a non-empty page, asks for the
                // next page by scroll load at source_list.Count - 1. Example: a first response of
                // 250 items becomes source_list and asks for index 249; an empty page ends the
                // chain.
                progressiveCallback = response => {
                    if(Disposed || !response.Success || response.Result == null) {
                        return;
                    }
                    // Pass forward given callback since it controls the SetList() call
                    callback(response);
                    progressive_loading_in_progress = false;
                    
                    int newItems = 0;
                    if(response.Result.Count > 0)
                    {
                        if(source_list == null)
                        {
                            source_list = response.Result;
                        }
                        newItems = source_list != null ? (source_list.Count - 1) : -1;
                        // Call again for endless scrolling, since response was not
                        // sorted and we've never loaded anything before
                        view_LoadActivated(this, ListLoadType.ScrollLoad, newItems); 
                    }
                };
            }
            
			// special case because favorites uses a strange option to sort by name instead of date
			if (typeParam == GetFavorites_Types.TracksAndAlbums && typeParam.HasValue) {
				// The albums-and-songs scope lists artists taken from favorite tracks, sorted by
				// name, and is the only request here that takes useCache.
				return collection.GetArtistsFromFavoriteTracks (progressiveCallback, 
					GetArtistsFromFavoriteTracks_Sort.Name, i, cnt, useCache);
			}	
			
			return collection.GetFavorites (progressiveCallback, typeParam, sortParam, i, cnt, false);
		}
		
		protected override void SetList (ListModel<ObjectModel> list, Source headerSource = null)
		{
			base.SetList (list, headerSource);
			// Only a list that has finished loading replaces source_list, so a list still loading
			// never sets the next scroll index.
			if (list != null && list.IsLoaded) {
                source_list = list;
            }
		}
		
		protected override void view_ItemActivated (object sender, int index, int section, ObjectModel item)
		{
			// user is dereferenced here, so a user is expected whenever an item can be activated.
			var extras = new Dictionary<string, string> { { NavigationManager.EXTRAS_USER_KEY, user.ObjectKey } };
			
			var source = item as Source;
            
			// Order matters: sources that navigate or play on selection are handled first; tracks
			// open their album's source list by album key; artists in the albums-and-songs scope
			// open their favorite albums and tracks; anything else uses default navigation with
			// the user key.
			if (source != null && source.ShouldNavigateOrPlayOnSelected())
			{
				NavigationManager.NavigateToOrPlaySource(item, can_navigate_to_station_catalog);
			}
			else if (item is Track)
			{
				extras.Add(NavigationManager.EXTRAS_TYPE, "a");
				extras.Add(NavigationManager.EXTRAS_KEY, (item as Track).AlbumKey);
				NavigationManager.Navigate(typeof(ISourceListView), extras);
			}
			else if (item is Artist && CurrentScope == ScopeAction.AlbumsAndSongs)
			{
				NavigationManager.Navigate(typeof(IFavoriteAlbumAndTracksListView), item, extras);
			}
			else
			{
				NavigationManager.Navigate(item, extras);
			}
		}

		protected override void view_ItemActionActivated (object sender, int index, int section, 
			ObjectModel item, object userData)
		{
			View.ShowSourceMenu (item as Source, index, userData);
		}

		protected override IList<ScopeAction> Scopes
		{
			get {
                // Overview is always first; the other scopes appear only for types the service
                // reported, in PossibleFavoritesTypes order, so before that result arrives only
                // Overview is listed.
                var scopes = new List<ScopeAction> {
					ScopeAction.Overview,
				};
				if (favorites_types != null) {
					foreach (GetFavorites_Types before in PossibleFavoritesTypes) {
						if (favorites_types.Contains(before)) {
							ScopeAction? scope = GetScopeActionFromFavoritesType (before);
							if(scope != null) {
								scopes.Add (scope.Value);
							}
						}
					}
		        }
                return scopes;
			}
		}
		
		protected override IList<ScopeAction> PossibleScopes
		{
		    get {
		        return new List<ScopeAction> {
					ScopeAction.Overview,
					ScopeAction.AlbumsAndSongs,
					ScopeAction.Artists,
					ScopeAction.Playlists,
					ScopeAction.Stations,
					ScopeAction.Labels,
				};
			}
		}

		ScopeAction? GetScopeActionFromFavoritesType (GetFavorites_Types type)
		{
			switch (type) {
				case GetFavorites_Types.Playlists:
					return ScopeAction.Playlists;
				case GetFavorites_Types.Artists:
					return ScopeAction.Artists;
				case GetFavorites_Types.Stations:
					return ScopeAction.Stations;
				case GetFavorites_Types.TracksAndAlbums:
					return ScopeAction.AlbumsAndSongs;
				case GetFavorites_Types.Labels:
					return ScopeAction.Labels;
				default:
					// Unmapped types are logged and left out of Scopes rather than throwing.
					Log.Error (TAG, "Unknown value {0} in GetScopeActionFromFavoritesType", type);
					return null;
			}
		}
		
		protected override void view_ScopeChanged (ScopeAction scope)
		{
			// Overview is never saved to the session, so the last non-overview scope is kept there.
			if (scope != ScopeAction.Overview) {
				if (user != null && (user.ObjectKey == Session.CurrentUser.ObjectKey)) {
					Session.FavoritesScopeState = scope;
				}
			}
			// current_scope is set before the base handler runs, so anything the base handler does
			// sees the new scope.
			current_scope = scope;
			base.view_ScopeChanged(scope);
		}
		
		void UpdateHeader (User user)
		{
			if(View == null) {
				return;
			}

			string title = Catalog.GetString ("Favorites");
			if(user != null && user != Session.CurrentUser)
			{
				title = Catalog.Format(Catalog.GetString("{0}'s Favorites", "Parameter is a user first name"), user.FirstName);
			}
			View.HeaderView.Title = title;
		}
		
		protected override void UpdateScope ()
		{
			if (collection == null) {
				return;
			}
		
			Load();	
			// For the signed-in user the header shows the scope saved in the session, which after
			// a switch to Overview still holds the last scope that was not Overview.
			ScopeAction scope = (user != null && user == Session.CurrentUser) ? Session.FavoritesScopeState : current_scope; 
			View.HeaderView.CurrentScope = scope;
		}

		public override void OnPersonalizedRadioActivated ()
		{
			// An empty radio key means the station is not unlocked yet; the user is only shown a
			// message or the unlock screen. With nobody signed in there is no user, and no station.
			if(user == null || user.TasteProfileRadioKey == ObjectKey.Empty) {
				string toastMessage = null;
				// When user is null but someone is signed in, neither branch applies and nothing
				// is shown.
				if(user == Session.CurrentUser)
				{
					// Devices other than iPad open the unlock screen; iPad gets a toast instead.
					if(Session.DeviceType != SelbevioDeviceType.iPad) {
						NavigationManager.Navigate(typeof(IUnlockTasteProfileView));
					} else {
						toastMessage = Catalog.GetString("Play some more music to unlock your personalized station.");
					}
				}
				else if(user != null)
				{
					toastMessage = Catalog.Format(Catalog.GetString("{0} needs to play more music to unlock a personalized station.",
						"Parameter is a user's first name"), user.FirstName);
				}
				
				if(null != toastMessage) {
					DialogManager.ShowToast(ToastType.Error, toastMessage, true);
				}
			}
			else if (Session.IsSelbevioServiceAccessible) {
				NavigationManager.Play(user.TasteProfileRadioKey, -1, true /* toggle */);
			}
		}
		
		protected override void UpdatePersonalizedRadioEnabled()
		{
			// restrict access when not in overview mode
			bool enabled = CurrentScope == ScopeAction.Overview;

			View.SetPersonalizedRadioEnabled(enabled);
		}
		
		protected override bool SupportsDragLoad
		{
			get { return true; }
		}
		
		/// <summary>
		/// DragLoad reloads from index 0 and sets the list itself while showing the drag indicator.
		/// A plain Load first clears the progressive flag, so a progressive load that never
		/// finished cannot block it. Other load types go straight to the base handler.
		/// </summary>
		protected override void view_LoadActivated (object sender, ListLoadType type, int index)
		{
			switch (type) {
				case ListLoadType.DragLoad:
					if (SupportsDragLoad) {
						View.ShowDragLoadingIndicator = true;
						Load (callback => {
							if (!Disposed)
							{
								View.ShowDragLoadingIndicator = false;
								if (callback.Success && callback.Result != null) {
									SetList (callback.Result);
								}
							}
						}, 0);
					}
					break;
				case ListLoadType.Load:
					progressive_loading_in_progress = false;
					base.view_LoadActivated(sender, type, index);
					break;
				default:
					base.view_LoadActivated(sender, type, index);
					break;
			}
		}

		protected override void UpdateBanner ()
		{
			// The banner stays hidden once the user dismisses it, since dismissing stores false in
			// the session.
			SetBannerVisible (Session.ShouldShowFavoritesBanner);
		}

		protected override void view_DismissBannerActivated (object sender, EventArgs e)
		{
			Session.UpdateShowFavoritesBanner (false);
			base.view_DismissBannerActivated (sender, e);
		}
		
		public override void OnLearnMoreLinkActivated ()
		{
			// Opens a fixed help article as an external URI through NavigationManager.
			NavigationManager.NavigateToExternalUri (new Uri("http://help.selbevio.example/customer/portal/articles/1649864-getting-started-with-favorites"));
		}
	}
}
