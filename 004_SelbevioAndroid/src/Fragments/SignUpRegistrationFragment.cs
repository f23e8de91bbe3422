/*
 * Runs the sign-up form that follows email entry and acts as the ISignUpRegistrationView for a
 * SignUpRegistrationPresenter. CreateView inflates the layout, shows the email taken from the
 * navigation arguments and hooks the text fields and gender button. Every edit, and every gender
 * choice, raises FieldEdited. The presenter answers through UpdateSaveButtonState and the
 * authentication callbacks. The field properties and SignUpUserProfileActivated read and write the
 * views through view_holder, so they work only between CreateView and DestroyView, which clears
 * it.
 */
using System;

using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Support.V7.Widget;

using Syroza;
using Syroza.Data;
using Syroza.Selbevio.UI;

using Selbevio.Android.UI;
using I18n = Vernacular.Catalog;

namespace Selbevio.Android.Fragments
{
	public class SignUpRegistrationFragment : BaseFragment, Syroza.Selbevio.UI.Views.ISignUpRegistrationView
	{
		const string TAG = "SignUpRegistrationFragment";

		SignUpRegistrationFragmentViewHolder view_holder;
		
		public string Email { get; private set; }

		public SignUpRegistrationFragment () : base () {}

		public override bool IsFooterEnabled
		{
			get { return false; }
		}

		public override bool RequiresActionBarMargin
		{
			get { return false; }
		}

		protected override void CreatePresenters (Bundle savedInstanceState)
		{
			base.CreatePresenters (savedInstanceState);

			AddPresenter (() => new Syroza.Selbevio.UI.Presenters.SignUpRegistrationPresenter (this, Email));

		}

		protected override View CreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate (Resource.Layout.sign_up_registration_fragment, container, false);

			// The holder looks up every child view once and keeps them for the property accessors
			// and event proxies below.
			view_holder = new SignUpRegistrationFragmentViewHolder (this, view);
			HeaderView.Title = I18n.Format(I18n.GetString ("Sign Up"));

			view_holder.first_name.TextChanged += EditText_TextChanged;
			view_holder.last_name.TextChanged += EditText_TextChanged;
			view_holder.password.TextChanged += EditText_TextChanged;
			view_holder.birthdate.TextChanged += EditText_TextChanged;
			view_holder.gender_button.Click += GenderButton_Click;

			// With no arguments the email becomes an empty string rather than null, so the text
			// view and presenter never see null.
			Email = Arguments == null ? string.Empty : Arguments.GetString (NavigationManager.EXTRAS_EMAIL);
			view_holder.email.Text = Email;

			// The handler ignores its arguments, so null event args are fine here; one FieldEdited
			// is raised for any prefilled text before the user types.
			EditText_TextChanged (this, null); // ensure correct save state

			return view;
		}

		protected override void DestroyView ()
		{
			// Detaches the same handlers CreateView attached, so the discarded views keep no
			// reference back to this fragment.
			view_holder.first_name.TextChanged -= EditText_TextChanged;
			view_holder.last_name.TextChanged -= EditText_TextChanged;
			view_holder.password.TextChanged -= EditText_TextChanged;
			view_holder.birthdate.TextChanged -= EditText_TextChanged;
			view_holder.gender_button.Click -= GenderButton_Click;
			view_holder = null;
		}

		void EditText_TextChanged (object sender, TextChangedEventArgs e)
		{
			OnFieldEdited ();
		}

		void GenderButton_Click (object sender, EventArgs  e)
		{
			// Button types map to codes as Positive to "m", Negative to "f" and Neutral to "n".
			// Each choice goes through the Gender setter, which updates the button label and
			// raises FieldEdited.
			DialogManager.Show(Vernacular.Catalog.GetString("Select your Gender"), null, new System.Collections.Generic.Dictionary<DialogButtonType, DialogButtonAttributes>
				{
					{
						DialogButtonType.Positive,
						new DialogButtonAttributes()
						{
							Title = Vernacular.Catalog.GetString( "Male" ),
							Activated = (o, args) =>
								{
									Gender = "m";
								}
						}
					},
					{
						DialogButtonType.Negative,
						new DialogButtonAttributes()
						{
							Title = Vernacular.Catalog.GetString( "Female" ),
							Activated = (o, args) =>
								{
									Gender = "f";
								}
						}
					},
					{
						DialogButtonType.Neutral,
						new DialogButtonAttributes()
						{
							Title = Vernacular.Catalog.GetString( "Prefer not to say" ),
							Activated = (o, args) =>
								{
									Gender = "n";
								}
						}
					}

				}, true);
		}

		/// <summary>
		/// Backing field for Gender. It stays null until a choice is made, since nothing else
		/// assigns it.
		/// </summary>
		private string gender;
		public void OnAuthenticationStarted ()
		{
			// Switches the flipper to its second child while authentication runs; the form is
			// child 0.
			if (view_holder.view_flipper == null) return;

			view_holder.view_flipper.DisplayedChild = 1;
		}

