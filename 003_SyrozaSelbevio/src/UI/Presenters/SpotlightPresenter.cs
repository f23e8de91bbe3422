/*
 * Drives a home music-feed list. It asks the web service for an initial batch of stories and turns
 * each SpotlightStory into a SpotlightListItem holding one SpotlightContentItem per non-null story
 * source, then hands that list to the view. Later pages are appended as the user scrolls, using a
 * cursor taken from the last non-empty page. Two dictionaries map UI items back to the story or
 * model they were built from, so view events (tap, long press, follow, like, header tap) can
 * become navigation, commands or web calls. The constructor subscribes to view and collection
 * events and Dispose removes them; loading starts at construction unless the initial artist
 * selection has to be shown first.
 */
using System;
using System.Collections.Generic;
using Hyena;
using Hyena.Json;
using Syroza.Data;
using Syroza.Selbevio.Commands;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Reporting;
using Syroza.Selbevio.UI.Views;
using Syroza.Selbevio.Util;

namespace Syroza.Selbevio.UI.Presenters
{
    /// <summary>
    /// Presenter for the spotlight list; the base ListPresenter supplies View, Disposed and the
    /// load plumbing that this class overrides.
    /// </summary>
    public class SpotlightPresenter : ListPresenter<SpotlightListItem, ISpotlightView>
    {
        private const string TAG = "SpotlightPresenter";

        /// <summary>
        /// Paging token for the next scroll load. It is stored only when a page returned at least
        /// one card, so an empty page leaves it at its last value.
        /// </summary>
        private string cursor;
        /// <summary>
        /// Null until the user picks an onboarding artist; then a one-element list sent with every
        /// initial feed request.
        /// </summary>
        private List<ObjectKey> initial_artist;

        private readonly bool supports_station_catalog;
        /// <summary>
        /// Cards currently shown, in view order. SetList replaces it and each scroll page appends
        /// to it, so an index here matches the story position the view reports in its event args.
        /// </summary>
        private List<SpotlightListItem> spotlight_list = new List<SpotlightListItem>();
        /// <summary>
        /// Field names sent with every feed request: the shared station extras plus the ones listed
        /// here.
        /// </summary>
        private readonly JsonArray MUSIC_FEED_EXTRAS = new JsonArray(SelbevioService.StationRequestExtras)
		{
			"bigIcon",
			"topArtists",
			"Artist.key",
			"Artist.type",
            "Artist.avatarIcon",
			"Album.dominantColor",
			"Album.length",
			"Album.trackKeys",
            "Album.artistTwitterName",
            "Playlist.length",
			"Playlist.dominantColor",
			"Station.dominantColor",
            "Track.artistTwitterName",
            "displayedUser"
		};

        /// <summary>
        /// Extra fields keyed by card type, passed with every feed request next to the general
        /// extras.
        /// </summary>
        private readonly JsonObject CARD_SPECIFIC_EXTRAS = new JsonObject
        {
            {
                "comment", new JsonArray
                {
                    new JsonObject {{"field", "SimpleComment.likes"}, {"count", 0}},
                    "SimpleComment.liked",
                    "SimpleComment.replyCount",
                    "SimpleComment.commenter",
                    "SimpleComment.commentedItem",
                    "SimpleComment.isReply"
                }
            },
            {
                "branded_recommendation", new JsonArray
                {
                    "User.icon"
                }
            },
            {
                "explore_more_stations", new JsonArray
                {
                    "contentSummaries"
                }
            }
        };

        /// <summary>
        /// Number of stories asked for on each GetMusicFeed call, both the first page and later
        /// scroll pages.
        /// </summary>
        private int BLOCK_SIZE = 8;

        /// <summary>
        /// Maps each built card to the story it came from, so header taps can reach the story seed.
        /// Entries are added in GetUIList.
        /// </summary>
        private Dictionary<SpotlightListItem, SpotlightStory> StoryToSource;
        /// <summary>
        /// Maps each content item to the model it stands for. For comments this is the commented
        /// item, not the comment itself.
        /// </summary>
        private Dictionary<SpotlightContentItem, ObjectModel> ContentToSource;

