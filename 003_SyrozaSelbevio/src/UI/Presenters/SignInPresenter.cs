/*
 * Drives the sign-in form: it fills the email and password from the session, keeps the sign-in
 * button in step with the fields, and starts authentication when the user asks. The session
 * reports its result through status-change events. OnSessionStatusChanged turns each status into
 * one UI action and runs it on the main thread, skipping it if the presenter was disposed in the
 * meantime. The status handler is attached on each sign-in attempt and detached once the status
 * leaves Connecting, so each attempt produces a single final outcome.
 */
using System;
using Syroza.Selbevio.UI.Views;
using Hyena;
using Hyena.Json;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.MobileCarrier;
using Syroza.Selbevio.MobileCarrier.Subscription;

namespace Syroza.Selbevio.UI.Presenters
{
	public class SignInPresenter : Presenter<ISignInView>
	{
		public SignInPresenter (ISignInView view, SessionImplementationBase session = null) : base (view, session)
		{
			// Didn't want to put this into base as Login may have other behaviors.
			view.Email = this.session.Email;
			// The field setters may raise LoginChanged or PasswordChanged, but those handlers are
			// only attached below, so the button state is set once by the explicit
			// UpdateButtonEnabled call at the end instead.
			view.Password = this.session.Password;

			view.SignInActivated += OnViewSignInActivated;
			view.ForgotPasswordActivated += OnForgotPasswordActivated;

			View.LoginChanged += OnTextChanged;
			View.PasswordChanged += OnTextChanged;

			UpdateButtonEnabled ();
		}

		public override void Dispose ()
		{
			// The handler may already be detached, either because it was never attached or because
			// a final status came in; removing a handler that is not attached has no effect on a
			// C# event.
			session.SessionStatusChanged -= OnSessionStatusChanged;

			View.SignInActivated -= OnViewSignInActivated;
			View.ForgotPasswordActivated -= OnForgotPasswordActivated;

			View.LoginChanged -= OnTextChanged;
			View.PasswordChanged -= OnTextChanged;

			base.Dispose ();
		}

		void OnTextChanged (object sender, EventArgs e)
		{
			UpdateButtonEnabled ();
		}

		void OnForgotPasswordActivated (object sender, EventArgs e)
		{
			View.NavigateToUri (Partner.GetUri ("/forgot-password/"));
		}

		void OnSessionStatusChanged (object sender, EventArgs e)
		{
			// While the status is Connecting, the handler stays attached to wait for the outcome.
			// Any other status is treated as final, even one that none of the branches below
			// handle.
			if (session.CurrentSessionStatus != SessionStatus.Connecting) {
				session.SessionStatusChanged -= OnSessionStatusChanged;
			}

			Action updateAction = null;
			if (session.CurrentSessionStatus == SessionStatus.Ready) {
				updateAction = () => {
					if (session.CurrentUser != null) {
						session.Metrics.SetMobileAppTrackingUserId (session.CurrentUser.ObjectKey.ToString ());
						session.Metrics.SendMobileAppTrackingEvent ("login");
					}

					// When carrier billing applies, navigation waits for the carrier subscription
					// call to finish. The outcome of that call is ignored; only disposal stops the
					// navigation.
					if (Session.SupportsTelusBilling && 
						MobileCarrierHelper.MobileCarrierType == MobileCarrierType.Telus) {
						SubscriptionHelper.SetTelusCarrierSubscription (
							(result) => {
								if (Disposed) {
									return;
								}
								DoInitialNavigation ();
							},
							SubscriptionOperation.StoreInfo
						);
					} else {
						DoInitialNavigation ();
					}
				};
			} else if (session.SelbevioServiceMaintenanceMode.Type == MaintenanceModeType.Unscheduled ||
			                    session.SelbevioServiceMaintenanceMode.Type == MaintenanceModeType.Scheduled) {
				updateAction = () => {
					View.OnAuthenticationFinished (false);
					DialogManager.Show (Localization.SelbevioCatalog.ErrorString,
					                    Localization.SelbevioCatalog.SignUpInNetworkConnectionMessage,
					                    true);
				};
			} else if (session.PreviousSessionStatus == SessionStatus.Connecting && session.CurrentSessionStatus == SessionStatus.Login) {
				updateAction = () => {
					View.OnAuthenticationFinished (false);
					DialogManager.Show (Localization.SelbevioCatalog.LoginErrorMessage,
					                    Localization.SelbevioCatalog.UserNamePasswordLoginFailedMessage,
					                    true);
				};
			}

			if (updateAction != null) {
				// Session events can arrive on a background thread, so view and dialog work is
				// marshalled to the main thread. The presenter may be disposed before the action
				// runs.
				ThreadAssist.ProxyToMain (() => {
					if (Disposed) {
						return;
					}

					updateAction ();
				});
			}
		}

		void UpdateButtonEnabled ()
		{
			// Example: the email "  " disables the button, but the password "  " counts as
			// entered, because only the email is checked for whitespace.
			var enabled = !string.IsNullOrWhiteSpace (View.Email) && !string.IsNullOrEmpty (View.Password);
			View.SetSignInButtonEnabled (enabled);
		}

		void DoInitialNavigation ()
		{
			if (this.View != null) {
				this.View.OnAuthenticationFinished (true);
			}
			this.View.DoInitialNavigation (null);
		}

		void OnViewSignInActivated (object sender, EventArgs e)
		{
			// Removing before adding means repeated taps leave exactly one handler attached
			// instead of stacking duplicates.
			session.SessionStatusChanged -= OnSessionStatusChanged;
			session.SessionStatusChanged += OnSessionStatusChanged;

			session.ForceConnectionAccessible ();
			// ForceConnectionAccessible runs first so that the accessibility flag reflects a fresh
			// check before it is read.
			if (!session.IsSelbevioServiceAccessible) {
				DialogManager.Show (Localization.SelbevioCatalog.NoNetworkConnection,
				                    Localization.SelbevioCatalog.SignUpInNetworkConnectionMessage,
				                    true);
				return;
			}

			if (string.IsNullOrEmpty (View.Email) || string.IsNullOrEmpty (View.Password)) {
				DialogManager.Show (Localization.SelbevioCatalog.ErrorString,
				                    Localization.SelbevioCatalog.LoginFormEmptyMessage,
				                    true);
				return;
			}

			this.View.OnAuthenticationStarted ();

			// Only the email is trimmed; the password is sent exactly as typed.
			var email = !string.IsNullOrEmpty (View.Email) ? View.Email.Trim () : string.Empty;
			var password = View.Password;
			session.Authenticate (email, password);
		}
	}
}
