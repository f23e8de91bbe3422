/*
 * Runs the screen that collects an email address and submits it to the web service, reporting
 * success by navigating to the confirmation view or failure with a dialog. The constructor
 * subscribes to the view's submit and text-change events and prefills the field from the session;
 * Dispose removes those subscriptions. Each edit enables the submit button only for a valid
 * address. A submit first checks that the service is reachable, then runs a temporary
 * authentication on a pool thread, then sends the email, and finally hands the outcome back to the
 * main thread.
 */
using System;
using System.Threading;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Localization;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.UI.Views;
using Syroza.Selbevio.Util;
using Hyena;

namespace Syroza.Selbevio.UI.Presenters
{
	public class InvalidRegionPresenter : Presenter<IInvalidRegionView>
	{
		public InvalidRegionPresenter (IInvalidRegionView view) : base (view)
		{
			view.SubmitEmailVerificationActivated += OnSubmitEmailVerificationActivated;
			view.EmailTextFieldChanged += OnEmailTextFieldChanged;

			view.Email = Session.Email;
		}

		public override void Dispose ()
		{
			View.SubmitEmailVerificationActivated -= OnSubmitEmailVerificationActivated;
			View.EmailTextFieldChanged -= OnEmailTextFieldChanged;

			base.Dispose ();
		}

		private void OnSubmitEmailVerificationActivated (object sender, EventArgs e)
		{
			// A null or empty field becomes string.Empty, and trimming turns a whitespace-only
			// entry into an empty string, so both end at the empty-form dialog at the bottom.
			string email = string.IsNullOrEmpty(View.Email) ? string.Empty : View.Email.Trim();
			Session.ForceConnectionAccessible();
			if (!Session.IsSelbevioServiceAccessible) {
				DialogManager.Show (SelbevioCatalog.NoNetworkConnection, SelbevioCatalog.SignUpInNetworkConnectionMessage, true);
				return;
			}
			if (!string.IsNullOrEmpty(email)) {
				// Paired with OnVerificationFinished in both result branches below, though neither
				// runs if the presenter is disposed first.
				View.OnVerificationStarted ();
				// Disposed is checked at each asynchronous step because the screen can close while
				// a request is pending.
				ThreadPool.QueueUserWorkItem (delegate {
					if (Disposed) {
						return;
					}
					// The submission is nested in this callback so it runs only after the
					// temporary authentication has completed.
					SelbevioServices.WebService.TemporaryApplicationAuthenticate (() => {
						if (Disposed) {
							return;
						}
						SelbevioServices.WebService.LetMeKnowWhenSelbevioIsAvailable ((SelbevioResult<bool> response) => {
							Action action;
							if (Disposed) {
								return;
							}

							// Only the action is chosen here; it runs on the main thread.
							if (response.Result){
								action = () => {
									View.OnVerificationFinished (true);
									NavigationManager.Navigate (typeof (IInvalidRegionEmailSubmittedView));
								};
							} else {
								action = () => {
									// Falls back to a generic message when the service gives no
									// user-facing text.
									string message = string.IsNullOrEmpty(response.UserFriendlyErrorMessage) ?
										Vernacular.Catalog.GetString ( "An error occurred while submitting. Please re-enter your email address.") :
										response.UserFriendlyErrorMessage;
									View.OnVerificationFinished (false);
									DialogManager.Show (SelbevioCatalog.ErrorString, 
									                    message,
									                    true);
								};
							}
							// View and dialog calls run on the main thread, and Disposed is
							// checked again because disposal can happen between queuing and
							// running.
							ThreadAssist.ProxyToMain ( () => {
								if (!Disposed) {
									action();
								}
							});
						}, email);
					}); // We have to authenticate as a temporary application
				});
				return;
			}
			DialogManager.Show (SelbevioCatalog.ErrorString, SelbevioCatalog.SignUpFormEmptyMessage, true);			
		}


		private void OnEmailTextFieldChanged (object sender, EventArgs e)
		{
			// Reruns on every edit, so the button tracks the current text.
			bool valid = EmailValidation.IsValid(View.Email);
			View.SetSubmitButtonEnabled(valid);
		}


	}
}