        public SpotlightPresenter(ISpotlightView view, bool supportsStationCatalog)
            : base(view)
        {
            supports_station_catalog = supportsStationCatalog;

            // SupportsDragLoad reads the view's scroll indicator, so the drag-load state is
            // refreshed here before any load starts.
            RefreshDragLoadState();

            StoryToSource = new Dictionary<SpotlightListItem, SpotlightStory>();
            ContentToSource = new Dictionary<SpotlightContentItem, ObjectModel>();

            // Subscribe to events
            view.ListItemActivated +=
                view_ListItemActivated;

            view.ListItemActionActivated +=
                view_ListItemActionActivated;

            view.ListItemFollowActionActivated +=
                view_FollowActivated;

            view.ListItemHeaderActivated +=
                view_ListItemHeaderActivated;

            view.ListItemLikeActivated +=
                view_ListItemLikeActivated;

            view.ListItemLikeCountActivated +=
                view_ListItemLikeCountActivated;

            view.ListItemReplyCountActivated +=
                view_ListItemReplyCountActivated;

            view.ListItemDateButtonActivated +=
                view_ListItemDateButtonActivated;

            View.InitialArtistSelected +=
                view_InitialArtistSelected;

            View.InitialOnBoardingReporting +=
                view_InitialOnBoardingReporting;

            View.TasteProfileActivated +=
                view_TasteProfileActivated;

            View.SearchActivated +=
                view_SearchActivated;

            View.FindFriendsActivated +=
                view_FindFriendsActivated;

            View.NavigateToTasteProfileUnlock +=
                view_NavigateToTasteProfileUnlock;

            View.ListItemSeen +=
                view_ListItemSeen;

            view.HeaderView.Title = Vernacular.Catalog.GetString("Home");

            // Only subscribed when a user is signed in at construction; Dispose uses the same
            // check before unsubscribing.
            if( Session.CurrentUser != null )
            {
                Session.CurrentUser.Collection.CollectionChanged += OnCollectionChanged;
            }

            // If we don't show the initial artist list, request the music feed, otherwise wait
            // until an initial artist has been selected
            if (!Session.ShouldShowInitialArtistSelection)
            {
                // Load puts the view into Loading and requests the initial feed. When onboarding
                // is shown, view_InitialArtistSelected starts the request instead.
                Load();
            }
        }

        /// <summary>
        /// Removes every handler the constructor attached, then lets the base clean up. Web
        /// callbacks that arrive later check Disposed and return early.
        /// </summary>
        public override void Dispose()
        {
            View.ListItemActivated -=
               view_ListItemActivated;

            View.ListItemActionActivated -=
                view_ListItemActionActivated;

            View.ListItemFollowActionActivated -=
                view_FollowActivated;

            View.ListItemHeaderActivated -=
                view_ListItemHeaderActivated;

            View.ListItemLikeActivated -=
                view_ListItemLikeActivated;

            View.ListItemLikeCountActivated -=
                view_ListItemLikeCountActivated;

            View.ListItemReplyCountActivated -=
                view_ListItemReplyCountActivated;

            View.ListItemDateButtonActivated -=
                view_ListItemDateButtonActivated;

            View.InitialArtistSelected -=
                view_InitialArtistSelected;

            View.InitialOnBoardingReporting -=
                view_InitialOnBoardingReporting;

            View.TasteProfileActivated -=
                view_TasteProfileActivated;

            View.SearchActivated -=
                view_SearchActivated;

            View.FindFriendsActivated -=
                view_FindFriendsActivated;

            View.NavigateToTasteProfileUnlock -=
                view_NavigateToTasteProfileUnlock;

            View.ListItemSeen -=
                view_ListItemSeen;

            if( Session.CurrentUser != null )
            {
                Session.CurrentUser.Collection.CollectionChanged -= OnCollectionChanged;
            }

            base.Dispose();
        }

        protected override bool SupportsScrollLoad { get { return true; } }
        /// <summary>
        /// Pull-to-refresh is refused while a scroll page request is running, so the two kinds of
        /// load never run at once.
        /// </summary>
        protected override bool SupportsDragLoad { get { return !View.ShowScrollLoadingIndicator; } }

        /// <summary>
        /// Logs the failure. The view moves to Error only if it was still Loading, so a failed page
        /// after content is shown keeps the list visible. Both spinners are cleared either way.
        /// </summary>
        private void ShowLoadError(Exception exception = null)
		{
			if (exception != null)
			{
				Log.Error(TAG, exception, "Unable to load spotlight.");
			}
			else
			{
				Log.Error(TAG, "Unable to load spotlight.");
			}

			if (View.State == ListViewState.Loading)
			{
				View.State = ListViewState.Error;
			}

			View.ShowScrollLoadingIndicator = false;
			View.ShowDragLoadingIndicator = false;
		}

