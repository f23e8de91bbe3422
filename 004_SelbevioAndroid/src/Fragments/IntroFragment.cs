/*
 * Serves four presenters from one view: intro, sign-in, sign-up and Facebook sign-in. All four are
 * queued in CreatePresenters and built by BaseFragment once CreateView has bound every field. Most
 * presenter events map directly onto a button's Click, and text edits are relayed as LoginChanged,
 * PasswordChanged and EmailTextFieldChanged. A Facebook attempt runs through a
 * FacebookConnectService that lives for one attempt only. It is made in StartFacebookRegistration,
 * relayed to the matching Facebook event, and detached as soon as any outcome arrives or the view
 * goes away. Activity results reach the active Facebook session through OnActivityResult.
 */
using System;
using System.Collections.Generic;
using Util;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;

namespace Selbevio.Android.Fragments
{
	/// <summary>
	/// First screen of the signed-out app: the sign-in form and the sign-up e-mail form, one shown
	/// at a time, with a button to switch to the other. The sign-in and sign-up forms keep their
	/// own e-mail fields, so the two Email members are implemented separately.
	/// </summary>
	public class IntroFragment : BaseFragment, IIntroView, ISignInView, ISignUpView, IFacebookSignInView
	{
		TextView heading;
		View signin_controls;
		View signup_controls;
		View show_signin_controls;
		View show_signup_controls;
		EditText signin_email_input;
		EditText password_input;
		EditText signup_email_input;
		Button signin_button;
		Button signup_button;
		Button forgot_password_button;
		View show_signin_button;
		View show_bad_news_button;
		TextView dev_server_options;
		TextView subscription_extra_info_text;
		Button subscribe_button;
		View progress;
		Button facebook_signin;
		View facebook_signin_progress;
		/// <summary>
		/// Null when no Facebook attempt is in progress; only DestroyFacebookConnectService
		/// detaches it and sets it back to null.
		/// </summary>
		FacebookConnectService facebook_connect_service;
		/// <summary>
		/// Stored by SetRequiredPermissions and read only when a connect service is made. It must
		/// therefore be set before StartFacebookRegistration to apply to that attempt.
		/// </summary>
		string[] facebook_required_permissions;

		public IntroFragment ()
		{
		}

		/// <summary>
		/// The intro screen turns the activity footer off. BaseFragment.OnResume applies this for
		/// main fragments that are not modal.
		/// </summary>
		public override bool IsFooterEnabled {
			get { return false; }
		}

		protected override void CreatePresenters (Bundle savedInstanceState)
		{
			base.CreatePresenters (savedInstanceState);
			// Once the view exists, BaseFragment builds these presenters in this order, and it
			// disposes them in the same order when the view is destroyed.
			AddPresenter (() => new IntroPresenter (this));
			AddPresenter (() => new SignInPresenter (this));
			AddPresenter (() => new SignUpPresenter (this));
			AddPresenter (() => new FacebookSignInPresenter (this));
		}

		protected override View CreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate (Resource.Layout.intro_view, container, false);
			heading = view.FindViewById<TextView> (Resource.Id.heading);
			signin_controls = view.FindViewById (Resource.Id.signin_controls_container);
			signup_controls = view.FindViewById (Resource.Id.signup_controls_container);
			show_signin_controls = view.FindViewById (Resource.Id.show_signin_controls_container);
			show_signup_controls = view.FindViewById (Resource.Id.show_signup_controls_container);
			signin_email_input = view.FindViewById<EditText> (Resource.Id.signin_email_input);
			password_input = view.FindViewById<EditText> (Resource.Id.password_input);
			signup_email_input = view.FindViewById<EditText> (Resource.Id.signup_email_input);
			signin_button = view.FindViewById<Button> (Resource.Id.signin_button);
			signup_button = view.FindViewById<Button> (Resource.Id.signup_button);
			forgot_password_button = view.FindViewById<Button> (Resource.Id.forgot_password_button);
			show_signin_button = view.FindViewById (Resource.Id.show_signin_button);
			show_bad_news_button = view.FindViewById (Resource.Id.show_bad_news_button);
			dev_server_options = view.FindViewById<TextView> (Resource.Id.dev_server_options);
			subscription_extra_info_text = view.FindViewById<TextView> (Resource.Id.subscription_extra_info_text);
			subscribe_button = view.FindViewById<Button> (Resource.Id.subscribe_button);
			progress = view.FindViewById (Resource.Id.progress);
			facebook_signin = view.FindViewById<Button> (Resource.Id.facebook_signin);
			facebook_signin_progress = view.FindViewById (Resource.Id.facebook_signin_progress_indicator);
			facebook_signin.Click += OnFacebookSignInClick;

