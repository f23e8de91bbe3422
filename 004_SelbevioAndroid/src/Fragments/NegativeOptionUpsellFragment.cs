/*
 * Shows a modal upsell screen whose headline, message and button clicks are driven by a
 * NegativeOptionUpsellPresenter. CreatePresenters passes the optional upsellReason argument to the
 * presenter. CreateView inflates the layout and, when modal, borrows the close button from the
 * parent wrapper. The two events forward to those buttons' Click, and since the buttons are found
 * only in CreateView, text updates and subscriptions work only once the view exists.
 */
using Android.OS;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;
using Android.Widget;
using Android.Views;
using Android.Content.Res;
using Android.Content;
using Android.Net;

using System;
using System.Collections.Generic;

namespace Selbevio.Android.Fragments
{

    public class NegativeOptionUpsellFragment : BaseFragment, INegativeOptionUpsellView
    {
		private View root_view;
		private View close_button;
		private Button upgrade_button;

		private TextView headline_textview;
		private TextView secondary_textview;
		

        public NegativeOptionUpsellFragment()
        {
        }

		/// <summary>
		/// Layout of the wrapper that the base class places this fragment inside when it is shown
		/// modally.
		/// </summary>
		public override int ModalLayoutResource
		{
			get
			{
				return Resource.Layout.modal_fragment_wrapper;
			}
			// base class handles ShouldBeModal
		}

		public override bool ReloadOnOrientationChange
		{
			get
			{
				return true;
			}
		}

		protected override void CreatePresenters(Bundle savedInstanceState)
		{
			base.CreatePresenters(savedInstanceState);

		    var args = Arguments;
            // Stays empty when no arguments or no upsellReason key were supplied, so the presenter
            // gets a dictionary, never null.
            var extras = new Dictionary<string, string>();
            if (args != null && args.ContainsKey("upsellReason"))
            {
                extras.Add("upsellReason", args.GetString("upsellReason"));
            }
		    
			// Passed as a factory, so the base class decides when the presenter is built.
			AddPresenter(() => new NegativeOptionUpsellPresenter(this, extras));
		}

		protected override View CreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// Not attached to container here; the fragment machinery adds the returned view
			// itself.
			root_view = inflater.Inflate(Resource.Layout.negative_upsell_layout_fragment, container, false);

			upgrade_button = root_view.FindViewById<Button>(Resource.Id.negative_upsell_layout_upgrade_button);
			upgrade_button.SetText(2131165365); // start a free trial

			headline_textview = root_view.FindViewById<TextView>(Resource.Id.negative_upsell_layout_headline);
			secondary_textview = root_view.FindViewById<TextView>(Resource.Id.negative_upsell_layout_message);

			var overflow = root_view.FindViewById<ImageView>(Resource.Id.negative_upsell_layout_all_plans_overflow);
            overflow.SetImageResource(Resource.Drawable.overflow_white);

			if (IsModal)
			{
				// When modal, the parent is the wrapper fragment, which owns the close button
				// shown around this layout.
				var modal_wrapper = (ModalFragmentWrapper)this.ParentFragment;
				close_button = modal_wrapper.CloseButton;
			}

			return root_view;
		}

        #region INegativeOptionUpsellView Implementation
		public void SetTrialInfo(string headline, string message)
		{
			headline_textview.Text = headline;
			secondary_textview.Text = message;
		}
        #endregion

		protected override void DestroyView()
		{
            
		}

		public event EventHandler CloseButtonActivated
		{
			// A handler added while close_button is still null, either before CreateView or when
			// the fragment is not modal, is dropped without error.
			add
			{
				if (close_button != null)
				{
					close_button.Click += value;
				}
			}
			remove
			{
				if (close_button != null)
				{
					close_button.Click -= value;
				}
			}
		}

		public event EventHandler UpgradeButtonActivated
		{
			// Same rule as the close button: subscribing before CreateView has found the upgrade
			// button has no effect.
			add
			{
				if (upgrade_button != null)
				{
					upgrade_button.Click += value;
				}
			}
			remove
			{
				if (upgrade_button != null)
				{
					upgrade_button.Click -= value;
				}
			}
		}
    }
}