        /// <summary>
        /// Full reload: the state goes to Loading before the request, and the response handler
        /// moves it to Loaded, Empty or Error.
        /// </summary>
        protected override void Load()
        {
            View.State = ListViewState.Loading;
            GetInitialMusicFeed();
        }

        /// <summary>
        /// A drag load refetches the initial feed, which replaces the list. A scroll load fetches
        /// the next page after the current cursor, and the scroll indicator acts as the guard that
        /// keeps only one page request in flight. Other load types go to the base.
        /// </summary>
        protected override void view_LoadActivated(object sender, ListLoadType type, int index)
		{
			switch (type)
			{
				case ListLoadType.DragLoad:
					if (SupportsDragLoad)
					{
                        View.ShowScrollLoadingIndicator = false;
                        View.ShowDragLoadingIndicator = true;
						GetInitialMusicFeed();
					}
					break;
				case ListLoadType.ScrollLoad:
					if (SupportsScrollLoad && !View.ShowScrollLoadingIndicator)
					{
                        // The indicator is turned on before the request and turned off by
                        // HandleMusicFeedResponse or ShowLoadError.
                        View.SetScrollLoadIndicatorEnabled(true);
						View.ShowScrollLoadingIndicator = true;
                        SelbevioServices.WebService.GetMusicFeed(HandleMusicFeedResponse, BLOCK_SIZE, cursor, MUSIC_FEED_EXTRAS, CARD_SPECIFIC_EXTRAS);
					}
					break;
				default:
					base.view_LoadActivated(sender, type, index);
					break;
			}
		}

        protected void GetInitialMusicFeed()
		{
            // initial_artist is null unless an onboarding artist was chosen.
            SelbevioServices.WebService.GetInitialMusicFeed(HandleGetInitialMusicFeedResponse, initial_artist, MUSIC_FEED_EXTRAS, CARD_SPECIFIC_EXTRAS);
		}

        /// <summary>
        /// On success this replaces the list, then at once asks for the first feed page so more
        /// cards follow the initial stories. A failed or empty result, or any exception, goes to
        /// ShowLoadError.
        /// </summary>
        protected void HandleGetInitialMusicFeedResponse(SelbevioResult<SpotlightStories> result)
        {
            // The response can arrive after the presenter is gone; touching the view then is
            // skipped.
            if (Disposed)
            {
                return;
            }
            try
			{
                if (result.Success && result.Result != null)
                {
                    SetList(result.Result.Stories);
                    View.ShowScrollLoadingIndicator = true;
                    // Passes null rather than cursor, so paging restarts from the top after every
                    // refresh. The new cursor comes from that page's response.
                    SelbevioServices.WebService.GetMusicFeed(HandleMusicFeedResponse, BLOCK_SIZE, null, MUSIC_FEED_EXTRAS, CARD_SPECIFIC_EXTRAS);

                    if (Session.CurrentUser != null)
                    {
                        // Formats the user's first name followed by " FM" as the station label.
                        View.SetUserStationName(string.Format("{0} FM", Session.CurrentUser.FirstName));

                    }

                    // Clears the pull-to-refresh spinner that view_LoadActivated turned on for a
                    // drag load.
                    if( View.ShowDragLoadingIndicator )
                    {
                        View.ShowDragLoadingIndicator = false;
                    }
				}
				else
				{
					ShowLoadError();
				}
			}
			catch (Exception ex)
			{
				ShowLoadError(ex);
			}
        }

        /// <summary>
        /// Appends one page of cards. The cursor moves forward only when the page had cards. An
        /// empty page counts as reaching the end and sends a metric. An unsuccessful result is not
        /// reported as an error: the view is still set to Loaded and the spinner hidden.
        /// </summary>
        private void HandleMusicFeedResponse(SelbevioResult<SpotlightStories> result)
        {
            if (Disposed)
            {
                return;
            }
            try
            {
                if (result != null && result.Success && result.Result != null)
                {
                    var list = GetUIList(result.Result.Stories);
                    if (list != null && list.Count > 0)
                    {
                        spotlight_list.AddRange(list);
                        View.AddRangeToList(list);

                        cursor = result.Result.Cursor;
                    }
                    else
                    {
                        // For example, if 24 cards are shown and the next page is empty, numCards
                        // is 24.
                        SendScrolledToEndMetrics(spotlight_list.Count);
                    }
                }

                View.State = ListViewState.Loaded;
                View.ShowScrollLoadingIndicator = false;
            }
            catch (Exception ex)
			{
				ShowLoadError(ex);
			}
        }

