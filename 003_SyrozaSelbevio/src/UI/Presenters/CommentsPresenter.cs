/*
 * Shows a paged list of the comments on the object named by Key, with a header built from that
 * object and the signed-in user's image. The view reports row taps on a track, user or like button
 * as plain indexes, so CommentList mirrors the base list through the SetList, AddRangeToList and
 * UpdateList overrides to turn an index back into a comment. Liking or unliking sends a request
 * and, on success, puts the returned comment into CommentList at the same index. Handlers on the
 * view and on the current user are attached in the constructor and detached in Dispose. A change
 * to the user's ReviewCount reloads everything.
 */
using System;
using System.Collections.Generic;
using Hyena;
using Vernacular;

namespace Syroza.Selbevio.UI.Presenters
{
    public class CommentsPresenter : ListModelPresenter<Data.Comment, Views.ICommentsView>
    {
        private const string TAG = "CommentsPresenter";
        /// <summary>
        /// Number of likes requested with each comment, starting from the first like.
        /// </summary>
        private static int LIKE_COUNT = 2;


        public CommentsPresenter(Views.ICommentsView view, Syroza.Data.ObjectKey key) : base(view, false)
        {
            Key = key;
            CommentList = new List<Data.Comment>();
            view.SetTitle(Catalog.GetString("Comments"));
            view.WriteReviewActivated += view_WriteReviewActivated;
            view.TrackActivated += view_TrackActivated;
            view.UserActivated += view_UserActivated;
            view.LikeActivated += view_LikeActivated;
            // The handler is attached only if a user is signed in at construction; Dispose checks
            // for a user again before detaching it.
            if (Session.CurrentUser != null)
            {
                Session.CurrentUser.PropertyChanged += OnCurrentUserPropertyChanged;
            }
            // This calls the override below, so the list, the header source and the user image all
            // start loading.
            Load();
        }

        #region properties

        private Syroza.Data.ObjectKey Key { get; set; }
        private Data.Source CommentedSource { get; set; }
        private List<Data.Comment> CommentList { get; set; }
        /// <summary>
        /// Opening a comment thread needs a signed-in user with this flag set; otherwise tapping a
        /// comment does nothing.
        /// </summary>
        private bool HasCommentThreads
        {
            get { return Session.CurrentUser != null && Session.CurrentUser.HasCommentThreads; }
        }
        
#endregion
        
        #region base overrides

        protected override bool SupportsScrollLoad
        {
            get { return true; }
        }

        protected override bool SupportsDragLoad
        {
            get { return true; }
        }
        
        /// <summary>
        /// Asks for 10 comments starting at index, each with the fields from GetCommentExtras;
        /// index 10 asks for comments 10 through 19. A successful response has its Result wrapped
        /// in a new result object for the callback, and a failed or missing response reaches the
        /// callback as null.
        /// </summary>
        protected override Data.Models.ListModel<Data.Comment> Load(Net.SelbevioResultCallback<Data.Models.ListModel<Data.Comment>> callback,
                 int index = 0,
                 bool useCache = false)
        {
            var start = new Hyena.Json.JsonObject {
                { "field", "comments" },
                { "start", index },
                { "count", 10 },
                { "extras", GetCommentExtras() }
            };
            var extras = new Hyena.Json.JsonArray {
                start
            };
            return SelbevioServices.WebService.GetSortedComments(Key, extras, response =>
            {
                // Responses that arrive after disposal are dropped, and the callback is not
                // called.
                if (Disposed)
                {
                    return;
                }
                if (response != null && response.Success)
                {
                    Net.SelbevioResult<Data.Models.ListModel<Data.Comment>> result = 
                        new Net.SelbevioResult<Data.Models.ListModel<Data.Comment>> { Result = response.Result };
                    callback(result);
                }
                else if (callback != null)
                {
                    callback(null);
                }
            });
        }

        /// <summary>
        /// The base load fetches the list. The source is fetched on its own path, preferring the
        /// cache, for the header color and subtitle and for CommentedSource, which writing a review
        /// needs. The user image is set right away.
        /// </summary>
        protected override void Load()
        {
            base.Load();
            Session.ObjectModels.Get<Data.Source>(Key, source =>
            {
                // A missing or failed source leaves the header and CommentedSource as they were,
                // so write-review stays inert until a good source arrives.
                if (!Disposed && source != null && !source.HasErrors)
                {
                    CommentedSource = source;
                    View.SetDominantColor(source.DominantColor);
                    View.SetSubtitle(source.GetReviewSubtitleText());
                }
            }, Local.ObjectModelLoadBehavior.PreferCache);
            SetUserImageUri();
        }

        /// <summary>
        /// Replaces the mirror's contents so its order matches the rows the view shows.
        /// </summary>
        protected override void SetList(Data.Models.ListModel<Data.Comment> list, Data.Source headerSource)
        {
            base.SetList(list, headerSource);
            this.CommentList.Clear();
            this.CommentList.AddRange(list);
        }

        /// <summary>
        /// Appends a scrolled-in page, keeping row indexes and mirror indexes aligned.
        /// </summary>
        protected override void AddRangeToList(Data.Models.ListModel<Data.Comment> list)
        {
            base.AddRangeToList(list);
            CommentList.AddRange(list);
        }

        /// <summary>
        /// Replaces the mirror's contents with the updated list.
        /// </summary>
        protected override void UpdateList(Data.Models.ListModel<Data.Comment> list)
        {
            base.UpdateList(list);
            this.CommentList.Clear();
            this.CommentList.AddRange(list);
        }
        
