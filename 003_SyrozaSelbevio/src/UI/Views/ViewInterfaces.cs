/*
 * Declares the contracts for the app's views. Each view interface exposes events for user actions
 * plus setters or methods that push data in. Shared bases such as IView, IHeaderedView,
 * IContextMenuView and the list interfaces supply common members. Many declarations name base
 * interfaces that are already inherited through another base; C# allows this and it changes no
 * member set.
 */
using System;
using System.Collections.Generic;
using Syroza.Selbevio.Data;

namespace Syroza.Selbevio.UI.Views {

	public delegate void CollabChangedHandler (Playlist playlist, PlaylistCollaboration collaboration);
	public delegate void EditingToggledHandler (bool isEditing);
	/// <summary>
	/// Parameters come password first, then email; both are strings, so a handler with them swapped
	/// still compiles and silently mixes the two.
	/// </summary>
	public delegate void EmailChangedHandler (string password, string email);

	public interface IActionableCatalog : IView
	{
		event Action<object, object> SourceActionActivated;
	}

	public interface IActivityStreamView : IListView<Data.Updates.Update>, IHeaderedView, IContextMenuView, IView, IListViewEvents<Data.Updates.Update>
	{
		void SetUpdateSet (Data.Updates.UpdateSet updateSet);
		void AddRangeToUpdateSet (Data.Updates.UpdateSet updateSet);
		event Action<Source, object> SourceActionActivated;
		event EventHandler<TopLevelScopeArgs> TopLevelScopeChanged;
		void SetTopLevelScopeTitles (IList<string> scopeTitles);
		void SetTopLevelScopeIndex (int scopeIndex);
		void SetShowTopLevelScope (bool showScope);
	}

	public interface IAddToPlaylistView : IListView<Playlist>, IContextMenuView, IHeaderedView, IView, IListViewEvents<Playlist>
	{
		void SetPlaylists (IList<Data.Models.PlaylistGroup> groups);
		void Close ();
	}

	public interface IAlbumsAndTracksInCollectionListView : IAlbumsAndTracksListView, IListModelView<ObjectModel>, IContextMenuView, IHeaderedView, IListView<ObjectModel>, IView, IListViewEvents<ObjectModel>
	{
		event EventHandler MoreFromArtistActivated;
		void SetMoreButton (bool visible, string title);
	}

	public interface IArtistView : IMultiTypeListView<ArtistViewCategory>, IContextMenuView, IHeaderedView, IListView<ObjectModel>, IView, IListViewEvents<ObjectModel>
	{
		event EventHandler ArtistRadioActivated;
		event EventHandler ShareArtistActivated;
		event EventHandler FavoriteActivated;
		/// <summary>
		/// keys has the ArtistViewCategory type that parameterises the IMultiTypeListView base,
		/// while item rows come through IListView&lt;ObjectModel&gt;.
		/// </summary>
		void SetResults (Artist artist, ArtistInfo info, IList<ArtistViewCategory> keys);
		void SetBio (string bioHtml);
		void SetFavoriteText (string text);
		void SetIsFavorited (bool isFavorited);
		void SetArtistStationName (string artistName);
		void SetArtistRadioEnabled (bool enabled);
		void SetArtistRadioLoading (bool loading);
	}

	public interface IAudioFxSettingsView : IView, IHeaderedView
	{
		/// <summary>
		/// These properties have no getter, so values can be written to the view but not read back
		/// through this interface.
		/// </summary>
		bool BassBoostVisible { set; }
		bool VirtualizerVisible { set; }
		/// <summary>
		/// Strengths are int here but short in IBassBoost.SetStrength and IVirtualizer.SetStrength,
		/// so passing one across needs a cast; an unchecked cast of 40000 to short gives -25536.
		/// </summary>
		int BassBoostStrength { set; }
		int VirtualizerStrength { set; }
		event EventHandler<BassBoostStrengthChangedArgs> BassBoostStrengthChanged;
		event EventHandler<VirtualizerStrengthChangedArgs> VirtualizerStrengthChanged;
	}