        /// <summary>
        /// Card taps arrive through the SpotlightContentEventArgs events subscribed in the
        /// constructor, so the base list events do nothing here.
        /// </summary>
        protected override void view_ItemActivated(object sender, int index, int section, SpotlightListItem item)
        {
            // No-op
        }

        protected override void view_ItemActionActivated(object sender, int index, int section, SpotlightListItem item, object userData)
        {
            // No-op
        }

        /// <summary>
        /// A footer item on a follow_people card opens suggested users. Otherwise the tapped item's
        /// model decides: a track opens its album list with that track selected, and any other
        /// model is navigated to after a tap metric is sent. Track taps send no metric.
        /// </summary>
        protected void view_ListItemActivated(object sender, SpotlightContentEventArgs eventArgs)
        {
            string storyType = eventArgs.CardType;
            // Cards of type "follow_people" have content items with key == "footer" 
            if (storyType.Equals("follow_people"))
            {
                SpotlightContentItem item = eventArgs.ContentItem;
                if (item != null && item.Key.Equals("footer"))
                {
                    NavigationManager.Navigate(typeof(ISuggestedUsersView));
                    return;
                }
            }

            // The indexer throws if the item was never registered by GetUIList. The footer case
            // returns before reaching this line.
            var source = ContentToSource[eventArgs.ContentItem];

            var track = source as Track;
            if (track != null)
            {
                NavigationManager.Navigate(typeof(ISourceListView), new Dictionary<string, string>
                {
                    { NavigationManager.EXTRAS_TYPE, "a" },
                    { NavigationManager.EXTRAS_KEY, track.AlbumKey },
                    { NavigationManager.EXTRAS_SELECTED_KEY, track.ObjectKey },
                });
            }
            else
            {
                SendActionMetrics(eventArgs.CardType, eventArgs.StoryPosition);

                NavigationManager.Navigate(source, null);
            }
        }

        /// <summary>
        /// Long press: sends a tap metric with longPress set, then opens the source menu. A model
        /// that is not a Source reaches the menu as null.
        /// </summary>
        protected void view_ListItemActionActivated(object sender, SpotlightContentEventArgs eventArgs)
        {
            SendActionMetrics(eventArgs.CardType, eventArgs.StoryPosition, true);

            var source = ContentToSource[eventArgs.ContentItem];
            View.ShowSourceMenu(source as Source);
        }

        /// <summary>
        /// The user comes from the item's model or, failing that, from the item's DisplayedUser
        /// (set on branded cards). The follow metric is sent even when no user is found.
        /// </summary>
        protected void view_FollowActivated(object sender, SpotlightContentEventArgs args)
        {
            User user = ContentToSource[args.ContentItem] as User ?? args.ContentItem.DisplayedUser;

            if( user != null )
            {
                Action<bool> callback = null;

                // The callback is chosen from the state before the command runs. If the user could
                // be unfollowed, the command unfollows them and success clears IsFollowing;
                // otherwise success sets it.
                if( user.CanUnfollow )
                {
                    callback = (success) => { if (!Disposed) args.ContentItem.IsFollowing = !success; };
                }
                else
                {
                    callback = (success) => { if (!Disposed) args.ContentItem.IsFollowing = success; };
                }

                FollowCommand cmd = new FollowCommand(user, callback);
                cmd.Execute();
            }

            SendActionMetrics("people_you_may_know", args.StoryPosition);
        }

        /// <summary>
        /// Opens the story's seed from the card header. Nothing happens when the seed is missing or
        /// is the signed-in user. The indexer throws for a card that GetUIList did not build.
        /// </summary>
        protected void view_ListItemHeaderActivated(object sender, SpotlightListItemEventArgs eventArgs)
        {
            var source = StoryToSource[eventArgs.ListItem];

            if( source != null && source.Seed != null && source.Seed != Session.CurrentUser )
            {
                NavigationManager.Navigate(source.Seed as ObjectModel, null);
            }
        }

