/*
 * Collects UI enums, flag sets, two section structs and push action string constants. Many enums
 * give one value several names, so these aliases compare equal and cannot both appear as case
 * labels in one switch.
 */
using System;

namespace Syroza.Selbevio.UI {

	public enum ContextMenuItemAction {
		None,
		PlayTrackInSource,
		PlaySource,
		PlayFavorites,
		AddToFavorites,
		RemoveFromFavorites,
		SyncToMobile,
		RemoveFromMobile,
		PlayShuffle,
		AddToQueue,
		RemoveFromQueue,
		AddToPlaylist,
		RemoveFromPlaylist,
		GoToAlbum,
		PlayStationSource,
		Share,
		PlayStation,
		MoreBy,
		DeletePlaylist,
		/// <summary>
		/// AddToCollection equals AddToFavorites (4) and RemoveFromCollection equals
		/// RemoveFromFavorites (5); ToString on such a value may return either name.
		/// </summary>
		AddToCollection = AddToFavorites,
		RemoveFromCollection = RemoveFromFavorites
	}

	/// <summary>
	/// Default, Secondary and Close name the Positive and Negative buttons by their role; OK,
	/// Cancel and Other are the Android dialog manager's names of the three.
	/// </summary>
	public enum DialogButtonType {
		Positive,
		Neutral,
		Negative,
		Default = Positive,
		Secondary = Negative,
		Close = Negative,
		OK = Positive,
		/// <summary>
		/// Cancel shares value 1 with Neutral, not Negative, while Close, Secondary and Other all
		/// equal Negative (2).
		/// </summary>
		Cancel = Neutral,
		Other = Negative
	}

	public enum DialogType {
		Normal,
		Progress,
		WebView,
		Simple = Normal,
		WebBrowser = WebView
	}

	public enum ExplicitState {
		Explicit,
		Clean,
		Unknown,
		/// <summary>
		/// None equals Unknown (2), so None is not the default; default(ExplicitState) is Explicit
		/// (0).
		/// </summary>
		None = Unknown
	}

	/// <summary>
	/// Followees are the people the user follows; Followers, the wider audience, is Everyone.
	/// </summary>
	public enum FollowScope {
		Everyone,
		PeopleYouFollow,
		Followees = PeopleYouFollow,
		Followers = Everyone
	}

	public enum ListLoadType {
		Load,
		DragLoad,
		ScrollLoad,
		Initial = Load,
		Refresh = DragLoad
	}

	public enum ListViewState {
		Loading,
		Error,
		Empty,
		Loaded,
		SelectInitialArtist,
		Unknown,
		LoadStarted = Loading,
		/// <summary>
		/// ErrorEmptyList equals Empty (2), not Error (1), so a check for Empty also matches
		/// ErrorEmptyList.
		/// </summary>
		ErrorEmptyList = Empty
	}

	public struct LiveRadioSection {
		public LiveRadioSectionType Type;
		public string Title;
	}

	public enum LiveRadioSectionType {
		AboutThisLiveStation,
		MoreBy,
		RecentlyPlayed,
		WhoToFollow,
		RelatedStations,
		RecentListeners,
		ViewProfileView
	}

	public enum NotificationCustomAvatarType {
		None,
		SelbevioProfile
	}

	public enum NotificationTemplate {
		AvatarOnly,
		AvatarAndSource,
		Type1 = AvatarOnly,
		Type2 = AvatarAndSource
	}

	public static class PushActions {
		/// <summary>
		/// Each constant's value is the same text as its name.
		/// </summary>
		public const string PLAY_ACTION = "PLAY_ACTION";
		public const string VIEW_ACTION = "VIEW_ACTION";
		public const string FOLLOW_ACTION = "FOLLOW_ACTION";
	}

	public enum ScopeAction {
		None,
		AllSongs,
		AllPlaylists,
		SyncedOnly,
		You,
		YourNetwork,
		Everyone,
		Overview,
		ThisWeek,
		LastWeek,
		TwoWeeksAgo,
		Artists,
		Albums,
		Tracks,
		Playlists,
		SortByArtist,
		SortByAlbum,
		SortByDateAdded,
		SortByPlayCount,
		ArtistOverview,
		ArtistBio,
		RelatedArtists,
		StationsYourStations,
		StationsPeople,
		StationsAlternative,
		StationsBlues,
		StationsChristianGospel,
		StationsClassical,
		StationsCountry,
		StationsDance,
		StationsElectronic,
		StationsHipHop,
		StationsIndie,
		StationsJazz,
		StationsLatin,
		StationsPop,
		StationsRandB,
		StationsReggae,
		StationsRock,
		StationsSongwritersFolk,
		StationsWorld,
		StationsMore,
		StationsHoliday,
		Labels,
		People,
		All,
		Subscribed,
		Collab,
		Owned,
		Favorites,
		ReleaseDate,
		PlayCount,
		Name,
		Stations,
		AlbumsAndSongs,
		StationsTopRadio,
		AllNew,
		PopularNews,
		PopularStationsGenre,
		PopularSearchRecentSearches
	}

	/// <summary>
	/// Starts with the members of SourceCollectionState in the same order, so their integer
	/// values coincide; the badges the views draw besides those follow.
	/// </summary>
	public enum SourceBadgeState {
		None,
		InFavorites,
		WillSync,
		Syncing,
		Synced,
		Following,
		RadioSeedAdd,
		SourceUnavailable,
		Loading,
		AnonymousPlaylist,
		Like,
		Actionable,
		PendingPlaybackDownload
	}

	/// <summary>
	/// Its values match the first six members of SourceBadgeState, so a cast carries over:
	/// (SourceBadgeState)SourceCollectionState.Synced is SourceBadgeState.Synced, value 4. Adding
	/// or reordering members in either enum breaks that match.
	/// </summary>
	public enum SourceCollectionState {
		None,
		InFavorites,
		WillSync,
		Syncing,
		Synced,
		Following
	}

	/// <summary>
	/// Each member is a distinct power of two, so states combine by bitwise or: InFavorites |
	/// InQueue is 33, and PartiallyInFavorites at 256 needs more than a byte.
	/// </summary>
	[Flags]
	public enum SourceContextMenuState {
		None = 0,
		InFavorites = 1,
		AvailableOffline = 2,
		CantTether = 4,
		CanRemoveFromPlaylist = 8,
		InCurrentTrackList = 16,
		InQueue = 32,
		InStation = 64,
		PartiallyAvailableOffline = 128,
		PartiallyInFavorites = 256
	}

	public struct StationSection {
		public StationSectionType Type;
		public string Title;
	}

	public enum StationSectionType {
		TuneStation,
		AboutThisStation,
		InThisStation,
		ViewProfile,
		RecentListeners,
		RelatedStations,
		StationAttribution
	}

	public enum ToastType {
		Success,
		Error,
		Notice,
		/// <summary>
		/// Info equals Notice (2), Good and Complete equal Success (0), and Bad equals Error (1).
		/// </summary>
		Info = Notice,
		Good = Success,
		Complete = Success,
		Bad = Error
	}
}
