/*
 * A comment row inflated from the comment_cell layout, showing the commenter's icon and name, the
 * message, a date string, an optional commented track and a reply count. SetupResources runs in
 * the constructor before anything else, because every setter and both custom events use the views
 * it finds. Tapping the user icon navigates to the commenter stored by SetCommenter(User). The
 * event accessors let callers attach more handlers to the icon, name or track row. Adapters call
 * the setters on each bind, so each setter overwrites or hides what an earlier bind left.
 */
using Android.Content;
using Android.Views;
using Android.Widget;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Views;

using Selbevio.Android.UI.Adapters;

using System;

namespace Selbevio.Android.UI
{
    public class CommentCellView : LayoutView
    {
        /// <summary>
        /// The row click listener is set only when one is given; action_activated_listener is
        /// accepted but not attached to anything.
        /// </summary>
        public CommentCellView(Context context, IOnClickListener activated_listener = null, IOnClickListener action_activated_listener = null)
            : base(context)
        {
            SetupResources(context);

            if (activated_listener != null) {
                this.SetOnClickListener (activated_listener);
            }
            if (action_activated_listener != null) {
            }
        }

        /// <summary>
        /// One subscription attaches the same handler to both the icon and the name, so either tap
        /// raises it. Removing the same delegate detaches it from both.
        /// </summary>
        public event EventHandler CommentUserActivated {
            add {
                this.user_icon_view.Click += value;
                this.user_name_view.Click += value;
            }

            remove {
                this.user_icon_view.Click -= value;
                this.user_name_view.Click -= value;
            }
        }

        public event EventHandler CommentTrackActivated {
            add {
                this.list_item_view.Click += value;
            }

            remove {
                this.list_item_view.Click -= value;
            }
        }

        private void SetupResources(Context context)
        {
            // Inflates with this view as root and attaches the children, so the FindViewById calls
            // below search the inflated layout.
            LayoutInflater.From (context).Inflate (Resource.Layout.comment_cell, this, true);
            this.user_icon_view = FindViewById<CircleAsyncImageView> (Resource.Id.user_icon_view);
            this.user_name_view = FindViewById<TextView> (Resource.Id.user_name_view);
            this.list_item_view = FindViewById<ListItemView> (Resource.Id.list_item_view);
            this.comment_text_view = FindViewById<TextView> (Resource.Id.comment_text_view);
            this.date_text_view = FindViewById<TextView> (Resource.Id.date_text_view);
            this.comment_separator = FindViewById<View> (Resource.Id.comment_separator);
            this.comment_reply_icon = FindViewById<ImageView> (Resource.Id.comment_reply_icon);
            this.comment_reply_count = FindViewById<TextView> (Resource.Id.comment_reply_count);

            // This built-in handler sits beside any added through CommentUserActivated, so a tap
            // on the icon runs both.
            this.user_icon_view.Click += HandleUserIconClicked;
        }

        private void HandleUserIconClicked (object sender, EventArgs e)
        {
            // commenter is set only by SetCommenter(User); the overload taking a name and URI
            // leaves the field as it was.
            if (this.commenter != null) {
                NavigationManager.Navigate (this.commenter);
            }
        }

        public void SetCommenter (User user)
        {
            this.commenter = user;
            // user must not be null. The fallback drawable is shown first, then the icon URI is
            // loaded at icon_size in both dimensions.
            this.user_name_view.Text = user.Name;
            int icon_size = (int)Resources.GetDimension (Resource.Dimension.user_icon_width_height);
            const int FALLBACK_RES_ID = Resource.Drawable.default_user_icon;
            user_icon_view.SetImageResource (FALLBACK_RES_ID);
            this.user_icon_view.LoadUriFromImageStore (user.IconUri, icon_size, icon_size);
        }

        public void SetCommenter (string userName, Uri userIconUri)
        {
            this.user_name_view.Text = userName;
            int icon_size = (int)Resources.GetDimension (Resource.Dimension.user_icon_width_height);
            const int FALLBACK_RES_ID = Resource.Drawable.default_user_icon;
            user_icon_view.SetImageResource (FALLBACK_RES_ID);
            this.user_icon_view.LoadUriFromImageStore (userIconUri, icon_size, icon_size);
        }

        public void SetCommentMessage (string message)
        {
            this.comment_text_view.Text = message;
        }

        public void SetCommentDate (string date)
        {
            this.date_text_view.Text = date;
        }

        public void SetCommentedTrack (Track track)
        {
            // A null track hides the whole track row and skips the text and icon updates. A
            // non-null track makes the row visible again, which matters when rows are reused.
            if (track == null) {
                list_item_view.Visibility = ViewStates.Gone;
                return;
            } else {
                list_item_view.Visibility = ViewStates.Visible;
            }

            list_item_view.SetSource (track);

            this.list_item_view.UpdateIconForModel (track);

            this.list_item_view.SetText (track.GetPrimaryText (), track.GetSecondaryText(), track.GetTertiaryText (true));
        }

        /// <summary>
        /// Fills the track row from raw values with no tertiary text; badgeState is not applied.
        /// </summary>
        public void SetCommentedTrack (Uri trackIconUri, string primaryText, string secondaryText, SourceBadgeState badgeState)
        {
            list_item_view.Visibility = ViewStates.Visible;
            list_item_view.SetImageUri (trackIconUri);
            list_item_view.SetText (primaryText, secondaryText, null);
        }

        public void SetLikeReplyCount (string replyCount)
        {
            // A null or empty count hides the separator, icon and count together;
            // CommentListAdapter passes an empty string for zero replies.
            if (string.IsNullOrEmpty (replyCount)) {
                this.comment_separator.Visibility = ViewStates.Gone;
                this.comment_reply_count.Visibility = ViewStates.Gone;
                this.comment_reply_icon.Visibility = ViewStates.Gone;
            } else {
                this.comment_separator.Visibility = ViewStates.Visible;
                this.comment_reply_count.Visibility = ViewStates.Visible;
                this.comment_reply_icon.Visibility = ViewStates.Visible;
                this.comment_reply_count.Text = replyCount;
            }
        }

        private CircleAsyncImageView user_icon_view;
        private TextView user_name_view;
        private ListItemView list_item_view;
        private TextView comment_text_view;
        private TextView date_text_view;
        private View comment_separator;
        private ImageView comment_reply_icon;
        private TextView comment_reply_count;
        private User commenter;
    }
}
