/*
 * Defines the row view for a suggested user. It is a circle list item with white primary and
 * secondary text at suggested-user text sizes, a suggested-user background, and a badge that shows
 * a checkmark on a blue circle while the user is followed.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;

using Syroza.Selbevio.UI;

namespace Selbevio.Android.UI
{
	public class SuggestedUserListItemView : CircleListItemView
	{
		public SuggestedUserListItemView (Context context, global::Android.Views.View.IOnClickListener activated_listener, global::Android.Views.View.IOnClickListener action_activated_listener) : base (context, activated_listener, action_activated_listener) {
			this.SetPrimaryTextColor (base.Context.Resources.GetColor (Resource.Color.selbevio_white));
			this.SetSecondaryTextColor (base.Context.Resources.GetColor (Resource.Color.selbevio_white));

			// GetDimensionPixelSize already converts the dimension to pixels, so the size is
			// applied in Px units to avoid scaling it a second time.
			primary_textview.SetTextSize (global::Android.Util.ComplexUnitType.Px, 
				(float) this.Resources.GetDimensionPixelSize (Resource.Dimension.suggested_user_primary_text_size));
			secondary_textview.SetTextSize (global::Android.Util.ComplexUnitType.Px,
				(float) this.Resources.GetDimensionPixelSize (Resource.Dimension.suggested_user_secondary_text_size));
		}

		public void SetFollowing (bool following)
		{
			// Only Following and None are ever used, so the badge is either shown or hidden.
			SetBadgeIcon (following ? SourceBadgeState.Following : SourceBadgeState.None);
		}

		protected override CircleDrawable GetBadgeDrawable ()
		{
			// A checkmark bitmap is drawn on a blue circle sized by a dimension resource; the last
			// argument is passed as 0.
			return new CircleDrawable (BitmapFactory.DecodeResource (this.Resources, Resource.Drawable.checkmark_white),
				this.Resources.GetColor (Resource.Color.selbevio_blue), 
				this.Resources.GetDimensionPixelSize (Resource.Dimension.select_playlist_checkmark_btn_size), 
				0);
		}

		protected override int BackgroundResourceId
		{
			get { return Resource.Drawable.clickable_display_area_suggested_user; }
		}
	}
}