	public interface IAutomotiveAppView : IView
	{
		event EventHandler<TopLevelScopeArgs> NavigationActivated;
		event EventHandler DidNavigate;
		void SetIsAuthenticated (bool isAuthenticated);
		void DisplayNotAuthenticatedView ();
		void SetNavigationSections (List<string> sections);
		void SetNowPlayingEnabled (bool enabled);
		void SetConnectionStatus (bool connected);
	}

	public interface IAutomotiveCollectionView : IView
	{
		/// <summary>
		/// The element type is nested inside AutomotiveCollectionPresenter, so this view depends on
		/// that presenter type.
		/// </summary>
		void SetList (List<Presenters.AutomotiveCollectionPresenter.CollectionType> types);
		event EventHandler<CollectionNavigationEventArgs> NavItemActivated;
	}

	public interface IAutomotiveDownloadsView : IDownloadsView
	{
		string HeaderText { set; }
	}

	public interface IAutomotiveHomeView : IListModelView<ObjectModel>, IListView<ObjectModel>, IView, IListViewEvents<ObjectModel>
	{
		event EventHandler NavigateToPersonalHeavyRotationPressed;
		event EventHandler PlayPersonalRadioPressed;
		void SetPersonalRadioName (string name);
	}

	public interface IAutomotiveSearchResultListView : ISearchResultListView, IListModelView<ObjectModel>, IContextMenuView, IHeaderedView, IListView<ObjectModel>, IView, IListViewEvents<ObjectModel>
	{
		string HeaderText { set; }
	}

	public interface IAutomotiveTopicView : ITopicView, IListModelView<EditorialCollectionItem>, IHeaderedView, IContextMenuView, IListView<EditorialCollectionItem>, IView, IListViewEvents<EditorialCollectionItem>
	{
		string TopicHeader { set; }
	}

	public interface IBaseCatalogView : IView, IHeaderedView
	{
		event EventHandler HeaderActionActivated;
		void SetHeaderImageUri (Uri uri);
		void SetHeaderText (string primaryText, string secondaryText);
		void ShowContextMenu (Source source, int index, object userData);
		void SetDominantColor (DominantColor dominantColor);
		/// <summary>
		/// global:: forces lookup from the root namespace; without it, Util inside
		/// Syroza.Selbevio.UI.Views would resolve first to Syroza.Selbevio.Util.
		/// </summary>
		event EventHandler<global::Util.EventArgs<int>> ItemActivated;
	}

	public interface ICarListView : IView
	{
		/// <summary>
		/// These events use the named delegate types SourceActivated, ItemActivated and
		/// ScrollLoadActivated rather than EventHandler, so handlers must match those delegates'
		/// signatures.
		/// </summary>
		event SourceActivated SourceActivated;
		event ItemActivated ItemActivated;
		event ScrollLoadActivated ScrollLoadActivated;
		/// <summary>
		/// SetEmpty and SetList take the same List&lt;uint&gt; indexPath, so both address a list
		/// the same way, and no entry can be negative.
		/// </summary>
		void SetEmpty (string emptyString, List<uint> indexPath);
		void SetList (List<Data.Models.PlayableContentItem> items, List<uint> indexPath);
		void SetServiceAvailable (bool available);
		void ReloadLists ();
	}

	public interface ICarouselTracksView : IView, IContextMenuView
	{
		void SetTracks (IList<KeyedListItem> tracks);
		void UpdateTracks (IList<KeyedListItem> tracks);
		/// <summary>
		/// Holds a ListViewState such as Loading or Empty, where LoadStarted and ErrorEmptyList are
		/// aliases of those two values.
		/// </summary>
		ListViewState RecentlyPlayedTracksState { get; set; }
		event EventHandler<KeyedListItemEventArgs> TrackActivated;
		event EventHandler<KeyedListItemEventArgs> TrackActionActivated;
	}

