/*
 * Extends the single spotlight story card with a subtitle and a follow/unfollow attribution line
 * with an icon. The constructor wires the base class's header icon and comment attribution to
 * handlers that raise AvatarClicked and FollowActionActivated. SetItem restyles the card after the
 * base has populated it, then renders the current follow flag. A follow tap raises the event first
 * and then flips IsFollowing locally and redraws, so listeners see the state from before the tap.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

using System;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;

using Hyena;

namespace Selbevio.Android.UI {
    /// <summary>
    /// View for a spotlight story
    /// </summary>
    public class SpotlightBrandedStory : SpotlightSingletStory {
        /// <summary>
        /// EventHandler to fire when the avatar icon is activated
        /// </summary>
        public EventHandler<SpotlightListItemEventArgs> AvatarClicked;

        /// <summary>
        /// EventHandler to fire when the follow attribution text is activated
        /// </summary>
        public EventHandler<SpotlightContentEventArgs> FollowActionActivated;

        public SpotlightBrandedStory (Context context, System.Action<object, int, int, SpotlightContentItem> itemActivated,
                System.Action<object, int, int, SpotlightContentItem, object> itemActionActivated, int position): base (context, itemActivated, itemActionActivated, position) {
            header_icon.Click += OnAvatarClicked;
            comment_attribution.Click += OnFollowActionActivated;
        }

        public override void SetItem (SpotlightListItem item) {
            base.SetItem (item);

            // TextSize uses scaled pixels: 20 for the comment text and 10 for the subtitle.
            comment_text.TextSize = 20;

            header_subtitle.Visibility = ViewStates.Visible;
            header_subtitle.SetTextColor (Color.White);
            header_subtitle.Text = item.SecondaryText;
            header_subtitle.TextSize = 10;

            // Without a content item, the attribution keeps whatever the base class left there.
            if (null != content_item) {
                SetFollowState (content_item.IsFollowing);
            }
        }

        /// <summary>
        /// Virtual so subclasses can change the icon. Following shows a check on teal and not
        /// following shows a plus on red; the final CircleDrawable argument also differs (0 versus
        /// 5).
        /// </summary>
        protected virtual CircleDrawable GetFollowDrawable (bool following) {
            if (following) {
                return new CircleDrawable (BitmapFactory.DecodeResource (Resources, Resource.Drawable.icon_check),
                    Resources.GetColor (Resource.Color.teal), Resources.GetDimensionPixelSize (Resource.Dimension.medium_icon), 0);
            } else {
                return new CircleDrawable (BitmapFactory.DecodeResource (Resources, Resource.Drawable.icon_plus),
                    Resources.GetColor (Resource.Color.red), Resources.GetDimensionPixelSize (Resource.Dimension.medium_icon), 5);
            }
        }

        private void SetFollowState (bool following) {
            // The text is the resource prefix, a space and content_item.Primary; for example,
            // prefix "X" with Primary "Y" gives "X Y".
            comment_attribution.Text = following ?
                string.Format (Resources.GetString (Resource.String.attrib_user_following) + " {0}", content_item.Primary) :
                string.Format (Resources.GetString (Resource.String.attrib_user_to_follow) + " {0}", content_item.Primary);
            comment_attribution.Visibility = ViewStates.Visible;
            // Wrap-content parameters replace whatever the layout set, so the attribution is only
            // as wide as its text and icon.
            comment_attribution.LayoutParameters = new LinearLayout.LayoutParams (LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent);
            // The icon goes on the left side, with small_padding between it and the text.
            comment_attribution.SetCompoundDrawablesWithIntrinsicBounds (GetFollowDrawable (following), null, null, null);
            comment_attribution.CompoundDrawablePadding = (int)Resources.GetDimension (Resource.Dimension.small_padding);
        }

        private void OnAvatarClicked (object sender, EventArgs args) {
            // Copying the delegate to a local before the null check keeps an unsubscribe on
            // another thread from nulling it between the check and the call.
            EventHandler<SpotlightListItemEventArgs> to_call = AvatarClicked;

            if (to_call != null) {
                to_call (this, new SpotlightListItemEventArgs (list_item));
            }
        }

        private void OnFollowActionActivated (object sender, EventArgs args) {
            System.EventHandler<SpotlightContentEventArgs> to_call = FollowActionActivated;

            if (to_call != null) {
                // The event carries the fixed string "branded_recommendation" and this card's
                // position.
                to_call (this, new SpotlightContentEventArgs (content_item, "branded_recommendation", card_position));
            }

            // The flip happens whether or not any handler is attached, and nothing here reverts
            // it.
            content_item.IsFollowing = !content_item.IsFollowing;
            SetFollowState (content_item.IsFollowing);
        }
    }
}