        /// <summary>
        /// Toggles the like from the item's current Liked flag. The item is changed only when the
        /// server reply arrives, through UpdateCommentLikeInfo.
        /// </summary>
        protected void view_ListItemLikeActivated(object sender, SpotlightContentEventArgs args)
        {
            SpotlightContentItem item = args.ContentItem;
            if (item != null)
            {
                if (item.Liked)
                {
                    UnlikeComment(item.Key, args.StoryPosition);
                }
                else
                {
                    LikeComment(item.Key, args.StoryPosition);
                }
            }
        }

        /// <summary>
        /// Tapping the like count, the reply count or the date all open the same comment thread for
        /// the item's key.
        /// </summary>
        protected void view_ListItemLikeCountActivated(object sender, SpotlightContentEventArgs args)
        {
            SpotlightContentItem item = args.ContentItem;
            if (item != null)
            {
                NavigateToComment(item.Key);
            }
        }

        protected void view_ListItemReplyCountActivated(object sender, SpotlightContentEventArgs args)
        {
            SpotlightContentItem item = args.ContentItem;
            if (item != null)
            {
                NavigateToComment(item.Key);
            }
        }

        protected void view_ListItemDateButtonActivated(object sender, SpotlightContentEventArgs args)
        {
            SpotlightContentItem item = args.ContentItem;
            if (item != null)
            {
                NavigateToComment(item.Key);
            }
        }

        private void NavigateToComment(string key) 
        {
            NavigationManager.Navigate(typeof(ICommentThreadView), new Dictionary<string, string>
                {
                    { NavigationManager.EXTRAS_KEY, key }
                }
            );
        }

        /// <summary>
        /// Replaces any earlier choice with this single artist and requests the initial feed.
        /// Unlike Load, the view state is not set to Loading first.
        /// </summary>
        protected void view_InitialArtistSelected(object sender, SpotlightArtistSelectedEventArgs eventArgs)
        {
            initial_artist = new List<ObjectKey> { eventArgs.Artist };
            GetInitialMusicFeed();
        }

        /// <summary>
        /// Publishes an onboarding event only while onboarding is active and the item is a live
        /// radio stream. The runtime type name of the item is sent as its type.
        /// </summary>
        protected void view_InitialOnBoardingReporting(object sender, SpotlightReportingEventArgs eventArgs)
        {
            KeyedListItem item = eventArgs.Item;
            OriginatingContextType type = eventArgs.ContextType;
            if (Session.ShouldOnboardUser && item.IsLiveRadioStream)
            {
                KafkaEvent.PublishKafkaOnboardingEvent(item, item.GetType().Name, KafkaActionType.MusicFeedClicked, KafkaDisplayActionType.Button, type);
            }
        }

        /// <summary>
        /// Does nothing without a signed-in user; the same catalog flag is passed for both
        /// arguments.
        /// </summary>
        protected void view_TasteProfileActivated(object sender, SpotlightContentEventArgs eventArgs)
        {
            if (Session.CurrentUser == null)
            {
                return;
            }

            SendActionMetrics("keep_listening", eventArgs.StoryPosition);

            Session.CurrentUser.NavigateToTasteProfileStation(supports_station_catalog, supports_station_catalog);
        }

        /// <summary>
        /// Sends two events: a search-button click with no properties, and a tap metric labelled
        /// keep_listening.
        /// </summary>
        protected void view_SearchActivated(object sender, SpotlightContentEventArgs eventArgs)
        {
            Session.Metrics.SendSegmentEvent(SegmentIOEventType.HomeSearchButtonClick, new Dictionary<string, object>());

            SendActionMetrics("keep_listening", eventArgs.StoryPosition);

            NavigationManager.Navigate(typeof(IModalSearchResultsView));
        }

        protected void view_FindFriendsActivated(object sender, EventArgs eventArgs)
        {
            NavigationManager.Navigate(typeof(ISuggestedUsersView));
        }

        protected void view_NavigateToTasteProfileUnlock(object sender, EventArgs eventArgs)
        {
            NavigationManager.Navigate(typeof(IUnlockTasteProfileView));
        }

