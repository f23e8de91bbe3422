/*
 * A list row for follow suggestions. It shows a rounded avatar, a social-source badge, primary and
 * secondary text, and a follow badge that toggles between following and not following. The code
 * constructors inflate the given layout, look up the child views, then set padding, background and
 * click listeners. The XML constructors instead inflate the header layout and read a header_view
 * attribute. SetItem fills the row from a SpotlightContentItem. It switches to a promo footer look
 * for the item keyed "footer" and restores the avatar look when a normal item is next bound, with
 * footer_shown carrying that state across recycling.
 */
using System;
using System.Linq;

using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Presenters;

using Android.Content;
using Android.Util;
using Android.Graphics;
using Android.Widget;
using Android.Views;

namespace Selbevio.Android.UI {

	public class SpotlightFollowEducationListItemView : LayoutView, IListViewItem, View.IOnClickListener {
		protected AsyncImageView image_view;
		protected ImageView social_badge;
		protected TextView primary_textview;
		protected TextView secondary_textview;
		protected BadgeImageView badge_view;
		protected View.IOnClickListener action_activated_listener;
		protected bool is_header_view;
		bool footer_shown;

		/// <summary>
		/// Passing false for setBackgroundResource skips the selector background. A row click goes
		/// to activatedListener, while badge clicks and OnClick report to actionActivatedListener.
		/// </summary>
		public SpotlightFollowEducationListItemView (
			Context context, 
			int resource, 
			View.IOnClickListener activatedListener = null, 
			View.IOnClickListener actionActivatedListener = null, 
			bool setBackgroundResource = true
		) : base (context, resource)
		{
			// The children must be looked up before anything below touches badge_view or
			// image_view.
			SetupResources ();
			UpdatePadding ();

			if (setBackgroundResource) {
				this.SetBackgroundResource (BackgroundResourceId);
			}

			if (activatedListener != null) {
				this.SetOnClickListener (activatedListener);
				// The row becomes clickable and focusable only when a click listener is given.
				Clickable = Focusable = true;
			}
			if (actionActivatedListener != null) {
				action_activated_listener = actionActivatedListener;
				if (badge_view != null) {
					badge_view.Focusable = true;
					// The badge flips its own state before notifying the listener.
					// PendingPlaybackDownload becomes Actionable, and any other state becomes
					// PendingPlaybackDownload, which SetBadgeIcon draws as the following check.
					badge_view.Click += (object sender, EventArgs e) => {
						var state = badge_view.GetCurrentState();
						SetBadgeIcon(state.Equals(SourceBadgeState.PendingPlaybackDownload) ? Syroza.Selbevio.UI.SourceBadgeState.Actionable : Syroza.Selbevio.UI.SourceBadgeState.PendingPlaybackDownload);
						OnClick (null);
					};
				}
				// The as-cast yields null unless the action listener also implements
				// IOnLongClickListener, in which case no long-click listener is set.
				this.SetOnLongClickListener (actionActivatedListener as View.IOnLongClickListener);
			}

			PrepareAvatarIcon ();
		}

		public SpotlightFollowEducationListItemView (
			Context context, 
			View.IOnClickListener activatedListener = null, 
			View.IOnClickListener actionActivatedListener = null
		)
			: this (
				context,
				Resource.Layout.spotlight_follow_education_list_item,
				activatedListener,
				actionActivatedListener
			)
		{
		}

		public SpotlightFollowEducationListItemView (Context context, IAttributeSet attrs, int defStyle)
			: base (context, attrs, defStyle)
		{
			// Unlike the code constructors, this path inflates the header layout and sets no
			// padding, background or listeners.
			global::Android.Views.LayoutInflater.From (context).Inflate (HeaderLayoutId, this, true);
			SetupResources ();

			// Reads the header_view flag, defaulting to false. Recycle must come after the reads
			// because it hands the TypedArray back for reuse.
			var a = context.ObtainStyledAttributes (attrs, Resource.Styleable.ListItemView, defStyle, 0);
			is_header_view = a.GetBoolean (Resource.Styleable.ListItemView_header_view, false);
			a.Recycle ();

			PrepareAvatarIcon ();
		}

