/*
 * Shows the users who liked one comment. The constructor sets the header title and then asks the
 * session's object store for the comment by key, preferring the cache. Only when that lookup
 * succeeds does it store the comment, set the subtitle and start the list load. Load(callback,
 * index, useCache) reads comment.ObjectKey, so paging depends on that field having been filled
 * first.
 */
using Vernacular;

namespace Syroza.Selbevio.UI.Presenters
{
    public class CommentLikeListPresenter : ListModelPresenter<Data.User, Views.ICommentLikeListView>
    {
        private Data.Comment comment;

        public CommentLikeListPresenter(string commentKey, Views.ICommentLikeListView view) : base(view, false)
        {
            view.HeaderView.Title = Catalog.GetString("Likes");
            Session.ObjectModels.Get<Data.Comment>(new Syroza.Data.ObjectKey(commentKey), result =>
            {
                // If the presenter was disposed before the lookup returned, or no comment came
                // back, nothing is loaded and the list and subtitle stay empty.
                if (Disposed || result == null)
                {
                    return;
                }
                comment = result;
                view.HeaderView.Subtitle = Localization.SelbevioCatalog.GetLikeListTitle(comment.Commenter.Name, comment.IsReply);
                Load();
            }, Local.ObjectModelLoadBehavior.PreferCache);
        }

        protected override Data.Models.ListModel<Data.User> Load(
            Net.SelbevioResultCallback<Data.Models.ListModel<Data.User>> callback,
            int index = 0,
            bool useCache = false)
        {
            // Fixed page size: a load at index 40 asks for likes 40 through 59.
            int count = 20;
            var extras = new Hyena.Json.JsonArray {
                new Hyena.Json.JsonObject {
                    { "field", "likes" },
                    { "start", index },
                    { "count", count }
                }
            };
            return SelbevioServices.WebService.GetCommentLikes(comment.ObjectKey, extras, callback);
        }

        protected override void view_ItemActivated(object sender, int index, int section, Data.User item)
        {
            NavigationManager.Navigate(typeof(Views.IUserView), item);
        }

        /// <summary>
        /// Item actions are ignored; only a plain tap, which opens the user's view, does anything.
        /// </summary>
        protected override void view_ItemActionActivated(object sender, int index, int section, Data.User item, object userData)
        { }

        protected override bool SupportsScrollLoad
        {
            get { return true; }
        }
    }
}