		public void OnAuthenticationFinished (bool success)
		{
			// On success the flipper stays on the second child, and OnSessionReady later closes
			// the fragment. Only a failure brings the form back.
			if (success) return;

			if (view_holder.view_flipper == null) return;

			view_holder.view_flipper.DisplayedChild = 0;
		}

		public void OnSessionReady ()
		{
			Close ();
		}

		/// <summary>
		/// Opens the first screen of the signed-in app as a top view.
		/// </summary>
		public void DoInitialNavigation (System.Collections.Generic.IDictionary<string, string> extras)
		{
			// Extras are copied into a new dictionary, so the caller's dictionary is never
			// changed; a null extras gives just the top-view flag.
			var top_extras = new System.Collections.Generic.Dictionary<string, string> ();
			if (extras != null) {
				foreach (var pair in extras)
					top_extras [pair.Key] = pair.Value;
			}
			// true.ToString() stores the string "True".
			top_extras [NavigationManager.EXTRAS_TOP_VIEW] = true.ToString ();
			NavigationManager.Navigate (NavigationManager.GetInitialNavigationViewType (), top_extras);
		}

		private class SignUpRegistrationFragmentViewHolder
		{
			public ViewFlipper view_flipper;
			public EditText first_name;
			public EditText last_name;
			public EditText password;
			public EditText birthdate;
			public TextView email;
			public Button gender_button;
			public Button save_button;
			public TextView birthdate_label;
			public FinePrintWebView fine_print_webview;

			public SignUpRegistrationFragmentViewHolder (SignUpRegistrationFragment fragment, View view)
			{
				view_flipper = view.FindViewById<ViewFlipper> (Resource.Id.view_flipper);
				first_name = view.FindViewById<EditText> (Resource.Id.first_name);
				last_name = view.FindViewById<EditText> (Resource.Id.last_name);
				password = view.FindViewById<EditText> (Resource.Id.password);
				birthdate = view.FindViewById<EditText> (Resource.Id.birthdate);
				birthdate_label = view.FindViewById<TextView> (Resource.Id.birthdate_label);
				email = view.FindViewById<TextView> (Resource.Id.email);
				gender_button = view.FindViewById<Button> (Resource.Id.gender);
				save_button = view.FindViewById<Button> (Resource.Id.save);
				// Save starts disabled; only UpdateSaveButtonState, driven by the presenter, turns
				// it on.
				save_button.Enabled = false;
				fine_print_webview = view.FindViewById<FinePrintWebView> (Resource.Id.fine_print);
				// Resets the password field to the default typeface and normal style.
				password.SetTypeface (Typeface.Default, TypefaceStyle.Normal);
				birthdate.Hint = I18n.GetString ("Select your Birth Year");
				birthdate_label.Text = I18n.GetString ("Birth Year");
			}
		}
		public string FirstName {
			get {
				return view_holder.first_name.Text;
			}
			set {
				view_holder.first_name.Text = value;
			}
		}

		public string LastName {
			get {
				return view_holder.last_name.Text;
			}
			set {
				view_holder.last_name.Text = value;
			}
		}

		public string Password {
			get {
				return view_holder.password.Text;
			}
			set {
				view_holder.password.Text = value;
			}
		}

		public string Birthdate {
			get {
				return view_holder.birthdate.Text;
			}
			set {
				
				view_holder.birthdate.Text = value;
				
			}
		}

		public string Gender {
			get {
				return gender;
			}
			set {
				// Any value other than "m", "f" or "n" throws before the field is stored, so
				// gender keeps its previous value and no FieldEdited is raised.
				switch (value)
				{
					case "m":
						view_holder.gender_button.Text = I18n.GetString( "Male" );
						break;
					case "f":
						view_holder.gender_button.Text = I18n.GetString( "Female" );
						break;
					case "n":
						view_holder.gender_button.Text = I18n.GetString( "Prefer not to say" );
						break;

					default:
						throw new ArgumentException("Only m, f, and n are available", "Gender");
				}
				gender = value;
				OnFieldEdited ();
			}
		}

		void OnFieldEdited ()
		{
			var handler = FieldEdited;
			// Raised with a null sender; listeners must not rely on the sender.
			if (handler!=null) handler (null, EventArgs.Empty);
		}

		public event EventHandler FieldEdited;

		public event EventHandler SignUpUserProfileActivated
		{
			// Subscribers attach straight to the save button's Click, so they must subscribe after
			// CreateView has built view_holder.
			add { view_holder.save_button.Click += value; }
			remove { view_holder.save_button.Click -= value; }
		}

		public void UpdateSaveButtonState (bool enabled)
		{
			view_holder.save_button.Enabled = enabled;
		}


		public void OnInvalidRegistrationCode ()
		{
			Close ();
		}

	}
}