		public SpotlightFollowEducationListItemView (Context context, IAttributeSet attrs) : this (context, attrs, 0)
		{
		}

		/// <summary>
		/// If badge_view is absent, a subscription is silently dropped and removal does nothing.
		/// </summary>
		public event EventHandler BadgeViewClick {
			add {
				if (badge_view != null) {
					badge_view.Click += value;
				}
			}
			remove {
				if (badge_view != null) {
					badge_view.Click -= value;
				}
			}
		}

		#region IListViewItem Implementation

		protected virtual int HeaderLayoutId {
			get { return Resource.Layout.spotlight_follow_education_list_item_header; }
		}

		protected virtual int HeaderBackgroundResource {
			get { return Resource.Drawable.background_sourceitemheader_selector; }
		}

		protected virtual int BackgroundResourceId {
			get { return Resource.Drawable.background_sourceitem_selector; }
		}

		protected virtual int UnavailableBackgroundResource {
			get { return Resource.Color.background_unavailableitem; }
		}

		protected virtual int ImagePlaceholderResource {
			get { return Resource.Drawable.placeholder_nowsource_sourceitem; }
		}

		public AsyncImageView ImageView {
			get {
				return image_view;
			}
		}

		public ViewStates ImageVisibility {
			set {
				SetVisibility (value, image_view);
			}
		}

		public bool IsSingleLine { get; set; }

		public bool IsHeaderView {
			get {
				// A row counts as a header if its id equals the header layout id or the XML flag
				// was set.
				return Id == HeaderLayoutId || is_header_view;
			}
		}

		public bool SyncedOnly { get; set; }

		protected void SetupResources ()
		{
			image_view = FindViewById<AsyncImageView> (Resource.Id.image);
			if (image_view != null) {
				image_view.ShouldFadeImage = Resources.GetBoolean (Resource.Boolean.image_fade_enabled);
			}
			social_badge = FindViewById<ImageView> (Resource.Id.social_badge);
			primary_textview = FindViewById<TextView> (Resource.Id.primary);
			secondary_textview = FindViewById<TextView> (Resource.Id.secondary);

			badge_view = FindViewById<BadgeImageView> (Resource.Id.badge_view);
		}

		public void SetItem (SpotlightContentItem item)
		{
			// The "footer" key switches the row to a promo look: square corners, a fixed icon, the
			// promo strings and no badges. If the image is not a RoundedCornersAsyncImageView, the
			// footer item leaves the row untouched.
			if (item.Key.Equals ("footer")) {
				var image_view = this.image_view as RoundedCornersAsyncImageView;
				if (image_view == null)
					return;
				image_view.CornerRadius = 0;
				this.image_view.SetImageResource (Resource.Drawable.nohearted_icon);
				footer_shown = true;
				SetText (
					Resources.GetString (Resource.String.editorial_artist_final_promo),
					Resources.GetString (Resource.String.editorial_artist_final_promo_detail),
					null);
				badge_view.Visibility = ViewStates.Gone;
				social_badge.Visibility = ViewStates.Gone;
			} else {
				// Leaving the footer look on a reused row restores the round corners and the
				// social badge. If the item's uri equals the image's current Uri, the image is
				// reloaded here, because the check just below, and SetImageUri, skip a reload when
				// the uri matches.
				if (footer_shown) {
					PrepareAvatarIcon ();
					SetVisibility (true, social_badge);
					if (item.ContentUri != null && item.ContentUri == ImageView.Uri) {
						image_view.SetImageResource (ImagePlaceholderResource);
						image_view.LoadUriFromImageStore (item.ContentUri, image_view.LayoutParameters.Width, image_view.LayoutParameters.Height);
					}
					footer_shown = false;
				}
				if (item.ContentUri != null && item.ContentUri != ImageView.Uri) {
					SetImageUri (item.ContentUri); 
				}
				SetSocialBadgeIcon (item.SuggestionSource);
				// An empty secondary becomes null; SetText hides the secondary view in either
				// case.
				string secondary = null;
				if (!string.IsNullOrEmpty (item.Secondary)) {
					secondary = item.Secondary;
				}
				SetText (item.Primary, secondary);
				// True draws the following check; false draws the add-person badge.
				SetFollowing (item.IsFollowing);
			}
		}