        public override void Dispose()
        {
            View.WriteReviewActivated -= view_WriteReviewActivated;
            View.TrackActivated -= view_TrackActivated;
            View.UserActivated -= view_UserActivated;
            View.LikeActivated -= view_LikeActivated;
            if (Session.CurrentUser != null)
            {
                Session.CurrentUser.PropertyChanged -= OnCurrentUserPropertyChanged;
            }
            base.Dispose();
        }

        /// <summary>
        /// The thread view gets the comment's key as a string extra.
        /// </summary>
        protected override void view_ItemActivated(object sender, int index, int section, Data.Comment item)
        {
            if (HasCommentThreads && item != null)
            {
                NavigationManager.Navigate(typeof(Views.ICommentThreadView), new Dictionary<string, string>
                {
                    { NavigationManager.EXTRAS_KEY , (string)item.ObjectKey }
                });
            }
        }

        protected override void view_ItemActionActivated(object sender, int index, int section, Data.Comment item, object userData)
        { }

#endregion

        #region event handlers

        /// <summary>
        /// Only a change to ReviewCount triggers a reload; other property changes are ignored.
        /// </summary>
        private void OnCurrentUserPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            if (args.PropertyName == "ReviewCount")
            {
                Load();
            }
        }

        /// <summary>
        /// With no signed-in user the view is given a null image.
        /// </summary>
        private void SetUserImageUri()
        {
            Uri userImage = Session.CurrentUser == null ? null : Session.CurrentUser.BigIcon;
            View.SetUserImageUri(userImage);
        }

        private void view_WriteReviewActivated(object sender, EventArgs e)
        {
            if (CommentedSource != null)
            {
                // The writer view gets the source's root key, not the Key this list was loaded
                // with.
                var key = CommentedSource.RootObjectKey;
                NavigationManager.Navigate(typeof(Views.ICommentWriterView), new Dictionary<string, string>
                {
                    { NavigationManager.EXTRAS_KEY, (string)key }
                });
            }
        }

        private void view_TrackActivated(object sender, global::Util.EventArgs<System.Int32> args)
        {
            var index = args.Value;
            // An index at or beyond Count is ignored; with 5 comments, index 5 does nothing.
            if (CommentList != null && CommentList.Count > index)
            {
                var item = CommentList[index];
                // Only comments whose commented item is a Track lead anywhere.
                if (item != null && item.CommentedItem != null && item.CommentedItem is Data.Track)
                {
                    NavigationManager.Navigate(item.CommentedItem, null);
                }
            }
        }

        private void view_UserActivated(object sender, global::Util.EventArgs<System.Int32> args)
        {
            var index = args.Value;
            if (CommentList != null && CommentList.Count > index)
            {
                var item = CommentList[index];
                if (item != null && item.Commenter != null)
                {
                    NavigationManager.Navigate(item.Commenter, null);
                }
            }
        }

        private void view_LikeActivated(object sender, global::Util.EventArgs<System.Int32> args)
        {
            var index = args.Value;
            if (CommentList != null && CommentList.Count > index)
            {
                var item = CommentList[index];
                // The comment's current Liked flag decides whether the tap likes or unlikes it.
                if (item != null)
                {
                    if (item.Liked)
                    {
                        UnlikeComment(item.ObjectKey, index);
                    }
                    else
                    {
                        LikeComment(item.ObjectKey, index);
                    }
                }
            }
        }

        /// <summary>
        /// The request carries the same extras as the list load, so the returned comment has the
        /// same fields, with its liked flag and first likes as they stand after the change. On
        /// success it replaces the entry at index in CommentList, where later taps on that row will
        /// read it.
        /// </summary>
        private void LikeComment(Syroza.Data.ObjectKey key, int index)
        {
            SelbevioServices.WebService.Like<Data.Comment>(result =>
            {
                if (Disposed)
                {
                    return;
                }
                bool ok = result != null && result.Success;
                if (ok)
                {
                    var comment = result.Result;
                    // The list may have been cleared or reloaded while the request was pending; if
                    // it is now shorter than index, the returned comment is dropped.
                    if (comment != null && CommentList != null && this.CommentList.Count > index)
                    {
                        this.CommentList[index] = comment;
                    }
                }
                else 
                {
                    // A failure only logs the key; the list stays as it was and nothing is
                    // retried.
                    Hyena.Log.Error(TAG, "Like comment failed: {0}", key);
                }
            }, key, GetCommentExtras());
        }

        /// <summary>
        /// Mirrors LikeComment, using the unlike request.
        /// </summary>
        private void UnlikeComment(Syroza.Data.ObjectKey key, int index)
        {
            SelbevioServices.WebService.Unlike<Data.Comment>(result =>
            {
                if (Disposed)
                {
                    return;
                }
                bool ok = result != null && result.Success;
                if (ok)
                {
                    var comment = result.Result;
                    if (comment != null && CommentList != null && this.CommentList.Count > index)
                    {
                        this.CommentList[index] = comment;
                    }
                }
                else 
                {
                    Hyena.Log.Error(TAG, "Unlike comment failed: {0}", key);
                }
            }, key, GetCommentExtras());
        }

        /// <summary>
        /// Nested comments are asked for with count 0, so no replies come back. Likes are asked for
        /// from 0 up to LIKE_COUNT, and the plain names request the commenter, the commented item,
        /// the liked flag and the reply flag. The list load and both like calls share this array,
        /// so every comment they return has the same shape.
        /// </summary>
        private Hyena.Json.JsonArray GetCommentExtras()
        {
            var extras = new Hyena.Json.JsonArray {
                new Hyena.Json.JsonObject {
                    { "field", "comments" },
                    { "count", 0 }
                },
                new Hyena.Json.JsonObject {
                    { "field", "likes" },
                    { "start", 0 },
                    { "count", LIKE_COUNT }
                },
                "commenter",
                "commentedItem",
                "liked",
                "isReply"
            };
            return extras;
        }

#endregion
    }
}
