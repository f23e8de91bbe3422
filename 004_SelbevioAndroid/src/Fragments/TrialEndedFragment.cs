/*
 * Shows a transparent modal screen after a trial has ended, with a headline, a message, a
 * subscribe button and an optional free stations link, all driven by a TrialEndedPresenter.
 * CreateView finds the buttons and, when modal, takes the close button from the parent wrapper.
 * The presenter then fills the text through the view interface and subscribes to the click events.
 * Every event accessor checks its button for null, so handlers added before CreateView runs are
 * lost without error.
 */
using System;
using Android.OS;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;
using Android.Widget;
using Android.Views;
using Android.Content.Res;
using Android.Content;
using System.Collections.Generic;

namespace Selbevio.Android.Fragments
{
    public class TrialEndedFragment : BaseFragment, ITrialEndedView
    {
		private View root_view;
		private View close_button;
		private Button subscribe_button;
		/// <summary>
		/// A TextView used as a button, with a play icon placed to the right of its label.
		/// </summary>
		private TextView free_stations_button;

        public TrialEndedFragment() : base()
        {
        }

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

		/// <summary>
		/// Lets the content behind this modal screen show through.
		/// </summary>
		public override bool ShouldBeTransparent
		{
			get
			{
				return true;
			}
		}

		protected override void CreatePresenters(Bundle savedInstanceState)
		{
			base.CreatePresenters(savedInstanceState);

			AddPresenter(() => new TrialEndedPresenter(this));
		}

		protected override View CreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			root_view = inflater.Inflate(Resource.Layout.trial_ended_fragment_layout, container, false);

			subscribe_button = root_view.FindViewById<Button>(Resource.Id.trial_ended_fragment_layout_subscribe_button);
			subscribe_button.SetText(Resource.String.upsell_button_title);

			var graphic = root_view.FindViewById<ImageView>(Resource.Id.trial_ended_fragment_layout_graphic);
			graphic.SetImageResource(Resource.Drawable.trial_ended_circle);

            free_stations_button = root_view.FindViewById<TextView>(Resource.Id.trial_ended_fragment_layout_free_stations_button);
            // Gap in pixels between the label and the icon set on the next line.
            free_stations_button.CompoundDrawablePadding = Resources.GetDimensionPixelSize(Resource.Dimension.additional_element_padding);
            // Arguments are left, top, right and bottom resource ids, where 0 means no drawable,
            // so only the right slot gets the icon.
            free_stations_button.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.play_green, 0);

            if (IsModal)
            {
                var modal_wrapper = (ModalFragmentWrapper)ParentFragment;
                // Covers a modal flag with no parent fragment; casting null yields null rather
                // than throwing.
                if (modal_wrapper != null)
                {
                    close_button = modal_wrapper.CloseButton;
                }
            }

			return root_view;
		}

        #region ITrialEndedView Implementation
		public void SetHeadlineAndMessage(string headline, string message)
		{
			// Looks the text views up on every call instead of caching them, so root_view must
			// already be inflated.
			var headline_textview = root_view.FindViewById<TextView>(Resource.Id.trial_ended_fragment_layout_headline);
			headline_textview.Text = headline;
			var secondary_textview = root_view.FindViewById<TextView>(Resource.Id.trial_ended_fragment_layout_message);
			secondary_textview.Text = message;
		}

		public void SetFreeStationMessage(bool enabled)
		{
			// Gone, unlike Invisible, also frees the link's space in the layout.
			free_stations_button.Visibility = enabled 
				? ViewStates.Visible : ViewStates.Gone;
		}
        #endregion

		protected override void DestroyView()
		{
            
		}

		public event EventHandler CloseButtonActivated
		{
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

		public event EventHandler SubscribeActivated
        {
			add
			{
				if (subscribe_button != null)
				{
					subscribe_button.Click += value;
				}
			}
			remove
			{
				if (subscribe_button != null)
				{
					subscribe_button.Click -= value;
				}
			}
        }

		public event EventHandler FreeStationsActivated
		{
			add
			{
				// As with the other buttons, this link exists only after CreateView, and earlier
				// subscriptions are ignored.
				if (free_stations_button != null)
				{
					free_stations_button.Click += value;
				}
			}
			remove
			{
				if (free_stations_button != null)
				{
					free_stations_button.Click -= value;
				}
			}
		}

		#region IUpsellView implementation

		public event EventHandler<Syroza.Selbevio.UI.Views.UpgradedActivatedEventArgs> UpgradeActivated
		{
			add
			{
			}

			remove
			{
			}
		}

		public void SetUpgradeProducts(List<ProductDescription> products)
		{
		}
		#endregion
	}
}