        /// <summary>
        /// Only the first story source counts. A comment gives its commented item's icon on any
        /// template. Any other source gives its icon only on the "singlet" template. For example,
        /// an album first source on a singlet gives the album icon, but the same album on any other
        /// template gives null.
        /// </summary>
        private Uri GetStoryBackgroundUri(SpotlightStory story)
        {
            Uri uri = null;
            if (story.StorySources.Count > 0)
            {
                ObjectModel src = story.StorySources[0];

                
                // Comments here are unimportant, as they are user backgrounds by default
                if (src is Comment)
                {
                    // A comment with no commented item leaves src null, so the result is null.
                    src = (src as Comment).CommentedItem;
                }
                else if (src != null && story.Template != "singlet")
                {
                    src = null;
                }

                if (src != null)
                {
                    uri = src.IconUri;
                }
            }

            return uri;
        }

        /// <summary>
        /// Same comment unwrapping as the background, but with no template check. GetUIList uses
        /// the result for the card's station, live-radio and dominant-colour flags.
        /// </summary>
        private ObjectModel GetFirstStorySource(SpotlightStory story)
        {
            ObjectModel source = null;

            if (story.StorySources.Count > 0)
            {
                source = story.StorySources[0];

                if (source is Comment)
                {
                    source = (source as Comment).CommentedItem;
                }
            }

            return source;
        }

        /// <summary>
        /// A seed other than the signed-in user, or any comment card, shows the seed's picture: a
        /// user's icon, or an artist's avatar if its avatar string is set and its icon if not.
        /// Other seed types, and the user's own non-comment stories, fall back to the story icon.
        /// </summary>
        private Uri GetStoryUri(SpotlightStory story)
        {
            // If a story is seeded by the current user, use the story background tile
            // Unless the story is a comment story, in which case we should always show the commenter's picture.
            if (story.Seed != Session.CurrentUser || story.CardType == "comment")
            {
                User user = story.Seed as User;
                Artist artist = story.Seed as Artist;

                if (user != null)
                {
                    return user.IconUri;
                }
                else if (artist != null)
                {
                	return string.IsNullOrEmpty(artist.AvatarIconUriString) ? artist.IconUri : artist.AvatarIconUri;
                }
            }

            return story.IconUri;
        }

