/*
 * Shows the start-trial screen as a transparent modal: the fragment's arguments feed a
 * StartTrialPresenter, which sets the headline, message and button text through the
 * IStartTrialView setters and listens on the two events. Those events forward straight to the
 * widgets' Click, so they only take effect once CreateView has found the widgets.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Selbevio.Android.Activities;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;
using Selbevio.Android.UI;
using Util;

namespace Selbevio.Android.Fragments
{
	public class StartTrialFragment : BaseFragment, IStartTrialView
	{
		View root_view;
		View close_button;
		Button start_trial_button;

		public StartTrialFragment ()
		{}

		public override int ModalLayoutResource {
			get { return Resource.Layout.modal_fragment; }
		}

		public override bool ReloadOnOrientationChange {
			get { return true; }
		}

		public override bool ShouldBeTransparent {
			get { return true; }
		}

        protected override void CreatePresenters(Bundle savedInstanceState)
		{
            base.CreatePresenters (savedInstanceState);

			var arguments = Arguments;
			 
			// Only the upsellReason argument is passed on; a missing Arguments bundle or key gives
			// the presenter an empty dictionary rather than null.
			var extras = new Dictionary<string, string>();
			if (arguments != null) {
				if (arguments.ContainsKey("upsellReason")) {
					extras.Add("upsellReason", Arguments.GetString("upsellReason"));
				}
			}

			AddPresenter<StartTrialPresenter>(() => new StartTrialPresenter(this, extras));
		}

        protected override View CreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			root_view = inflater.Inflate(Resource.Layout.trial_layout, container, false);

			start_trial_button = root_view.FindViewById<Button>(Resource.Id.trial_button);

			// finds close button of the modal fragment
			if (IsModal) {
				// The cast assumes a modal instance is hosted by ModalFragmentWrapper; any other
				// parent fragment makes it throw InvalidCastException.
				var mfw = (ModalFragmentWrapper)ParentFragment;
				close_button = mfw.CloseButton;
			}

			return root_view;
		}

		public void SetHeadlineAndMessage(string headline, string message)
		{
			// Reads views from root_view, so it can only be called after CreateView has inflated
			// the layout.
			var text = root_view.FindViewById<TextView>(Resource.Id.trial_headline);
			text.Text = headline;

			text = root_view.FindViewById<TextView>(Resource.Id.trial_message);
			text.Text = message;
		}

		public void SetTrialButtonText(string text)
		{
			if (start_trial_button != null) {
				start_trial_button.Text = text;
			}
		}

		/// <summary>
		/// Left empty, and base.DestroyView is not called, so nothing is released here.
		/// </summary>
		protected override void DestroyView() {
			// need to override this separately b/c this fragment isn't a child of a list page
		}

		public event EventHandler CloseButtonActivated {
			// A handler added while close_button is null (before CreateView, or when not modal) is
			// dropped, and removing it then does nothing either.
			add {
				if (close_button != null) {
					close_button.Click += value;
				}
			}
			remove {
				if (close_button != null) {
					close_button.Click -= value;
				}
			}
		}

		public event EventHandler StartTrialActivated {
			add { 
				if (start_trial_button != null) {
					start_trial_button.Click += value;
				}
			}
			remove {
				if (start_trial_button != null) {
					start_trial_button.Click -= value;
				}
			}
		}
	}
}
