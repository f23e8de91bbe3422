/*
 * Binds Comment models to CommentCellView rows. Each row gets the commenter, the message, a
 * relative time since the last edit, the commented item when it is a Track, and a reply count.
 */
using Android.Content;
using Android.Views;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Localization;

using System;
using System.Globalization;

namespace Selbevio.Android.UI.Adapters
{
    public class CommentListAdapter : ModelListAdapter<Comment, CommentCellView>
    {
        public CommentListAdapter (Context context, ListModel<Comment> comments)
            : base (context, comments)
        {}

        protected override CommentCellView CreateView (int position, View.IOnClickListener activated_listener, View.IOnClickListener action_activated_listener)
        {
            return new CommentCellView (this.Context, activated_listener, action_activated_listener);
        }

        protected override void PopulateView (Comment model, CommentCellView view)
        {
            view.SetCommenter (model.Commenter);
            view.SetCommentMessage (model.CommentMessage);
            // The span runs from DateLastEdited to the current UTC time, and GetWhenString turns
            // it into text.
            view.SetCommentDate (SelbevioCatalog.GetWhenString (DateTime.UtcNow - model.DateLastEdited));

            // A commented item that is not a Track becomes null, which hides the track row.
            var track = model.CommentedItem as Track;

            view.SetCommentedTrack (track);

            // Zero or fewer replies give an empty string, which hides the count. For example, 1234
            // becomes 1,234 under an en-US culture.
            var replyCount = model.ReplyCount > 0 ? model.ReplyCount.ToString ("N0", CultureInfo.CurrentCulture.NumberFormat) : string.Empty;
            view.SetLikeReplyCount (replyCount);
        }
    }
}
