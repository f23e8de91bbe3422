/*
 * Extends ListItemView with round avatar icons and a circular badge drawable that is shown when a
 * row has no badge state. Each constructor ends by setting the image view's corner radius to half
 * its size. SetBadgeIcon puts the drawable from the overridable GetBadgeDrawable onto the action
 * button and badge view, so subclasses change the badge by overriding that method.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Syroza.Selbevio.UI;

namespace Selbevio.Android.UI
{
	/// <summary>
	/// ListItemView subclass that contains an AvatarIconView in place of the standard 
	/// icon. Loaded images are rounded.
	/// </summary>
	public class CircleListItemView : ListItemView
	{
		public CircleListItemView(Context context, int resource,
			View.IOnClickListener activated_listener = null,
			global::Android.Views.View.IOnClickListener action_activated_listener = null,
			bool setBackgroundResource = true)
			: base(context, resource, activated_listener, action_activated_listener, setBackgroundResource)
		{
			PrepareAvatarIcon();
		}

		public CircleListItemView(Context context, View.IOnClickListener activated_listener,
				View.IOnClickListener action_activated_listener)
			: base(context, activated_listener, action_activated_listener)
		{
			PrepareAvatarIcon();
		}

		public CircleListItemView(Context context, IAttributeSet attrs, int defStyle)
			: base(context, attrs, defStyle)
		{
			PrepareAvatarIcon();
		}

		/// <summary>
		/// Chains through the three-argument constructor, so the avatar is prepared only once.
		/// </summary>
		public CircleListItemView(Context context, IAttributeSet attrs)
			: this(context, attrs, 0)
		{
		}

		public CircleListItemView(Context context)
			: this(context, attrs: null, defStyle: 0)
		{
		}

		protected virtual int ActionButtonRightMargin
		{
			get
			{
				return Resources.GetDimensionPixelSize(Resource.Dimension.list_side_spacing);
			}
		}

		protected virtual CircleDrawable GetBadgeDrawable()
		{
			// Decodes the bitmap again on each call.
			var image = BitmapFactory.DecodeResource(Resources, Resource.Drawable.style_largeavatar_brand);
			var tint = Resources.GetColor(Resource.Color.effective_white);
			var diameter = Resources.GetDimensionPixelSize(Resource.Dimension.state_icon_size);
			return new CircleDrawable(image, tint, diameter);
		}

		private void PrepareAvatarIcon()
		{
			var drawable_view = image_view as RoundedCornersAsyncImageView;
			// Image views of any other type keep their shape unchanged.
			if (drawable_view == null)
			{
				return;
			}
			// The background is removed so nothing shows outside the rounded corners.
			drawable_view.SetBackgroundDrawable(null);

			// Half the larger side of the current drawable gives a circle: for 96 by 80 px bounds
			// the radius is 48. Without a drawable, or with empty bounds, half the icon cell size
			// is used instead.
			int corner_radius = drawable_view.Drawable != null ? Math.Max(
				drawable_view.Drawable.Bounds.Width(), drawable_view.Drawable.Bounds.Height()) / 2 : 0;
			if (corner_radius <= 0)
			{
				corner_radius = Resources.GetDimensionPixelSize(Resource.Dimension.icon_cell_size) / 2;
			}
			drawable_view.CornerRadius = corner_radius;
		}

		public override void SetBadgeIcon(SourceBadgeState state)
		{
			// The base class handles every state first; only None is then replaced with this
			// class's circle drawable.
			base.SetBadgeIcon(state);
			if (state != SourceBadgeState.None)
			{
				return;
			}

			var drawable = GetBadgeDrawable();

			if (action_button != null)
			{
				action_button.SetImageDrawable(drawable);
				SetVisibility(true, action_button);
			}

			if (badge_view != null)
			{
				badge_view.SetImageDrawable(drawable);
				SetVisibility(true, badge_view);

				var layout_params = (ViewGroup.MarginLayoutParams)badge_view.LayoutParameters;
				// Spaces the badge from the row's right edge.
				layout_params.RightMargin = Resources.GetDimensionPixelSize(Resource.Dimension.list_side_spacing);
			}
		}
	}
}
