/*
 * An Android fragment that acts as the view for an invalid-region screen, showing a ViewFlipper
 * with an email entry page and a loading page. It registers an InvalidRegionPresenter, which
 * receives this fragment as its view. Edits in the email field are raised again as
 * EmailTextFieldChanged, and the submit button's Click is exposed as
 * SubmitEmailVerificationActivated. The widgets exist only between CreateView and DestroyView, so
 * the view members need that span.
 */
using System;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Views.InputMethods;
using Android.Graphics.Drawables;
using Android.Content;
using Android.Text;
using Android.Text.Method;

namespace Selbevio.Android.Fragments
{
	public class InvalidRegionFragment : BaseFragment, IInvalidRegionView
    {
        // Logical Widgets
        #region Logical Widgets
        private EditText email_field;
        private ViewFlipper view_flipper;
        private Button submit_button;
        #endregion

        public InvalidRegionFragment () : base ()
		{
		}
		
		protected override View CreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// The flipper is the fragment's root view, and its child order must match
			// FlipperChildren.
			view_flipper = (ViewFlipper)inflater.Inflate (Resource.Layout.submit_region_fragment, container, false);

            email_field = view_flipper.FindViewById<EditText>(Resource.Id.submit_region_email_field);
            email_field.RequestFocusFromTouch();
            submit_button = view_flipper.FindViewById<Button>(Resource.Id.submit_region_button);

            email_field.AfterTextChanged += OnEmailTextFieldChanged;

            return view_flipper;
		}

        protected override void DestroyView()
        {
            // Detaches the handler before the field reference is dropped, so the widget no longer
            // calls back into this fragment.
            email_field.AfterTextChanged -= OnEmailTextFieldChanged;

            email_field = null;

            submit_button = null;

            view_flipper = null;
        }

        protected override void CreatePresenters (Bundle savedInstanceState)
		{
			base.CreatePresenters(savedInstanceState);

			AddPresenter<InvalidRegionPresenter>(() => new InvalidRegionPresenter(this));
		}

        protected void OnEmailTextFieldChanged(object sender, AfterTextChangedEventArgs e)
        {
            // Copying to a local first keeps a subscriber that leaves between the check and the
            // call from causing a null call; e is null when the Email setter calls this.
            var handler = EmailTextFieldChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #region IInvalidRegionView Members

        public event EventHandler SubmitEmailVerificationActivated
        {
            // Handlers go straight onto the button, so adding or removing one while submit_button
            // is null throws.
            add { submit_button.Click += value; }
            remove { submit_button.Click -= value; }
        }

        public void OnVerificationStarted()
        {
            view_flipper.DisplayedChild = (int)FlipperChildren.Loading;
        }

        public void OnVerificationFinished(Boolean success)
        {
            // Both outcomes return to the entry page; only a failure also puts an error on the
            // field.
            if (!success)
            {
                view_flipper.DisplayedChild = (int)FlipperChildren.EnterEmail;
                String error = Vernacular.Catalog.GetString("There was a problem with the email submission. Please try again.");
                email_field.SetError(error, null);
            }
            else
            {
                view_flipper.DisplayedChild = (int)FlipperChildren.EnterEmail;
            }
        }

        public void SetSubmitButtonEnabled (Boolean enabled)
        {
            submit_button.Enabled = enabled;
        }

        #endregion

        #region IEmailView

        public string Email
        {
            get
            {
                return email_field.Text;
            }
            set
            {
                email_field.Text = value;
                // Raises EmailTextFieldChanged with null event args after a programmatic change.
                OnEmailTextFieldChanged(this, null);
            }
        }

        public event EventHandler EmailTextFieldChanged;

        public void OnLocalEmailValidationFinished(bool success)
        {
            submit_button.Enabled = success;
        }

        #endregion

        /// <summary>
        /// Values are flipper child indices: EnterEmail is 0 and Loading is 1.
        /// </summary>
        protected enum FlipperChildren
        {
            EnterEmail,
            Loading
        }

    }
}
