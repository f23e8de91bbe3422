/*
 * Drives a comment-thread screen that shows one parent comment at the top and a paged list of its
 * replies below, and turns taps in the view into navigation or like/unlike web requests. On
 * construction it looks for the parent in the local cache and falls back to a remote fetch that
 * also asks for the commented item's dominant colour; it then requests the first page of ten
 * replies. A reply list that is still loading is kept in LoadingList until its Loaded event fires.
 * CommentsList holds the loaded replies, and the index-based view events read from it. Callbacks
 * that update the view check Disposed first, so a response arriving after Dispose is dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Hyena.Json;
using Vernacular;
using Syroza;
using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Localization;
using Syroza.Selbevio.UI.Views;
namespace Syroza.Selbevio.UI.Presenters
{
    /// <summary>
    /// Items are CommentListItem rows built from Comment models. The parent comment is not one of
    /// the rows; it goes to the view separately through SetParentListItem.
    /// </summary>
    public class CommentThreadPresenter : ListPresenter<CommentListItem, ICommentThreadView>
    {
        /// <summary>
        /// Load starts the parent and first-page requests before the title is set and before any
        /// view handler is attached.
        /// </summary>
        public CommentThreadPresenter (ICommentThreadView view, ObjectKey key) : base(view)
        {
            Key = key;

            Load ();

            view.SetTitle (Catalog.GetString ("Comment"));

            // The parent-comment events carry no index and act on ParentComment; the three reply
            // events below carry a row index into CommentsList.
            view.ParentCommentUserActivated += view_ParentCommentUserActivated;
            view.ParentCommentTrackActivated += view_ParentCommentTrackActivated;
            view.ParentCommentLikeActivated += view_ParentCommentLikeActivated;
            view.ParentCommentLikeListActivated += view_ParentCommentLikeListActivated;

            view.UserActivated += view_UserActivated;
            view.LikeActivated += view_LikeActivated;
            view.LikeCountActivated += view_LikeCountActivated;
        }

        private const string TAG = "CommentThreadPresenter";

        /// <summary>
        /// Identifies the parent comment, both when fetching that comment and as the owner of the
        /// replies requested from GetSortedComments.
        /// </summary>
        private ObjectKey Key { get; set; }
        /// <summary>
        /// Stays null until a parent has been fetched. NavigateToCommenter, NavigateToTrack and the
        /// parent like handler do nothing while it is null.
        /// </summary>
        private Comment ParentComment { get; set; }

        /// <summary>
        /// The replies currently shown, in row order. SetList sets it only once a list has loaded,
        /// and AddRangeToList grows it by each scroll-loaded page, so row indices from the view map
        /// directly into it.
        /// </summary>
        private Syroza.Selbevio.Data.Models.ListModel<Comment> CommentsList;
        /// <summary>
        /// A list returned before its data arrived. While it is set, OnCommentsListLoaded is
        /// subscribed to its Loaded event. SetList drops any earlier subscription, so only the
        /// latest pending list can replace the display.
        /// </summary>
        private Syroza.Selbevio.Data.Models.ListModel<Comment> LoadingList;

        #region Presenter

        /// <summary>
        /// Detaches each handler that the constructor attached, then runs the base cleanup.
        /// </summary>
        public override void Dispose ()
        {
            View.ParentCommentUserActivated -= view_ParentCommentUserActivated;
            View.ParentCommentTrackActivated -= view_ParentCommentTrackActivated;
            View.ParentCommentLikeActivated -= view_ParentCommentLikeActivated;
            View.ParentCommentLikeListActivated -= view_ParentCommentLikeListActivated;

            View.UserActivated -= view_UserActivated;
            View.LikeActivated -= view_LikeActivated;
            View.LikeCountActivated -= view_LikeCountActivated;

            base.Dispose ();
        }

        /// <summary>
        /// Returning true makes view_LoadActivated fetch further pages as the user scrolls, instead
        /// of passing scroll loads to the base class.
        /// </summary>
        protected override bool SupportsScrollLoad {
            get { return true; }
        }

        /// <summary>
        /// Reply rows respond only to the specific user, like and like-count events, so generic
        /// item activation is ignored.
        /// </summary>
        protected override void view_ItemActivated (object sender, int index, int section, CommentListItem item)
        {
        }

        protected override void view_ItemActionActivated (object sender, int index, int section, CommentListItem item, object userData)
        {
        }

        /// <summary>
        /// Only scroll loads are handled here; every other load type goes to the base class.
        /// </summary>
        protected override void view_LoadActivated (object sender, ListLoadType type, int index)
        {
            if (type == ListLoadType.ScrollLoad) {
                if (SupportsScrollLoad) {
                    View.SetScrollLoadIndicatorEnabled (true);
                    View.ShowScrollLoadingIndicator = true;

                    // The next page starts at index + 1. On failure the scroll indicator is hidden
                    // too.
                    Load (result => {
                        // A page arriving after Dispose is discarded, so the disposed view is
                        // never touched.
                        if (Disposed) {
                            return;
                        }
                        if (result != null && result.Result != null && result.Success) {
                            // Example: if the view reports index 9, the request asks for up to ten
                            // comments starting at 10, and they are appended after the existing
                            // rows.
                            AddRangeToList (result.Result);
                        }
                        View.ShowScrollLoadingIndicator = false;
                    }, index + 1);
                }
            } else {
                base.view_LoadActivated (sender, type, index);
            }
        }

        #endregion

        #region Loading

        /// <summary>
        /// The parent is read from the cache only. A cached parent is used only if its commented
        /// item is a Source whose DominantColor is already set; otherwise a remote fetch is made
        /// that explicitly asks for that colour.
        /// </summary>
        protected override void Load ()
        {
            Session.ObjectModels.Get<Comment> (Key, c => {
                if (!Disposed && c != null && c.CommentedItem != null
                    && c.CommentedItem is Data.Source
                    && (c.CommentedItem as Data.Source).DominantColor != null) {
                    SetParentCommentOnView (c);
                } else {
                    // A cache miss, a commented item that is not a Source, or a missing colour all
                    // lead here.
                    GetRemoteParentComment ();
                }
            }, Local.ObjectModelLoadBehavior.CacheOnly);

            // The first page (start 0) is requested with a no-op callback. The returned model is
            // what gets displayed: through SetList right away, and through its Loaded event if it
            // is still loading.
            var newList = Load ((callback) => { });

            SetList (newList);
        }

        /// <summary>
        /// Builds a typed key and the usual comment extras, plus one entry asking for the commented
        /// item's Track.dominantColor, so the parent arrives with the colour the cache path
        /// required.
        /// </summary>
        private void GetRemoteParentComment ()
        {
            var key = new TypedObjectKey {
                Key = Key,
                Type = (Data.ObjectType)"sc",
            };

            var extras = GetCommentExtras ();
            var dominant_color = new JsonObject {{"field", "commentedItem"}, {"extras", "Track.dominantColor"}};
            extras.Add (dominant_color);

            Session.ObjectModels.GetWithExtras<Comment> (key, extras, c => {
                if (!Disposed) {
                    SetParentCommentOnView (c);
                }
            });
        }

        #region Loading Comments

        /// <summary>
        /// Requests one page of up to ten replies starting at index, together with the parent's
        /// commenter. Each reply gets the same extras as a liked comment. The model is returned at
        /// once, and the callback later receives a SelbevioResult wrapping the response.
        /// </summary>
        private Data.Models.ListModel<Comment> Load (Net.SelbevioResultCallback <Data.Models.ListModel<Comment>> callback, int index = 0)
        {
            var range = new JsonObject {
                {"field", "comments"},
                {"start", index},
                {"count", 10},
                {"extras", GetCommentExtras ()},
            };

            var extras = new JsonArray{"commenter", range};

            // A null response leaves Result null, and the callback is invoked either way.
            return SelbevioServices.WebService.GetSortedComments (Key, extras, response => {
                var result = new Net.SelbevioResult<Data.Models.ListModel<Comment>> ();

                if (response != null) {
                    result.Result = response.Result;
                }

                callback.Invoke (result);
            });
        }

        /// <summary>
        /// Runs when a pending list finishes loading. SetList now sees the list as loaded, so it
        /// becomes CommentsList and its rows are shown; afterwards the pending reference is
        /// cleared.
        /// </summary>
        private void OnCommentsListLoaded (object sender, Data.Models.ModelLoadedEventArgs args)
        {
            if (Disposed)
                return;

            SetList (LoadingList);

            if (LoadingList != null) {
                LoadingList.Loaded -= OnCommentsListLoaded;
            }

            LoadingList = null;
        }

        #endregion

        #endregion

        #region List management

        /// <summary>
        /// A null comment clears ParentComment but leaves the previously shown parent row and like
        /// text on the view.
        /// </summary>
        private void SetParentComment (Comment parentComment)
        {
            ParentComment = parentComment;

            if (ParentComment != null) {
                var item = CommentListItem.FromComment (ParentComment);
                View.SetParentListItem (item);

                View.SetLikeDescription (GetLikeDescription (ParentComment));
            }
        }

        /// <summary>
        /// The order of steps matters. The old pending subscription is dropped first, then an
        /// unloaded list is subscribed, and only a loaded list replaces CommentsList and the rows.
        /// A null list shows the error state and keeps the current rows.
        /// </summary>
        private void SetList (Data.Models.ListModel<Comment> commentsList)
        {
            if (LoadingList != null) {
                LoadingList.Loaded -= OnCommentsListLoaded;
            }

            if (commentsList != null && !commentsList.IsLoaded) {
                LoadingList = commentsList;
                LoadingList.Loaded += OnCommentsListLoaded;
            }

            var state = GetState (commentsList);
            View.State = state;

            if (commentsList != null && commentsList.IsLoaded) {
                CommentsList = commentsList;
                var items = FromListModel (CommentsList);
                View.SetListItems (items);
            }
        }

        /// <summary>
        /// Appends the new page to both the model and the view. Only the added comments are
        /// converted, so existing rows stay as they are and both lists stay in the same order.
        /// </summary>
        private void AddRangeToList (Data.Models.ListModel<Comment> addedCommentsListModel)
        {
            if (CommentsList == null) {
                CommentsList = new Data.Models.ListModel<Comment> ();
            }

            CommentsList.AddRange (addedCommentsListModel);
            var items = FromListModel (addedCommentsListModel);
            View.AddRangeToList (items);
        }

        /// <summary>
        /// A null model yields an empty list.
        /// </summary>
        private IList<CommentListItem> FromListModel (Data.Models.ListModel<Comment> listComments)
        {
            var list = new List<CommentListItem>();

            if (listComments != null) {
                foreach (var comment in listComments) {
                    var item = CommentListItem.FromComment (comment);
                    list.Add (item);
                }
            }

            return list;
        }

        #endregion

        #region View events

        /// <summary>
        /// The argument value is the row index. An index at or past the end of CommentsList is
        /// ignored.
        /// </summary>
        private void view_UserActivated (object sender, global::Util.EventArgs<int> args)
        {
            var index = args.Value;

            if (CommentsList != null && CommentsList.Count > index) {
                var comment = CommentsList[index];
                NavigateToCommenter (comment);
            }
        }

        private void view_ParentCommentUserActivated (object sender, EventArgs args)
        {
            NavigateToCommenter (ParentComment);
        }

        /// <summary>
        /// Shared by parent and reply taps. It does nothing when the comment or its commenter is
        /// missing.
        /// </summary>
        private void NavigateToCommenter (Comment comment)
        {
            if (comment != null) {
                var commenter = comment.Commenter;
                if (commenter != null) {
                    NavigationManager.Navigate (commenter);
                }
            }
        }

        /// <summary>
        /// A null list gives Error. A loaded list gives Error if it has errors and Loaded if it
        /// does not. Anything not yet loaded gives Loading.
        /// </summary>
        private ListViewState GetState (Data.Models.ListModel<Comment> list)
        {
            if (list == null) {
                return ListViewState.Error;
            } else if (list.IsLoaded) {
                if (list.HasErrors) {
                    return ListViewState.Error;
                } else {
                    return ListViewState.Loaded;
                }
            } else {
                return ListViewState.Loading;
            }
        }

        private void view_ParentCommentTrackActivated (object sender, EventArgs args)
        {
            NavigateToTrack (ParentComment);
        }

        /// <summary>
        /// Navigates only when the commented item is a Track; a comment on any other kind of source
        /// is ignored.
        /// </summary>
        private void NavigateToTrack (Comment comment)
        {
            if (comment != null) {
                var track = comment.CommentedItem as Data.Track;
                if (track != null) {
                    NavigationManager.Navigate (track);
                }
            }
        }

        /// <summary>
        /// Works as a toggle: a liked parent is unliked, otherwise it is liked. The server's
        /// returned comment supplies Liked, Likes and LikeCount. These are copied onto the existing
        /// ParentComment before the parent row and like text are redrawn.
        /// </summary>
        private void view_ParentCommentLikeActivated (object sender, EventArgs args)
        {
            if (ParentComment != null) {
                Action<Comment> setLikeAndCount = c => {
                    // ParentComment is read again when the response arrives, so the copied values
                    // land on whichever parent is current at that moment.
                    if (ParentComment != null && c != null) {
                        ParentComment.Liked = c.Liked;
                        ParentComment.Likes = c.Likes;
                        ParentComment.LikeCount = c.LikeCount;

                        View.SetParentListItem (CommentListItem.FromComment (ParentComment));

                        View.SetLikeDescription (GetLikeDescription (ParentComment));
                    }
                };

                if (ParentComment.Liked) {
                    UnlikeComment (ParentComment.ObjectKey, setLikeAndCount);
                } else {
                    LikeComment (ParentComment.ObjectKey, setLikeAndCount);
                }
            }
        }

        /// <summary>
        /// The same toggle for a reply row. The response updates the comment at the same index in
        /// CommentsList.
        /// </summary>
        private void view_LikeActivated (object sender, global::Util.EventArgs<int> args)
        {
            int index = args.Value;

            if (CommentsList != null && CommentsList.Count > index) {
                var comment = CommentsList[index];

                if (comment != null) {
                    Action<Comment> setLikeAndCount = tempComment => {
                        // The bounds are checked again at response time because CommentsList may
                        // have been replaced or extended while the request ran.
                        if (CommentsList != null && CommentsList.Count > index && tempComment != null) {
                            var c = CommentsList[index];
                            c.Liked = tempComment.Liked;
                            c.Likes = tempComment.Likes;
                            c.LikeCount = tempComment.LikeCount;
                            CommentsList[index] = c;
                        }
                    };

                    if (comment.Liked) {
                        UnlikeComment (comment.ObjectKey, setLikeAndCount);
                    } else {
                        LikeComment (comment.ObjectKey, setLikeAndCount);
                    }
                }
            }
        }

        /// <summary>
        /// Opens the like list for the reply at the given row; indexes past the end are ignored.
        /// </summary>
        private void view_LikeCountActivated (object sender, global::Util.EventArgs<int> args)
        {
            var index = args.Value;

            if (CommentsList != null && CommentsList.Count > index) {
                var comment = CommentsList[index];
                if (comment != null) {
                    NavigationManager.Navigate (typeof(ICommentLikeListView), comment);
                }
            }
        }

        private void view_ParentCommentLikeListActivated (object sender, EventArgs args)
        {
            NavigationManager.Navigate (typeof(ICommentLikeListView), ParentComment);
        }

        #endregion

        #region Services

        /// <summary>
        /// Both the cached path and the remote path for the parent end here. It stores and displays
        /// the parent, then, when the commented item is a Source, applies its dominant colour and
        /// review subtitle.
        /// </summary>
        private void SetParentCommentOnView (Comment comment)
        {
            if (Disposed || View == null) {
                return;
            }

            SetParentComment (comment);

            if (comment != null && comment.CommentedItem is Data.Source) {
                var source = comment.CommentedItem as Data.Source;
                View.SetDominantColor (source.DominantColor);
                View.SetSubtitle (source.GetReviewSubtitleText ());
            }
        }

        /// <summary>
        /// A failed request, a null result or disposal drops the response silently, so the callback
        /// only ever receives a non-null comment from a successful request. The extras ask for the
        /// like fields that the callbacks copy.
        /// </summary>
        private void LikeComment (ObjectKey key, Action <Comment> callback)
        {
            SelbevioServices.WebService.Like (result => {
                if (Disposed) {
                    return;
                }

                bool good = result != null && result.Success;
                if (good) {
                    var newComment = result.Result;
                    if (newComment != null) {
                        callback.Invoke (newComment);
                    }
                }

            }, key, GetCommentExtras ());
        }

        /// <summary>
        /// Mirrors LikeComment, using the Unlike call instead.
        /// </summary>
        private void UnlikeComment (ObjectKey key, Action <Comment> callback)
        {
            SelbevioServices.WebService.Unlike (result => {
                if (Disposed) {
                    return;
                }

                bool good = result != null && result.Success;
                if (good) {
                    var newComment = result.Result;
                    if (newComment != null) {
                        callback.Invoke (newComment);
                    }
                }

            }, key, GetCommentExtras ());
        }

        /// <summary>
        /// Asks for the first LIKE_COUNT likers plus commenter, liked and isReply. A new array is
        /// built on each call because callers such as GetRemoteParentComment add entries to it.
        /// GetLikeDescription reads at most Likes[0] and Likes[1].
        /// </summary>
        private JsonArray GetCommentExtras ()
        {
            JsonArray extras;

            var likes = new JsonObject {{"field", "likes"}, {"start", 0}, {"count", LIKE_COUNT}};
            extras = new JsonArray {likes, "commenter", "liked", "isReply"};

            return extras;
        }

        /// <summary>
        /// Builds the like summary from LikeCount and the fetched likers. userLikes counts likers
        /// who are the current user or have CanUnfollow set. When there are none, it gives a plain
        /// count, e.g. LikeCount 5 gives "5 people like this."
        /// </summary>
        private string GetLikeDescription (Comment comment)
        {
            // A null comment, missing likers or a zero count all give an empty string.
            if (comment == null || (comment != null && (comment.Likes == null || comment.LikeCount == 0))) {
                return string.Empty;
            }

            int likeCount = comment.LikeCount;
            var userLikes = ( from u in comment.Likes
                              where u != null && (u.CanUnfollow || Session.CurrentUser.ObjectKey == u.ObjectKey)
                              select u).ToArray ().Count ();
            // Example: LikeCount 7 with two counted likers gives otherLikerCount 5.
            int otherLikerCount = likeCount - userLikes;

            if (userLikes == 0) {
                return Catalog.Format (Catalog.GetPluralString (
                                                   "{0} person likes this.", "{0} people like this.", comment.LikeCount,
                        "{0} is the number of people"),
                    likeCount.GetFormattedNumber ());
            }

            // From here on at least one counted liker exists, and Likes[0] is named first.
            // first_name_me switches the wording to "You".
            var firstFriend = comment.Likes [0];
            if (firstFriend == null) {
                return string.Empty;
            }

            bool first_name_me = firstFriend.ObjectKey == Session.CurrentUser.ObjectKey;
            // With one counted liker, a count of 1 names that liker alone. Otherwise, e.g. a count
            // of 4 with you first, it gives "You and 3 others like this."
            if (userLikes == 1) {
                if (likeCount == 1) {
                    if (first_name_me) {
                        return Catalog.GetString ("You like this.");
                    } else {
                        return Catalog.Format (Catalog.GetString ("{0} likes this.", "{0} is the name of a user"),
                        firstFriend.Name);
                    }
                }

                if (first_name_me) {
                    return Catalog.Format (Catalog.GetPluralString (
                        "You and 1 other like this.", "You and {0} others like this.", otherLikerCount,
                        "{0} is the number of people"), otherLikerCount.GetFormattedNumber ());
                } else {
                    return Catalog.Format (Catalog.GetPluralString (
                        "{0} and 1 other like this.", "{0} and {1} others like this.", otherLikerCount,
                        "{0} is the name of a user, {1} is the number of people"),
                    firstFriend.Name, otherLikerCount);
                }
            }

            // With two or more counted likers, a count of exactly 2 names both. Above 2, e.g. a
            // count of 6 with two counted likers, you-first gives "You, second liker's name and 4
            // others"; otherwise it gives the first name "and 5 others".
            var secondFriend = comment.Likes [1];
            if (secondFriend == null) {
                return string.Empty;
            }

            if (likeCount == 2) {
                if (first_name_me) {
                    return Catalog.Format (Catalog.GetString (
                        "You and {0} like this.", "{0} is the name of a user"),
                        secondFriend.Name);
                } else {
                    return Catalog.Format (Catalog.GetString (
                        "{0} and {1} like this.", "{0} is the name of a user, {1} is the name of the second user"),
                    firstFriend.Name, secondFriend.Name);
                }
            } else {
                if (first_name_me) {
                    return Catalog.Format (Catalog.GetPluralString (
                        "You, {0} and 1 other like this.", "You, {0} and {1} others like this.", otherLikerCount,
                        "{0} is the name of a user, {1} is the number of people"),
                    secondFriend.Name, otherLikerCount.GetFormattedNumber ());
                } else {
                    return Catalog.Format (Catalog.GetString (
                        "{0} and {1} others like this.", "{0} is the name of a user, {1} is the number of people"),
                        firstFriend.Name, (likeCount - 1).GetFormattedNumber ());
                }
            }

        }

        #endregion
        /// <summary>
        /// The number of likers requested per comment in GetCommentExtras.
        /// </summary>
        private static int LIKE_COUNT = 2;
    }
}
