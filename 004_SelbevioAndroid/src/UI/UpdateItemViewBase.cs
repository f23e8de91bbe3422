/*
 * Builds a feed or notification row: a user icon, an update sentence assembled piece by piece in
 * one SpannableStringBuilder, and a time label. The append methods add plain text or user names,
 * and names become non-underlined clickable spans that open that user's view. Each append writes
 * the whole builder back into the text view. ClearUpdate starts a fresh builder, so a reused row
 * must call it before building a new sentence.
 */
using Android.Content;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Localization;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Views;
using System;

namespace Selbevio.Android.UI
{
    /// <summary>
    /// A view that displays information about what is happening on a user's feed or in a notification
    /// </summary>
    public class UpdateItemViewBase : LayoutView
    {
        AsyncImageView user_icon;
        TextView update_textview;
        /// <summary>
        /// Accumulates the update text across appends until ClearUpdate replaces it.
        /// </summary>
        SpannableStringBuilder update_spannable;
        TextView when_textview;

        public UpdateItemViewBase (Context context, int resource) : base (context, resource)
        {
            user_icon = FindViewById<AsyncImageView> (Resource.Id.user_icon);
            update_textview = FindViewById<TextView> (Resource.Id.update_textview);
            // Needed so taps on the clickable user spans reach them; without a link movement
            // method the spans do not receive clicks.
            update_textview.MovementMethod = LinkMovementMethod.Instance;
            update_spannable = new SpannableStringBuilder ();
            when_textview = FindViewById<TextView> (Resource.Id.when_textview);
        }

        public void SetUser (User user)
        {
            // Replaces the icon's click listener on each call, so the row opens whichever user was
            // set last.
            user_icon.SetOnClickListener (new UserPortraitClickListener (user));
            if (user_icon.Uri != user.IconUri) {
                // Shows the placeholder only when the icon URI changes, so rebinding the same user
                // does not flash the placeholder.
                user_icon.SetImageResource (Resource.Drawable.album_placeholder_track);
            }
            var len = Resources.GetDimensionPixelSize (Resource.Dimension.activity_feed_icon);
            var radius = Resources.GetDimensionPixelSize (Resource.Dimension.activity_feed_corner_radius);
            user_icon.LoadUriFromImageStore (user.IconUri, radius, len);
        }

        public virtual void ClearUpdate ()
        {
            // Disposes the old Java builder; the text view keeps showing the old text until the
            // next append or SetUpdateSpannable call.
            update_spannable.Dispose ();
            update_spannable = new SpannableStringBuilder ();
        }

        /// <summary>
        /// Copies raw into a new spannable and marks the range from start to end as a user link
        /// with the link text style.
        /// </summary>
        protected ISpannable CreateUserLinkSpan (string raw, string userKey, int start, int end)
        {
            var spannable = SpannableFactory.Instance.NewSpannable (raw);
            // Exclusive on both ends, so text added next to the name does not join the link.
            spannable.SetSpan (new UserClickableSpan (userKey), start, end, SpanTypes.ExclusiveExclusive);
            spannable.SetSpan (new TextAppearanceSpan (Context, Resource.Style.user_link_text), start, end, SpanTypes.Composing);
            return spannable;
        }

        #region Maniupulating the update string

        class UserClickableSpan : ClickableSpan
        {
            string user_key;

            public UserClickableSpan (string user_key)
            {
                this.user_key = user_key;
            }

            /// <summary>
            /// Only the key is known here, so the User is built from it alone before navigating.
            /// </summary>
            public override void OnClick (View widget)
            {
                // The string with the full URL has the username. But this is a user key. Look it up.
                var user = new User (new ObjectKey (user_key));
                NavigationManager.Navigate (typeof (IUserView), user);
            }

            public override void UpdateDrawState (TextPaint ds)
            {
                base.UpdateDrawState (ds);
                // Keeps the link color from the text appearance span but drops the default
                // underline.
                ds.UnderlineText = false;
            }
        }

        void AppendToUpdateSpannable (ICharSequence s)
        {
            // Example: appending "Ana" and then "liked" gives "Ana liked".
            if (update_spannable.Length () > 0) // everything but the first name appended should be preceded by a space
                update_spannable.Append (" ");
            update_spannable.Append (s);
        }

        void AppendToUpdateSpannable (string s)
        {
            AppendToUpdateSpannable (new Java.Lang.String (s));
        }

        public void AppendUserToUpdate (User user, bool append_comma = false)
        {
            // The whole name is the link.
            var user_spannable = CreateUserLinkSpan (user.Name, user.ObjectKey.ToString (), 0, user.Name.Length);
            AppendToUpdateSpannable (user_spannable);

            if (append_comma)   // append afterwards in order to make sure the comma is not link colored
                update_spannable.Append (", ");

            update_textview.SetText (update_spannable, TextView.BufferType.Spannable);
        }

        public void AppendStringToUpdate (string s)
        {
            AppendToUpdateSpannable (s);
            update_textview.SetText (update_spannable, TextView.BufferType.Spannable);
        }

        public void AppendStringToUpdateAndLinkifyUser (string s, User user)
        {
            var formatted = Vernacular.Catalog.Format (s, user.Name);
            var start = formatted.IndexOf (user.Name);
            // Links only the first occurrence of the user's name in the formatted text.
            var user_name_spannable = CreateUserLinkSpan (formatted, user.ObjectKey.ToString (), start, start + user.Name.Length);
            AppendToUpdateSpannable (user_name_spannable);
            update_textview.SetText (update_spannable, TextView.BufferType.Spannable);
        }

        public void AppendUsersToUpdate (User[] users)
        {
            // Adds a comma after every user except the last; an empty array appends nothing.
            for (int i = 0; i < users.Length; i++) {
                bool not_last_user = i < users.Length - 1;
                AppendUserToUpdate (users [i], not_last_user);
            }
        }

        public void AppendPossessiveUserToUpdate (User user, string possession)
        {
            possession = Vernacular.Catalog.Format (possession, user.Name);
            var start = possession.IndexOf (user.Name);
            var user_spannable = CreateUserLinkSpan (possession, user.ObjectKey.ToString (), start, start + user.Name.Length);
            // Appended directly, without the leading space that the other append methods add.
            update_spannable.Append (user_spannable);
            update_textview.SetText (update_spannable, TextView.BufferType.Spannable);
        }

        /// <summary>
        /// Shows the given text without changing the builder; the next append shows the builder's
        /// text again.
        /// </summary>
        protected void SetUpdateSpannable (ISpannable spannable)
        {
            update_textview.SetText (spannable, TextView.BufferType.Spannable);
        }

        #endregion

        #region Source viewing

        /// <summary>
        /// Opens the user's view when the portrait is tapped; SetUser creates a new one for each
        /// user.
        /// </summary>
        class UserPortraitClickListener : Java.Lang.Object, View.IOnClickListener
        {
            User user;

            public UserPortraitClickListener (User user)
            {
                this.user = user;
            }

            public void OnClick (View v)
            {
                NavigationManager.Navigate (typeof (IUserView), user);
            }
        }

        #endregion

        #region When

        public void SetWhen (string when)
        {
            when_textview.Text = when;
        }

        #endregion
    }
}