        /// <summary>
        /// Builds one card per story, keeping the order, and registers the card in StoryToSource.
        /// It adds one content item per non-null source and registers each one in ContentToSource
        /// against the model it opens. Because null sources are skipped, a card can have fewer
        /// content items than its story has sources.
        /// </summary>
        private List<SpotlightListItem> GetUIList(List<SpotlightStory> list)
        {
            List<SpotlightListItem> ui_list = new List<SpotlightListItem>();

            foreach (var story in list)
            {
                ObjectModel src = GetFirstStorySource(story);

                var item = new SpotlightListItem
                {
                    StoryBackgroundUri = GetStoryBackgroundUri(story)
                };

                StoryToSource[item] = story;

                item.Template = story.Template;
                item.Title = story.Name;
                item.PrimaryText = story.PrimaryTextString;
                item.SecondaryText = story.SecondaryTextString;
                item.CardType = story.CardType;
                item.IsStation = src is Station;
				item.IsLiveRadio = src is LiveRadioStream;
                item.StoryUri = GetStoryUri(story);
                item.LightStoryUri = story.LightIconUri;
                item.DarkStoryUri = story.DarkIconUri;
                item.HeaderIconUri = story.HeaderUri;
                item.ContentIconUri = story.ContentUri;
                item.StoryUriHasShadow = story.StoryUriHasShadow();
                // Cards always start unseen; view_ListItemSeen only sends metrics and does not
                // change this flag.
                item.HasBeenSeen = false;

                if (story.CardType == "branded_recommendation")
                {
                    // Branded cards show the seed user; the loop below sets it again per content
                    // item when the seed is a user.
                    item.DisplayedUser = story.Seed as User;
                }

                if ( src is Source )
                {
                    item.DominantColor = ((Source) src).DominantColor;
                }

                for (int i = 0; i < story.StorySources.Count; i++)
                {
                    src = story.StorySources[i];
                    if (src == null)
                        continue;

                    // If it's a comment, grab the source artwork and use that as the image instead
                    SpotlightContentItem content_item = null;
                    Comment comment = src as Comment;
                    // A comment with a target is displayed from the comment's own content item but
                    // mapped to the commented item, so tapping it opens what was commented on. A
                    // comment without a target falls through to the later branches.
                    if (comment != null && comment.CommentedItem != null)
                    {
                        src = comment.CommentedItem;
                        content_item = comment.GetSpotlightContentItem();
                    }
                    else if ( src is Topic )
                    {
                        content_item = ((Topic)src).GetSpotlightContentItem();
                    }
                    else
                    {
                        content_item = src.GetSpotlightContentItem();
                    }


                    content_item.SuggestionSource = story.SuggestionSourceString;

                    User user = src as User;
                    // Starts from the user's follow state; branded cards may override it below
                    // with the seed user's state.
                    content_item.IsFollowing = user != null && user.CanUnfollow;

                    content_item.IsPlaylist = src is Playlist;
                    content_item.IsStation = src is Station;
					content_item.IsLiveRadio = src is LiveRadioStream;

                    // Tertiary text uses the first non-empty choice in this order: the story
                    // description on singlet and prompt_singlet templates, an album's song count,
                    // then the source's own tertiary text.
                    if (story.Template == "singlet" || story.Template == "prompt_singlet")
                    {
                        // Override the meta text field for singlets and prompt singlets
                        if (!String.IsNullOrEmpty(story.Description))
                        {
                            content_item.Tertiary = story.Description;
                        }
                    }

                    Source source = src as Source;
                    if (source != null)
                    {
                        content_item.BadgeState = source.GetBadgeState();
                        if (source is Album && String.IsNullOrEmpty(content_item.Tertiary))
                        {
                            content_item.Tertiary = ((Album)source).GetSongCountString();
                        }
                    }

                    if (String.IsNullOrEmpty(content_item.Tertiary))
                    {
                        Source s = src as Source;
                        if (s != null)
                        {
                            content_item.Tertiary = s.GetTertiaryText();
                        }
                    }

                    // Override SecondaryText for Branded Recommendation Cards
                    if (story.CardType == "branded_recommendation")
                    {
                        // The card's secondary text is overwritten for each Source in the story,
                        // so the last Source's sponsored name is the one shown.
                        Source s = src as Source;
                        if (s != null)
                        {
                            item.SecondaryText = s.GetSponsoredSourceName();
                        }

                        // Set card styling
                        user = story.Seed as User;
                        if (user != null)
                        {
                            content_item.DisplayedUser = user;
                            item.DisplayedUser = user;
                            content_item.IsFollowing = user.CanUnfollow;
                        }
                    }

                    item.Content.Add(content_item);
                    // Maps the content item to src after any comment unwrapping; taps, long
                    // presses and collection updates all look the model up here.
                    ContentToSource[content_item] = src;
                }

                // These two card types show an image from the signed-in user's profile strings
                // instead of a story image.
                if (story.CardType == "play_you_fm" && 
                    Session.CurrentUser != null && Session.CurrentUser.StationIconUri != null)
                {
                    item.StationImageUri = new Uri(Session.CurrentUser.StationIconUri);
                }

                if (story.CardType == "complete_taste_profile" &&
                    Session.CurrentUser != null && Session.CurrentUser.BigIconString != null)
                {
                    item.StationImageUri = new Uri(Session.CurrentUser.BigIconString);
                }

                ui_list.Add(item);
            }

            return ui_list;
        }

        /// <summary>
        /// Replaces the shown cards and picks the view state from the raw story list.
        /// </summary>
        private void SetList(List<SpotlightStory> list)
        {
            spotlight_list = GetUIList(list);
            View.SetList(spotlight_list);
            View.State = GetState(list);
        }

        /// <summary>
        /// A null list gives Error, an empty list gives Empty, and any other list gives Loaded.
        /// </summary>
        private ListViewState GetState(List<SpotlightStory> list)
        {
            if (list == null)
            {
                return ListViewState.Error;
            }
            else if (list != null && list.Count == 0)
            {
                return ListViewState.Empty;
            }
            else if (list != null)
            {
                return ListViewState.Loaded;
            }

            return ListViewState.Loading;
        }

        /// <summary>
        /// Sends a viewport metric naming the card type and its position each time the view reports
        /// a card as seen.
        /// </summary>
        protected void view_ListItemSeen(object sender, SpotlightContentEventArgs eventArgs)
        {
            SendViewportMetrics(eventArgs.CardType, eventArgs.StoryPosition);
        }

        /// <summary>
        /// Every metric helper skips sending when no metrics session exists.
        /// </summary>
        private void SendActionMetrics(string cardType, int storyPosition, bool wasLongPress=false)
        {
            if (Session.Metrics != null)
            {
                Session.Metrics.SendSegmentEvent(SegmentIOEventType.SpotlightTap,
                    new Dictionary<string, object>()
                    {
                        { "storyType", cardType },
                        { "storyPosition", storyPosition },
                        { "longPress", wasLongPress }
                    });
            }
        }

