/*
 * Shows a BaseFragment inside a dialog. The constructors pick the container layout and the window
 * animation style. Show records whether to animate before the base Show runs, because
 * OnCreateDialog reads that flag when the dialog is built. OnCreateView inflates the container and
 * exposes its close button and two text views. OnResume places the wrapped fragment into the
 * container's modal_fragment_holder through the child fragment manager, and OnActivityResult
 * passes activity results on to it.
 */
using Android.OS;
using Android.Content;
using Android.Net;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Provider;
using Xamarin.Facebook;
using Android.Content.PM;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Net;
using Android.Support.V4.App;
using Android.Graphics;

namespace Selbevio.Android.Fragments
{
	public class ModalFragmentWrapper : DialogFragment
	{
        BaseFragment wrapped_fragment;
        /// <summary>
        /// This is set only by the Show overloads, so showing through the base Show leaves it false
        /// and the dialog appears without the window animation.
        /// </summary>
        bool animated;
        int style;
        int theme;

        /// <summary>
        /// These are defaults that a constructor argument or the fragment's ModalLayoutResource
        /// replaces when non-zero.
        /// </summary>
        int container_res_id = Resource.Layout.modal_fragment_wrapper_container_view;
        int animation_style_res_id = Resource.Style.ModalFragmentWrapper_AnimationStyle;

        public ModalFragmentWrapper(BaseFragment fragment, int animationResId = 0)
        {
            // An animationResId of 0 keeps the default ModalFragmentWrapper_AnimationStyle.
            if(animationResId != 0)
                animation_style_res_id = animationResId;

            wrapped_fragment = fragment;

            // Then apply the custom modal layout resource if this modal fragment has a specified layout resource for itself
            if(fragment.ModalLayoutResource != 0)
                container_res_id = fragment.ModalLayoutResource;
        }

        /// <summary>
        /// Only this constructor sets style and theme. The other
        /// constructor leaves style and theme at 0 when OnCreate calls SetStyle.
        /// </summary>
        public ModalFragmentWrapper(BaseFragment fragment, int style, int theme, int animationResId = 0)
        {
            if(animationResId != 0)
                animation_style_res_id = animationResId;
            
            wrapped_fragment = fragment;

            // Then apply the custom modal layout resource if this modal fragment has a specified layout resource for itself
            if(fragment.ModalLayoutResource != 0)
                container_res_id = fragment.ModalLayoutResource;

            this.style = style;
            this.theme = theme;
        }

        public View CloseButton { get; private set; }
        
        public View PrimaryTextView { get; private set; }
        public View SecondaryTextView { get; private set; }

        #region Public methods
        /// <summary>
        /// The animated flag has to be stored before base.Show, because showing the dialog leads to
        /// OnCreateDialog, which reads it.
        /// </summary>
        public void Show(FragmentManager fragmentManager, string tag, bool animated)
        {
            this.animated = animated;
            base.Show(fragmentManager, tag);
        }

        public void Show(FragmentTransaction transaction, string tag, bool animated)
        {
            this.animated = animated;
            base.Show(transaction, tag);
        }
        #endregion

        #region Life cycle overrides
        #region Creation lifecycle
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The style is applied in OnCreate, before the dialog exists.
            SetStyle(style, theme);
        }

        public override global::Android.Views.View OnCreateView(global::Android.Views.LayoutInflater inflater, 
                                                        global::Android.Views.ViewGroup container, 
                                                        global::Android.OS.Bundle savedInstanceState)
        {
            // attachToRoot is false because the framework attaches the returned view itself.
            var rootView = inflater.Inflate(container_res_id, container, false);

            // When a custom ModalLayoutResource lacks these ids, FindViewById returns null and the
            // properties stay null.
            CloseButton = rootView.FindViewById(Resource.Id.close_image_button);
            PrimaryTextView = rootView.FindViewById(Resource.Id.sharing_to_text_view);
            SecondaryTextView = rootView.FindViewById(Resource.Id.sharing_thing_text_view);

            return rootView;
        }

		public override global::Android.App.Dialog OnCreateDialog (Bundle savedInstanceState)
		{
		    var dialog = base.OnCreateDialog (savedInstanceState);
		    if (animated) {
		        dialog.Window.SetWindowAnimations (animation_style_res_id);
		    }
            if(wrapped_fragment != null && wrapped_fragment.ShouldBeTransparent)
            {
                // A transparent window background leaves only the inflated content visible.
                dialog.Window.SetBackgroundDrawable(new global::Android.Graphics.Drawables.ColorDrawable(Color.Transparent));
            }
		    return dialog;
		}
		#endregion

		// Next, forward down events from activity to selected fragment
		public override void OnActivityResult(int requestCode, int resultCode, Intent data)
		{
		    base.OnActivityResult(requestCode, resultCode, data);
			// The wrapped fragment is a child of this dialog, so results are passed on after the
			// base handling.
			wrapped_fragment.OnActivityResult(requestCode, resultCode, data);
		}

        public override void OnDismiss(IDialogInterface dialog)
        {
            base.OnDismiss(dialog);
        }

        public override void OnResume()
        {
            base.OnResume();

            // Find and add the modal fragment if it is not added
            var foundFragment = ChildFragmentManager.FindFragmentByTag(Tag + ".child");
            if(foundFragment == null)
            {
                var transaction = ChildFragmentManager.BeginTransaction();
                // The container layout, default or custom, has to contain a view with id
                // modal_fragment_holder to receive the fragment.
                transaction.Add(Resource.Id.modal_fragment_holder,
                    wrapped_fragment,
                    Tag + ".child").Commit();
            }
        }
        #endregion

        public override void OnDestroyView ()
        {
            CloseButton = null;

            base.OnDestroyView ();
        }
    }
}
