/*
 * Draws unlock rows as round avatars that show a tinted check circle as their badge from the
 * moment they are built. Each constructor calls SetBadgeIcon with None after the base prepares the
 * avatar, which makes the base class fetch this class's GetBadgeDrawable and show it on the action
 * button and badge view. The overrides also swap the background, drop the action button margin and
 * set the padding.
 */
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
	/// A more angry white-circled-with-check-in-a-black-circle themed version of the
	/// CircleListItemView.
	/// </summary>
	public class UnlockListItemView : CircleListItemView
	{
		public UnlockListItemView(Context context, int resource,
			View.IOnClickListener activatedListener = null,
			View.IOnClickListener actionActivatedListener = null,
			bool setBackgroundResource = true)
			: base(context, resource, activatedListener, actionActivatedListener, setBackgroundResource)
		{
			InitializeActionButton ();
		}

		public UnlockListItemView(Context context, View.IOnClickListener activatedListener,
				View.IOnClickListener actionActivatedListener)
			: base(context, activatedListener, actionActivatedListener)
		{
			InitializeActionButton ();
		}

		public UnlockListItemView(Context context, IAttributeSet attrs, int defStyle)
			: base(context, attrs, defStyle)
		{
			InitializeActionButton ();
		}

		/// <summary>
		/// Chains to the three-argument constructor, so the badge is set only once.
		/// </summary>
		public UnlockListItemView(Context context, IAttributeSet attrs)
			: this(context, attrs, 0)
		{
		}

		public UnlockListItemView(Context context)
			: this(context, attrs: null, defStyle: 0)
		{
		}

		protected override int BackgroundResourceId
		{
			get
			{
				return Resource.Drawable.unlock_avatar_progress;
			}
		}

		protected override int ActionButtonRightMargin
		{
			get
			{
				return 0;
			}
		}

		protected override CircleDrawable GetBadgeDrawable ()
		{
			// Unlike the base drawable, this one is a check circle tinted with the completed
			// color.
			var image = BitmapFactory.DecodeResource (Resources, Resource.Drawable.circle_check);
			var tint = Resources.GetColor (Resource.Color.completed_white);
			var diameter = 0; // align diameter to parent
			return new CircleDrawable (image, tint, diameter);
		}

		protected override void UpdatePadding ()
		{
			var spacing = Resources.GetDimensionPixelSize (Resource.Dimension.unlock_vertical_spacing);
			var padding = Resources.GetDimensionPixelSize (Resource.Dimension.unlock_horizontal_spacing);
			// Horizontal spacing goes on the left and right, vertical spacing on the top and
			// bottom.
			SetPadding (padding, spacing, padding, spacing);
		}

		private void InitializeActionButton()
		{
			// None is the state for which the base class shows the circle drawable, so this call
			// is what makes the check appear.
			SetBadgeIcon (SourceBadgeState.None);
		}
	}
}
