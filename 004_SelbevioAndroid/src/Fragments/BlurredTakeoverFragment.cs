/*
 * Provides an abstract base for modal fragments that show an artwork image over a blurred copy of
 * the same image. CreateView inflates the layout named by Layout and finds the artwork view. When
 * the fragment is hosted in a ModalFragmentWrapper, CreateView also hooks the wrapper's close
 * button, and DestroyView drops those references and unhooks the handler. SetImageUri feeds both
 * the artwork and the blurred background from one Uri, skipping any view that has not been created
 * yet.
 */
using Android.Views;
using Android.Graphics;
using Android.OS;
using Android.App;
using Android.Support.V4.App;
using Android.Widget;
using System;
using Selbevio.Android.Activities;
using Syroza.Selbevio.Data;
using Selbevio.Android.UI;
using Syroza.Selbevio.UI;

namespace Selbevio.Android.Fragments
{
	public abstract class BlurredTakeoverFragment : BaseFragment
	{
        private AsyncImageView artwork;
        private View close_button;
        protected View root_view;

        protected BlurredTakeoverFragment() { }

        public override int ModalLayoutResource {
            get { return Resource.Layout.fragment_modal_transparent; }
        }

        public override bool ReloadOnOrientationChange {
            get { return true; }
        }

        /// <summary>
        /// Subclasses override this to supply their own layout. If that layout has no artwork_image
        /// view, artwork stays null and SetImageUri only sets the background.
        /// </summary>
        protected virtual int Layout {
            get { return Resource.Layout.fragment_blurred_background_base; }
        }

        protected override View CreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            root_view = inflater.Inflate (Layout, container, false);

            artwork = root_view.FindViewById<Selbevio.Android.UI.AsyncImageView> (Resource.Id.artwork_image);

            if (ParentFragment is ModalFragmentWrapper) {
                close_button = ((ModalFragmentWrapper) ParentFragment).CloseButton;
                close_button.Click += close_button_Click;
            }

            return root_view;
        }

        /// <summary>
        /// Unhooking here keeps the wrapper's close button from holding a handler into this
        /// fragment after its view is gone.
        /// </summary>
        protected override void DestroyView() {
            root_view = null;
            artwork = null;
            if (close_button != null) {
                close_button.Click -= close_button_Click;
                close_button = null;
            }
        }

        /// <summary>
        /// Dismisses the wrapper first, then asks the hosting activity, if it is a
        /// BaseFragmentActivity, to call ChangePlayerVisibility(false, true).
        /// </summary>
        private void close_button_Click (object sender, EventArgs args)
        {
            if (ParentFragment is ModalFragmentWrapper) {
                (ParentFragment as ModalFragmentWrapper).Dismiss ();
            }

            BaseFragmentActivity activity = Activity as BaseFragmentActivity;
            if (activity != null) {
                activity.ChangePlayerVisibility (false, true);
            }
        }

        public void SetImageUri (Uri uri) {
          if (artwork != null) {
              // The same pixel size is used for width and height, so the artwork is always
              // requested as a square.
              int dimension = Resources.GetDimensionPixelSize (Resource.Dimension.fill_image_size);
              artwork.LoadUriFromImageStore (uri, dimension, dimension);
          }

          if (root_view != null) {
              root_view.SetBlurredBackground (uri, Resources.GetBoolean (Resource.Boolean.blur_background_horizontal));
          }
        }
	}
}