			show_signup_controls.Click += OnShowSignUpClick;
			// Each text field raises its own change event, so edits to the sign-in fields and to
			// the sign-up e-mail are reported apart.
			signin_email_input.TextChanged += (sender, e) => LoginChanged.SafeRaise (this);
			password_input.TextChanged += (sender, e) => PasswordChanged.SafeRaise (this);
			signup_email_input.TextChanged += (sender, e) => EmailTextFieldChanged.SafeRaise (this);
			// A forced sign-out hands the sign-in screen why.
			var deauthed_message = Arguments == null ? null : Arguments.GetString ("showDeauthedMessage");
			// Because this runs in CreateView, the message is shown every time the view is rebuilt
			// while the argument is present.
			if (!string.IsNullOrEmpty (deauthed_message))
				DialogManager.Show (deauthed_message);
			return view;
		}

		protected override void DestroyView ()
		{
			show_signup_controls.Click -= OnShowSignUpClick;
			facebook_signin.Click -= OnFacebookSignInClick;
			// A Facebook attempt still running when the view goes is abandoned. Its service is
			// detached so that no outcome is relayed to the presenters, which are already
			// disposed.
			DestroyFacebookConnectService ();
			facebook_signin = null;
			facebook_signin_progress = null;
			heading = subscription_extra_info_text = dev_server_options = null;
			signin_controls = signup_controls = show_signin_controls = show_signup_controls = null;
			signin_email_input = password_input = signup_email_input = null;
			signin_button = signup_button = forgot_password_button = subscribe_button = null;
			show_signin_button = show_bad_news_button = progress = null;
		}

		// The sign-up form has no presenter event of its own to be shown: the view switches.
		void OnShowSignUpClick (object sender, EventArgs args)
		{
			// Shows the sign-up form, turns the switch button into one that offers sign-in, and
			// hides the forgot-password button.
			SetVisibleControls (IntroAction.SignUp);
			SetVisibleButton (IntroAction.SignIn);
			SetForgotPasswordVisible (false);
		}

		/// <summary>
		/// Ignores a null view, so visibility calls made after DestroyView do nothing instead of
		/// throwing.
		/// </summary>
		static void SetVisible (View view, bool visible)
		{
			if (view != null)
				view.Visibility = visible ? ViewStates.Visible : ViewStates.Gone;
		}

		#region IIntroView

		/// <summary>
		/// Explicit because ISignInView also declares SignInActivated. This one is
		/// show_signin_button, which switches forms; the ISignInView one is the real sign-in
		/// button.
		/// </summary>
		event EventHandler IIntroView.SignInActivated {
			add { show_signin_button.Click += value; }
			remove { show_signin_button.Click -= value; }
		}

		public event EventHandler BadNewsActivated {
			add { show_bad_news_button.Click += value; }
			remove { show_bad_news_button.Click -= value; }
		}

		public event EventHandler ChooseServerActivated {
			add { dev_server_options.Click += value; }
			remove { dev_server_options.Click -= value; }
		}

		public void SetVisibleControls (IntroAction controls)
		{
			// For example, SignIn shows signin_controls and hides signup_controls. Any value other
			// than SignIn or SignUp hides both forms.
			SetVisible (signin_controls, controls == IntroAction.SignIn);
			SetVisible (signup_controls, controls == IntroAction.SignUp);
		}

