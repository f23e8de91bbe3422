using System;

using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;

using Syroza.Selbevio.UI;

namespace Selbevio.Android.UI
{
    /// <summary>
    /// UI for a row in any list
    /// </summary>
    public class ViewProfileView : LayoutView {
        protected AsyncImageView icon;
        protected TextView primary_textview;
        protected TextView secondary_textview;

        /// <summary>
        /// Constructor
        /// </summary>
        public ViewProfileView (Context context) : base(context) {
            // Called before any attribute reading in the other constructors, so the child views
            // always exist first.
            Init ();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ViewProfileView (Context context, IAttributeSet attrs) : this (context, attrs, 0) {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ViewProfileView (Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) {
            Init();

            // The styled attributes are obtained and recycled straight away without reading any
            // value.
            TypedArray arr = context.ObtainStyledAttributes (attrs, Resource.Styleable.ListItemView, defStyle, 0);
            arr.Recycle ();
        }

        protected void Init() {
            LayoutInflater.From (Context).Inflate (Resource.Layout.view_viewprofileview, this, true);

            // The image view is typed as a circle view; PrepareAvatarIcon only acts if it is also
            // a rounded-corner view.
            icon = FindViewById<CircleAsyncImageView>(Resource.Id.image_view);
            if (icon != null) {
                icon.ShouldFadeImage = Resources.GetBoolean (Resource.Boolean.enable_image_fading);
            }
            primary_textview = FindViewById<TextView> (Resource.Id.primary_label);
            secondary_textview = FindViewById<TextView> (Resource.Id.secondary_label);

            PrepareAvatarIcon ();
        }
        /// <summary>
        /// Set the image url
        /// </summary>
        public virtual void SetImageUri (Uri uri) {
            // A null Uri hides the icon; the same Uri as already loaded is kept visible without
            // reloading it.
            if (uri != null) {
                icon.Visibility = ViewStates.Visible;
                if (icon.Uri != uri) {
                    icon.LoadUriFromImageStore (uri, this.icon.LayoutParameters.Width, this.icon.LayoutParameters.Height);
                }
            } else {
                icon.Visibility = ViewStates.Gone;
            }
        }

        private void PrepareAvatarIcon() {
                // ensure that the image's corners are rounded to match the background image;
                // also remove the float background since we no longer need to let the image show around the corners
                RoundedCornersAsyncImageView avatar_icon = icon as RoundedCornersAsyncImageView;
                if (avatar_icon == null) {
                        return;
                    }
                // remove the background so that it doesn't show around the corners of the circular image
                {  avatar_icon.SetBackgroundDrawable(null);  };

                // The radius is half the larger side of the current drawable, e.g. 96x80 bounds
                // give 48.
                int avatar_size = avatar_icon.Drawable != null ?
                    Math.Max(avatar_icon.Drawable.Bounds.Width(), avatar_icon.Drawable.Bounds.Height()) / 2 : 0;

                // Without a drawable yet, it falls back to half the icon dimension so the corners
                // are still rounded.
                if (avatar_size <= 0) {
                        avatar_size = Resources.GetDimensionPixelSize(Resource.Dimension.icon) / 2;
                    }

                avatar_icon.CornerRadius = avatar_size;
        }

        /// <summary>
        /// Set the primary and secondary text data of the view
        /// </summary>
        /// <param name="primary">The primary text of the view.</param>
        /// <param name="secondary">The secondary text of the view.</param>
        public virtual void SetText (string primary, string secondary = null) {
            SetTextViewState (primary_textview, primary);
            SetTextViewState (secondary_textview, secondary);
        }

        public void SetPrimaryTextColor (Color color) {
            if (primary_textview != null) {
                primary_textview.SetTextColor (color);
            }
        }

        public void SetPrimaryTextColor (ColorStateList colors) {
            if (primary_textview != null) {
                primary_textview.SetTextColor (colors);
            }
        }

        public void SetSecondaryTextColor (Color color) {
            if (secondary_textview != null) {
                secondary_textview.SetTextColor (color);
            }
        }

        public void SetSecondaryTextColor (ColorStateList colors) {
            if (secondary_textview != null) {
                secondary_textview.SetTextColor (colors);
            }
        }

        /// <summary>
        /// Empty or null text hides the label, so a single-line row takes no space for a second
        /// line.
        /// </summary>
        private void SetTextViewState (TextView view, string text) {
            if (view == null) {
                return;
            }

            view.Text = text;
            view.Visibility = string.IsNullOrEmpty (text) ? ViewStates.Gone : ViewStates.Visible;
        }
    }
}
