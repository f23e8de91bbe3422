/*
 * Inflates the sign-up confirmation layout and attaches an EmailSentPresenter to it. When the Back
 * key is released and something is subscribed to BackActivated, the fragment raises that event for
 * the presenter instead of doing the default handling.
 */
using System;
using Android.OS;
using Android.Views;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;

namespace Selbevio.Android.Fragments
{
	/// <summary>
	/// Confirmation shown after the sign-up e-mail is sent; Back asks the presenter to close it.
	/// </summary>
	public class SignUpEmailSentFragment : BaseFragment, IEmailSentView
	{
		public SignUpEmailSentFragment ()
		{
		}

		protected override void CreatePresenters (Bundle savedInstanceState)
		{
			base.CreatePresenters (savedInstanceState);
			AddPresenter (() => new EmailSentPresenter (this));
		}

		protected override View CreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			return inflater.Inflate (Resource.Layout.signup_email_sent, container, false);
		}

		public override bool OnKeyUp (Keycode keyCode, KeyEvent keyEvent)
		{
			// Copying the delegate to a local means the null check and the call see the same
			// subscribers, even if one unsubscribes in between.
			var handler = BackActivated;
			if (keyCode == Keycode.Back && handler != null) {
				handler (this, EventArgs.Empty);
				// Returning true consumes the key, so base.OnKeyUp is not reached for Back.
				return true;
			}
			return base.OnKeyUp (keyCode, keyEvent);
		}

		public event EventHandler BackActivated;
	}
}