		public void SetVisibleButton (IntroAction button)
		{
			SetVisible (show_signin_controls, button == IntroAction.SignIn);
			SetVisible (show_signup_controls, button == IntroAction.SignUp);
		}

		public void ShowDevServerOptions (bool show)
		{
			SetVisible (dev_server_options, show);
		}

		public void SetDevServerText (string text)
		{
			dev_server_options.Text = text;
		}

		public void SetSubscriptionExtraInfoText (string text)
		{
			subscription_extra_info_text.Text = text;
		}

		public void SetHeadingText (string text)
		{
			heading.Text = text;
		}

		public void SetSubscribeButtonText (string text)
		{
			subscribe_button.Text = text;
		}

		public void SetForgotPasswordVisible (bool visible)
		{
			SetVisible (forgot_password_button, visible);
		}

		#endregion

		#region ISignInView

		event EventHandler ISignInView.SignInActivated {
			add { signin_button.Click += value; }
			remove { signin_button.Click -= value; }
		}

		string ISignInView.Email {
			get { return signin_email_input.Text; }
			set { signin_email_input.Text = value; }
		}

		public string Password {
			get { return password_input.Text; }
			set { password_input.Text = value; }
		}

		public event EventHandler ForgotPasswordActivated {
			add { forgot_password_button.Click += value; }
			remove { forgot_password_button.Click -= value; }
		}

		public event EventHandler LoginChanged;

		public event EventHandler PasswordChanged;

		public void OnAuthenticationStarted ()
		{
			SetVisible (progress, true);
			// The button stays disabled until OnAuthenticationFinished, which re-enables it
			// whatever the success flag says.
			signin_button.Enabled = false;
		}

		public void OnAuthenticationFinished (bool success)
		{
			SetVisible (progress, false);
			signin_button.Enabled = true;
		}

		public void SetSignInButtonEnabled (bool enabled)
		{
			signin_button.Enabled = enabled;
		}

		public void NavigateToUri (Uri uri)
		{
			NavigationManager.NavigateToExternalUri (uri);
		}

		/// <summary>
		/// Opens the first screen of the signed-in app as a top view.
		/// </summary>
		public void DoInitialNavigation (IDictionary<string, string> extras)
		{
			// Copies the extras, so the caller's dictionary is left unchanged, and null gives an
			// empty set. For example, {key: x} becomes {key: x, EXTRAS_TOP_VIEW: "True"}.
			// BaseFragment.OnCreateView compares that value with true.ToString() to make the
			// action bar proxy a top view.
			var top_extras = extras == null ? new Dictionary<string, string> () : new Dictionary<string, string> (extras);
			top_extras [NavigationManager.EXTRAS_TOP_VIEW] = true.ToString ();
			NavigationManager.Navigate (NavigationManager.GetInitialNavigationViewType (), top_extras);
		}

		#endregion

		#region ISignUpView

		string IEmailView.Email {
			get { return signup_email_input.Text; }
			set { signup_email_input.Text = value; }
		}

		public event EventHandler EmailTextFieldChanged;

		public event EventHandler SignUpVerificationActivated {
			add { signup_button.Click += value; }
			remove { signup_button.Click -= value; }
		}

		public void OnVerificationStarted ()
		{
			SetVisible (progress, true);
			// Disabled until OnVerificationFinished, which re-enables it on success and on failure
			// alike.
			signup_button.Enabled = false;
		}

		public void OnVerificationFinished (bool success)
		{
			SetVisible (progress, false);
			signup_button.Enabled = true;
		}

		public void SetSignUpButtonEnabled (bool enabled)
		{
			signup_button.Enabled = enabled;
		}

		#endregion

		#region IFacebookSignInView

		public event EventHandler FacebookSignInActivated {
			add { facebook_signin.Click += value; }
			remove { facebook_signin.Click -= value; }
		}

		public event EventHandler<FacebookAuthClickedEventArgs> FacebookAuthActivated;
		public event EventHandler<FacebookLoggedInEventArgs> FacebookFinished;
		public event EventHandler FacebookFailed;
		public event EventHandler FacebookCancelled;
		public event EventHandler<RequiredPermissionsNotGrantedEventArgs> FacebookRequiredPermissionsNotGranted;