	public interface ICommentThreadView : IListItemView<CommentListItem>, IListView<CommentListItem>, INavigationHeaderedView, IView, IListViewEvents<CommentListItem>, IHeaderedView
	{
		event EventHandler ParentCommentUserActivated;
		event EventHandler ParentCommentTrackActivated;
		event EventHandler ParentCommentLikeActivated;
		event EventHandler ParentCommentLikeListActivated;
		/// <summary>
		/// Events for list items carry an int payload in global::Util.EventArgs&lt;int&gt;, while
		/// the four ParentComment events carry only plain EventArgs.
		/// </summary>
		event EventHandler<global::Util.EventArgs<int>> UserActivated;
		event EventHandler<global::Util.EventArgs<int>> LikeActivated;
		event EventHandler<global::Util.EventArgs<int>> LikeCountActivated;
		void SetParentListItem (CommentListItem parentListItem);
		void SetLikeDescription (string description);
	}

	public interface ICommentWriterView : IView, INavigationHeaderedView, IHeaderedView
	{
		string Comment { get; set; }
		event EventHandler CommentChanged;
		event EventHandler PostActivated;
		event EventHandler CancelActivated;
		event EventHandler<TrackIndexEventArgs> CommentedTrackChanged;
		void SetPostEnabled (bool enabled);
		void SetSpinnerVisible (bool visible);
		void SetUserImageUri (Uri uri);
		void SetTrackCommentingEnabled (bool enabled);
		void SetTrackNames (IEnumerable<string> trackNames);
		void SetAlbumInfo (string primary, string secondary);
		void Close ();
	}

	public interface ICommentsView : IListModelView<Comment>, INavigationHeaderedView, IListView<Comment>, IView, IListViewEvents<Comment>, IHeaderedView
	{
		event EventHandler<global::Util.EventArgs<int>> TrackActivated;
		event EventHandler<global::Util.EventArgs<int>> UserActivated;
		event EventHandler<global::Util.EventArgs<int>> LikeActivated;
		event EventHandler WriteReviewActivated;
		void SetUserImageUri (Uri uri);
	}

	public interface IConnectionStatusView : IView
	{
		event EventHandler ConnectionStatusActivated;
		void SetServiceAvailable (bool available);
	}

	public interface IContextMenuView : IView
	{
		Source SourceContextForTracks { get; set; }
		/// <summary>
		/// Source actions report the source, its index and the chosen ContextMenuItemAction;
		/// because AddToCollection equals AddToFavorites, a handler cannot tell which of the two
		/// names was used.
		/// </summary>
		event Action<Source, int, ContextMenuItemAction> SourceContextActionActivated;
		event Action<Track, ObjectModel, int, ContextMenuItemAction> TrackContextActionActivated;
		event Action<Player.StationOptions> StationOptionSelected;
		/// <summary>
		/// index defaults to -1 and userData to null, so ShowSourceMenu(source) passes both; unlike
		/// the other Show methods it returns a bool.
		/// </summary>
		bool ShowSourceMenu (Source source, int index = -1, object userData = null);
		void ShowTrackMenu (Track track, int index, object userData);
		/// <summary>
		/// Options arrive as a dictionary mapping each Player.StationOptions to a string, and
		/// StationOptionSelected reports the chosen key back.
		/// </summary>
		void ShowStationMenu (IDictionary<Player.StationOptions, string> options, object userData);
		void ShowStationPresetsMenu (Station station, IList<string> presetOptions, object userData);
	}

	public interface IDownloadableCatalog : IView
	{
		event EventHandler DownloadActivated;
		void SetDownloadStatus (bool isDownloaded);
	}

