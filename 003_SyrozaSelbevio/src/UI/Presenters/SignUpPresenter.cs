/*
 * Handles the first sign-up step: the sign-up button follows EmailValidation on the email field,
 * and activation checks the entered address with the web service. Activation stores the trimmed
 * email in the session and checks connectivity. It then runs a chain of callbacks from a
 * thread-pool thread: temporary app authentication, then the email check, then the invite check.
 * Each callback stops if the presenter has been disposed. The outcome is a dialog, a switch to the
 * sign-in view, the invalid-region view, or navigation to registration with the email passed as an
 * extra.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Hyena.Json;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.MobileCarrier;
using Syroza.Selbevio.MobileCarrier.Subscription;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.UI.Views;
using Syroza.Selbevio.Util;
using Vernacular;

namespace Syroza.Selbevio.UI.Presenters
{
	public class SignUpPresenter : Presenter<ISignUpView>
	{
		public SignUpPresenter (ISignUpView view) : base (view, null)
		{
			view.SignUpVerificationActivated += OnViewSignUpVerificationActivated;

			view.EmailTextFieldChanged += OnEmailTextFieldChanged;

			UpdateButtonEnabled ();
		}

		public override void Dispose ()
		{
			View.SignUpVerificationActivated -= OnViewSignUpVerificationActivated;
			View.EmailTextFieldChanged -= OnEmailTextFieldChanged;

			base.Dispose ();
		}

		void OnViewSignUpVerificationActivated (object sender, EventArgs e)
		{
			// A null or empty email becomes an empty string, so it falls through to the empty-form
			// dialog at the end instead of reaching the web service.
			var email = string.IsNullOrEmpty (View.Email) ? string.Empty : View.Email.Trim ();

			// The session email is set before the network check, so it keeps the entered value
			// even when sign-up stops there.
			Session.Email = email;

			Session.ForceConnectionAccessible ();
			if (!Session.IsSelbevioServiceAccessible) {
				DialogManager.Show (Localization.SelbevioCatalog.NoNetworkConnection,
				                    Localization.SelbevioCatalog.SignUpInNetworkConnectionMessage,
				                    true);
				return;
			}

			if (!string.IsNullOrEmpty (email)) {
				View.OnVerificationStarted ();

				ThreadPool.QueueUserWorkItem (_ => {
					if (Disposed) {
						return;
					}

					SelbevioServices.WebService.TemporaryApplicationAuthenticate (() => {
						if (Disposed) {
							return;
						}

						SelbevioServices.WebService.CheckEmailAddress (email, emailResult => {
							if (Disposed) {
								return;
							}


						if (emailResult.ServerResponseCode == ResponseCode.EmailAlreadyRegistered) {
								View.OnVerificationFinished (false);
								DialogManager.Show (Catalog.GetString ("Already Created Account"),
								                    Catalog.GetString ("You can sign in to [product_name] with your account info."),
								                    true);

								// We mocked the view back button in this case, so it doesn't know to go to back.
								IntroPresenter.ShowSignInView ((IIntroView) View);
								return;
							}
						else if (emailResult.ServerResponseCode == ResponseCode.InvalidEmail) {
								// The server's own explanation is preferred; the localized
								// fallback is used only when that message is null or empty.
								var reason = string.IsNullOrEmpty (emailResult.UserFriendlyErrorMessage) ? Localization.SelbevioCatalog.SignUpFormCouldNotVerifyEmailMessage : emailResult.UserFriendlyErrorMessage;
								View.OnVerificationFinished (false);
								DialogManager.Show (Localization.SelbevioCatalog.ErrorString,
								                    reason,
								                    true);
								return;
							}

							SelbevioServices.WebService.CheckInviteAllowed (result => {
								if (Disposed) {
									return;
								}

							// Success reports whether the request itself worked. Result, checked
							// next, is the actual allow/deny answer.
							if (!result.Success) {
									View.OnVerificationFinished (false);
									DialogManager.Show (Catalog.GetString ("Error"),
									                    Catalog.GetString ("[product_name] encountered an error. Please try again later."),
									                    true);
									return;
								}

							if (result.Result) {
									// The registration presenter receives the verified email
									// through this extras entry.
									var extras = new Dictionary <string, string> {
									{ NavigationManager.EXTRAS_EMAIL, email },
								};

									View.OnVerificationFinished (true);
									NavigationManager.Navigate (typeof (ISignUpRegistrationView), extras);
								} else {
									View.OnVerificationFinished (false);
									// The invalid-region view is shown first, and the dialog
									// appears over it.
									NavigationManager.Navigate (typeof (IInvalidRegionView));
									DialogManager.Show (Catalog.GetString ("[product_name] Not Available Yet."),
									                    Catalog.GetString ("[product_name] is not available in your country yet. Sign up to know when [product_name] is available in your country."),
									                    false);
								}
							});
						});
					});
				});	

			} else {
				DialogManager.Show (Localization.SelbevioCatalog.ErrorString,
				                    Localization.SelbevioCatalog.SignUpFormEmptyMessage,
				                    true);
			}
		}

		/// <summary>
		/// The button only reflects EmailValidation. The activation handler itself checks just for
		/// a non-empty email.
		/// </summary>
		void UpdateButtonEnabled ()
		{
			var enabled = EmailValidation.IsValid (View.Email);
			View.SetSignUpButtonEnabled (enabled);
		}

		void OnEmailTextFieldChanged (object sender, EventArgs e)
		{
			UpdateButtonEnabled ();
		}
	}
}