		void OnFacebookSignInClick (object sender, EventArgs args)
		{
			var handler = FacebookAuthActivated;
			if (handler != null)
				handler (this, new FacebookAuthClickedEventArgs { IsSigningIn = signin_controls.Visibility == ViewStates.Visible });
		}

		/// <summary>
		/// Opens Facebook's login for the read permissions; the connect service asks for the
		/// required and write permissions after it and reports the token.
		/// </summary>
		public void StartFacebookRegistration (string[] readPermissions, string[] writePermissions)
		{
			// Any open session is closed and its token information cleared first, so each attempt
			// starts a new login rather than reusing a stored token.
			if (Xamarin.Facebook.Session.ActiveSession != null)
				Xamarin.Facebook.Session.ActiveSession.CloseAndClearTokenInformation ();

			// Any previous service is detached before the new one is attached, so at most one set
			// of handlers is live at a time.
			DestroyFacebookConnectService ();
			facebook_connect_service = new FacebookConnectService (this, writePermissions, facebook_required_permissions, true);
			facebook_connect_service.FacebookFinished += OnFacebookFinished;
			facebook_connect_service.FacebookFailed += OnFacebookFailed;
			facebook_connect_service.FacebookCancelled += OnFacebookCancelled;
			facebook_connect_service.FacebookRequiredPermissionsNotGranted += OnFacebookRequiredPermissionsNotGranted;
			// The fragment is passed along with the activity, and login results come back through
			// this fragment's OnActivityResult.
			Xamarin.Facebook.Session.OpenActiveSession (Activity, this, true, readPermissions, facebook_connect_service);
		}

		public void SetFacebookLoading (bool loading)
		{
			SetVisible (facebook_signin_progress, loading);
			// Null-checked so the call does nothing once the view is gone.
			if (facebook_signin != null)
				facebook_signin.Enabled = !loading;
		}

		public void SetRequiredPermissions (string[] requiredPermissions)
		{
			facebook_required_permissions = requiredPermissions;
		}

		public override void OnActivityResult (int requestCode, int resultCode, Intent data)
		{
			base.OnActivityResult (requestCode, resultCode, data);
			// Every result, whatever its request code, goes to the active session when one exists.
			var session = Xamarin.Facebook.Session.ActiveSession;
			if (session != null)
				session.OnActivityResult (Activity, requestCode, resultCode, data);
		}

		void OnFacebookFinished (object sender, FacebookLoggedInEventArgs args)
		{
			// The service is dropped before the event is raised. A handler that starts a new
			// attempt therefore gets a new service that this cleanup will not then remove.
			DestroyFacebookConnectService ();
			var handler = FacebookFinished;
			if (handler != null)
				handler (this, args);
		}

		void OnFacebookFailed (object sender, EventArgs args)
		{
			DestroyFacebookConnectService ();
			FacebookFailed.SafeRaise (this);
		}

		void OnFacebookCancelled (object sender, EventArgs args)
		{
			DestroyFacebookConnectService ();
			FacebookCancelled.SafeRaise (this);
		}

		void OnFacebookRequiredPermissionsNotGranted (object sender, RequiredPermissionsNotGrantedEventArgs args)
		{
			DestroyFacebookConnectService ();
			var handler = FacebookRequiredPermissionsNotGranted;
			if (handler != null)
				handler (this, args);
		}

		void DestroyFacebookConnectService ()
		{
			// Returns at once when no attempt is in progress, so every outcome handler and
			// DestroyView can call it without checking first.
			if (facebook_connect_service == null)
				return;
			facebook_connect_service.FacebookFinished -= OnFacebookFinished;
			facebook_connect_service.FacebookFailed -= OnFacebookFailed;
			facebook_connect_service.FacebookCancelled -= OnFacebookCancelled;
			facebook_connect_service.FacebookRequiredPermissionsNotGranted -= OnFacebookRequiredPermissionsNotGranted;
			facebook_connect_service = null;
		}

		#endregion
	}
}