		/// <summary>
		/// The image is hidden when there is no image view or when its layout width or height is
		/// negative (MATCH_PARENT is -1, WRAP_CONTENT is -2), so only fixed pixel sizes reach
		/// LoadUriFromImageStore. Otherwise it is shown only for a non-null uri. It is loaded only
		/// when the uri differs from the current one, and the placeholder is shown first.
		/// </summary>
		public virtual void SetImageUri (Uri uri)
		{
			if (image_view == null || image_view.LayoutParameters.Width < 0 || image_view.LayoutParameters.Height < 0) {
				SetVisibility (false, image_view);
				return;
			}

			SetVisibility (uri != null, image_view);
			if (uri != null && image_view.Uri != uri) {
				image_view.SetImageResource (ImagePlaceholderResource);
				image_view.LoadUriFromImageStore (uri, image_view.LayoutParameters.Width, image_view.LayoutParameters.Height);
			}
		}

		void PrepareAvatarIcon ()
		{
			var image_view = this.image_view as RoundedCornersAsyncImageView;
			if (image_view == null)
				return;
			image_view.SetBackgroundDrawable (null);
			// The radius is half the larger drawable side; for example, a 96x80 drawable gives 48.
			// With no drawable, or a zero result, it falls back to half the position_marker_size
			// dimension.
			var corner_raduis = image_view.Drawable != null ? Math.Max (image_view.Drawable.Bounds.Width (), image_view.Drawable.Bounds.Height ()) / 2 : 0;
			if (corner_raduis <= 0)
				corner_raduis = Resources.GetDimensionPixelSize (Resource.Dimension.position_marker_size) / 2;
			image_view.CornerRadius = corner_raduis;
		}

		/// <summary>
		/// The tertiary text is ignored. Each text view is set to Gone when its text is null or
		/// empty.
		/// </summary>
		public virtual void SetText (string primary, string secondary = null, string tertiary = null)
		{
			SetTextViewState (primary_textview, primary);
			SetTextViewState (secondary_textview, secondary);
		}

		public void SetPrimaryTextColor (Color color)
		{
			if (primary_textview != null) {
				primary_textview.SetTextColor (color);
			}
		}

		public void SetPrimaryTextColor (global::Android.Content.Res.ColorStateList colors)
		{
			if (primary_textview != null) {
				primary_textview.SetTextColor (colors);
			}
		}

		public void SetSecondaryTextColor (Color color)
		{
			if (secondary_textview != null) {
				secondary_textview.SetTextColor (color);
			}
		}

		public void SetSecondaryTextColor (global::Android.Content.Res.ColorStateList colors)
		{
			if (secondary_textview != null) {
				secondary_textview.SetTextColor (colors);
			}
		}        

		/// <summary>
		/// Following uses the check icon on the badge_following colour; otherwise the add-person
		/// icon is drawn on badge_following_text. Both use the same circle padding.
		/// </summary>
		protected virtual CircleDrawable GetBadgeDrawable (bool following)
		{
			if (following)
				return new CircleDrawable (BitmapFactory.DecodeResource (Resources, Resource.Drawable.ic_action_check), Resources.GetColor (Resource.Color.badge_following), Resources.GetDimensionPixelSize (Resource.Dimension.badge_circle_padding));
			else
				return new CircleDrawable (BitmapFactory.DecodeResource (Resources, Resource.Drawable.ic_action_add_person), Resources.GetColor (Resource.Color.badge_following_text), Resources.GetDimensionPixelSize (Resource.Dimension.badge_circle_padding));
		}

		public void SetFollowing (bool following)
		{
			SetBadgeIcon (following ? Syroza.Selbevio.UI.SourceBadgeState.PendingPlaybackDownload : Syroza.Selbevio.UI.SourceBadgeState.Actionable);
		}