        private void SendViewportMetrics(string cardType, int storyPosition)
        {
            if (Session.Metrics != null)
            {
                Session.Metrics.SendSegmentEvent(SegmentIOEventType.ViewportTrackingMusicfeed,
                    new Dictionary<string, object>()
                    {
                        { "name", cardType },
                        { "index", storyPosition }
                    });
            }
        }

        private void SendScrolledToEndMetrics(int cardCount)
        {
            if (Session.Metrics != null)
            {
                Session.Metrics.SendSegmentEvent(SegmentIOEventType.MusicFeedScrolledToEnd,
                    new Dictionary<string, object>()
                    {
                        { "numCards", cardCount }
                    });
            }
        }

        /// <summary>
        /// Recomputes the badge state of every content item whose model is a Source, then pushes
        /// the whole list to the view again. Items mapped to other models keep their badge.
        /// </summary>
        private void OnCollectionChanged(object sender, CollectionEventArgs e)
        {
            foreach (var item in spotlight_list)
            {
                foreach (SpotlightContentItem contentItem in item.Content)
                {
                    ObjectModel model = ContentToSource[contentItem];

                    Source source = model as Source;

                    if (source != null)
                    {
                        contentItem.BadgeState = source.GetBadgeState();
                    }
                }
            }

            View.UpdateList(spotlight_list);
        }

        /// <summary>
        /// On success with a returned comment, the reply updates the counts of the card at index.
        /// Failures are only logged. Replies that arrive after Dispose are dropped.
        /// </summary>
        private void LikeComment(ObjectKey key, int index)
        {
            SelbevioServices.WebService.Like(
                (result) =>
                    {
                        if( Disposed )
                        {
                            return;
                        }
                        bool success = result != null && result.Success;
                        if(success)
                        {
                            Comment comment = result.Result;
                            if(comment != null)
                            {
                                UpdateCommentLikeInfo(comment, index);
                            }
                        }
                        else
                        {
                            Log.Error(TAG, "Like comment failed: {0}", key);
                        }
                    }, key, GetCommentExtras());
        }


        /// <summary>
        /// Mirrors LikeComment for the unlike call; the server's comment state, not a local toggle,
        /// decides the new Liked value.
        /// </summary>
        private void UnlikeComment(ObjectKey key, int index)
        {
            SelbevioServices.WebService.Unlike(
                (result) =>
                { 
                    if( Disposed )
                    {
                        return;
                    }
                    bool success = result != null && result.Success;
                    if(success)
                    {
                        Comment comment = result.Result;
                        if(comment != null)
                        {
                            UpdateCommentLikeInfo(comment, index);
                        }
                    }
                    else
                    {
                        Log.Error(TAG, "Unlike comment failed: {0}", key);
                    }               
                }, key, GetCommentExtras());           
        }

        /// <summary>
        /// storyIndex is the card position from the view event, and an index at or past Count
        /// leaves everything unchanged. Only the card's first content item is updated. For example,
        /// index 3 with 10 cards updates Content[0] of the fourth card. The like count is narrowed
        /// to int.
        /// </summary>
        private void UpdateCommentLikeInfo(Comment comment, int storyIndex)
        {
            if(spotlight_list != null && spotlight_list.Count > storyIndex)
            {
                SpotlightListItem story = spotlight_list[storyIndex];
                if(story != null && story.Content != null && story.Content.Count > 0)
                {
                    SpotlightContentItem contentItem = story.Content[0];
                    contentItem.Liked = comment.Liked;
                    contentItem.LikeCount = (int)comment.LikeCount;
                    contentItem.ReplyCount = comment.ReplyCount;
                    story.Content[0] = contentItem;
                }
                spotlight_list[storyIndex] = story;
            } 
        }

        /// <summary>
        /// Builds a new array on each call: the fields asked for on the comment returned by like
        /// and unlike, used by UpdateCommentLikeInfo.
        /// </summary>
        private JsonArray GetCommentExtras()
        {
            JsonArray extras = new JsonArray
                {
                    new JsonObject {{"field", "comments"}, {"count", 0}},
                    new JsonObject {{"field", "likes"}, {"count", 0}},
                    "liked",
                };
            return extras;
        }
    }
}