	/// <summary>
	/// IDownloadsView already inherits all of IBaseCollectionView's bases, so most names in its
	/// list are repeats; ManageDownloadsActivated and SetSyncing are what it adds.
	/// </summary>
	public interface IDownloadsView : IBaseCollectionView, IListModelScopeView<ObjectModel>, IHeaderedView, IContextMenuView, IPersonalizedRadioView, IMegaphoneView, IListModelView<ObjectModel>, IListView<ObjectModel>, IView, IListViewEvents<ObjectModel>
	{
		event EventHandler ManageDownloadsActivated;
		void SetSyncing (bool syncing);
	}

	public interface IEmailSentView : IView
	{
		event EventHandler BackActivated;
		void Close ();
	}

	public interface IEmailView : IView
	{
		string Email { get; set; }
		event EventHandler EmailTextFieldChanged;
	}

	/// <summary>
	/// Each interface from here on declares no members. A class implementing one implements exactly
	/// its bases' members, and the new name lets code require that particular view.
	/// </summary>
	public interface IAlbumPlaylistsView : IListModelView<Playlist>, IContextMenuView, IHeaderedView
	{
	}

	public interface IAlbumsAndTracksListView : IListModelView<ObjectModel>, IContextMenuView, IHeaderedView
	{
	}

	public interface IArtistMoreLiveEventsView : IListModelScopeView<LiveEvent>, IHeaderedView
	{
	}

	public interface IArtistMoreSourcesView : IListModelScopeView<Source>, IHeaderedView, IContextMenuView
	{
	}

	public interface IAutomotiveRoadblockView : IView
	{
	}

	public interface IAutomotiveSearchView : ISearchView
	{
	}

	public interface IBaseCollectionView : IListModelScopeView<ObjectModel>, IHeaderedView, IPersonalizedRadioView, IMegaphoneView
	{
	}

	public interface ICommentLikeListView : IListModelView<User>, IHeaderedView
	{
	}

	/// <summary>
	/// IDownloadAlbumAndTracksListView and IFavoriteAlbumAndTracksListView are empty subtypes of
	/// the same base, so a class implementing one does not convert to the other despite identical
	/// members.
	/// </summary>
	public interface IDownloadAlbumAndTracksListView : IAlbumsAndTracksInCollectionListView
	{
	}

	public interface IFavoriteAlbumAndTracksListView : IAlbumsAndTracksInCollectionListView
	{
	}

	public interface IFavoritesView : IBaseCollectionView, IContextMenuView
	{
	}

	public interface IHistoryView : IListModelView<ObjectModel>, IHeaderedView, IContextMenuView
	{
	}

	public interface IInvalidRegionEmailSubmittedView : IView
	{
	}

	public interface ILabelMoreSourcesView : IListModelView<Source>, IHeaderedView, IContextMenuView
	{
	}

	public interface IModalSearchResultsView : ISearchResultsView
	{
	}

	public interface INotificationNewReleasesView : IListModelView<Source>, IHeaderedView, IContextMenuView
	{
	}

	public interface IRecentListenersView : IListModelView<User>, IHeaderedView
	{
	}

	public interface ISearchView : IView
	{
	}

	public interface IStationSearchResultsView : ISearchResultsView
	{
	}

	public interface IStationsView : IListModelScopeView<ObjectModel>, IHeaderedView, IContextMenuView
	{
	}

	/// <summary>
	/// ISubscriptionLastStepView and IUnlimitedUpsellView both extend IStartTrialView, so code
	/// taking IStartTrialView accepts either.
	/// </summary>
	public interface ISubscriptionLastStepView : IStartTrialView
	{
	}

	public interface ITopAlbumsView : IListModelView<ObjectModel>, IContextMenuView, IHeaderedView
	{
	}

	public interface ITopChartsView : IListModelScopeView<ObjectModel>, IHeaderedView, IContextMenuView
	{
	}

	public interface ITopicView : IListModelView<EditorialCollectionItem>, IHeaderedView, IContextMenuView
	{
	}

	public interface IUnlimitedUpsellView : IStartTrialView
	{
	}

	public interface IUpgradeMultipleProductsView : ITrialEndedMultipleProductsView
	{
	}
}