		public void SetSocialBadgeIcon (string suggestionSource)
		{
			if (social_badge != null && !string.IsNullOrEmpty (suggestionSource)) {
				// Matching is case-insensitive through ToLower. A null, empty or unrecognised name
				// leaves whatever image the badge already has, for example from a reused row.
				switch (suggestionSource.ToLower ()) {
				case "twitter":
					social_badge.SetImageResource (Resource.Drawable.icon_sourceitemsocialtwitter);
					break;
				case "facebook":
					social_badge.SetImageResource (Resource.Drawable.blank_icon);
					break;
				case "selbevio":
					social_badge.SetImageResource (Resource.Drawable.icon_sourceitemsocialrdio);
					break;
				}
			}
		}

		/// <summary>
		/// Records the state on the badge, draws the matching icon, makes the badge visible and
		/// sets its right margin. The cast requires the badge's layout params to be
		/// MarginLayoutParams.
		/// </summary>
		public void SetBadgeIcon (Syroza.Selbevio.UI.SourceBadgeState state)
		{
			badge_view.SetBadgeState (state);
			var drawable = GetBadgeDrawable (state.Equals(SourceBadgeState.PendingPlaybackDownload));
			if (badge_view != null) {
				badge_view.SetImageDrawable (drawable);
				SetVisibility (true, badge_view);
				((ViewGroup.MarginLayoutParams)badge_view.LayoutParameters).RightMargin = Resources.GetDimensionPixelSize (Resource.Dimension.badge_side_padding);
			}
		}

		public void SetScrollState (ScrollState state)
		{
			if (ImageView != null) {
				// Only the Fling state sets the flag; any other scroll state clears it.
				ImageView.IsCurrentlyFlinging = (state == ScrollState.Fling);
			}
		}

		public void ResetBadgeAnimationState ()
		{
			if (badge_view != null) {
				badge_view.ResetBadgeAnimationState ();
			}
		}

		/// <summary>
		/// A boolean maps to Visible or Gone, never Invisible; null entries are skipped.
		/// </summary>
		protected void SetVisibility (bool isVisible, params View[] views)
		{
			var visibility = isVisible ? ViewStates.Visible : ViewStates.Gone;
			SetVisibility (visibility, views);
		}

		protected void SetVisibility (ViewStates visibility, params View[] views)
		{
			foreach (var view in views) {
				if (view == null) {
					continue;
				}
				view.Visibility = visibility;
			}
		}

		/// <summary>
		/// A null text view is ignored; otherwise the text is set and the view hidden when the text
		/// is empty.
		/// </summary>
		void SetTextViewState (TextView view, string text)
		{
			if (view == null) {
				return;
			}
			view.Text = text;
			SetVisibility (!string.IsNullOrEmpty (text), view);
		}

		protected void ChangeAlpha (float alpha, params View[] views)
		{
			foreach (var view in views) {
				if (view != null) {
					view.ChangeAlpha (alpha);
				}
			}
		}

		protected virtual void UpdatePadding ()
		{
			// Both paddings read the same dimension, so all four sides are equal.
			var horizontal_padding = Resources.GetDimensionPixelSize (Resource.Dimension.connect_with_selbevio_right_margin);
			var vertical_padding = Resources.GetDimensionPixelSize (Resource.Dimension.connect_with_selbevio_right_margin);
			SetPadding (horizontal_padding, vertical_padding, horizontal_padding, vertical_padding);
		}

		#endregion
		#region IOnClickListener Implementation

		/// <summary>
		/// Ignores v and always passes this row, so the badge path, which passes null, and other
		/// callers look the same to the listener.
		/// </summary>
		public void OnClick (View v)
		{
			if (action_activated_listener != null) {
				action_activated_listener.OnClick (this);
			}
		}

		#endregion
		public void SetWidth (int width)
		{
			// Replaces any existing layout params with list params of the given width and a
			// wrap-content height.
			LayoutParameters = new AbsListView.LayoutParams (width, AbsListView.LayoutParams.WrapContent);
		}
	}

}
