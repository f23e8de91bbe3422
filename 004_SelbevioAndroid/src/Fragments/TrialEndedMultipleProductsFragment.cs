/*
 * Shows a transparent modal that lists purchasable products side by side, with a headline, a
 * message and an optional free-stations button. CreatePresenters attaches a
 * TrialEndedMultipleProductsPresenter, which is handed this fragment as its view. CreateView must
 * run before any of the view calls: the Set methods read root_view and free_stations_button, and
 * the two button event accessors only forward handlers to buttons that exist when the handler is
 * added. Subclasses change the layout and close-button visibility through Layout and
 * ShowCloseButton.
 */
using Android.App;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Widget;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;

namespace Selbevio.Android.Fragments {
    public class TrialEndedMultipleProductsFragment : BaseFragment, ITrialEndedMultipleProductsView {
        View root_view;
        View close_button;
        TextView free_stations_button;

        public virtual int Layout {
            get { return Resource.Layout.fragment_trial_products; }
        }

        public override int ModalLayoutResource {
            get { return Resource.Layout.fragment_modal_nobar; }
        }

        public override bool ReloadOnOrientationChange {
            get { return true; }
        }

        public override bool ShouldBeTransparent {
            get { return true; }
        }

        public virtual bool ShowCloseButton {
            get { return false; }
        }

        protected override void CreatePresenters (Bundle savedInstanceState) {
            AddPresenter (() => new TrialEndedMultipleProductsPresenter (this));
        }

        protected override View CreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            root_view = inflater.Inflate (Layout, container, false);

            free_stations_button = root_view.FindViewById<TextView>(Resource.Id.free_stations);
            free_stations_button.CompoundDrawablePadding = Resources.GetDimensionPixelSize (Resource.Dimension.small_padding);
            // Puts an external-link icon on the right side of the free stations label; the zero
            // resource ids mean no drawable on the other three sides.
            free_stations_button.SetCompoundDrawablesWithIntrinsicBounds (0, 0, Resource.Drawable.icon_external, 0);

            // The close button belongs to the ModalFragmentWrapper parent, so it is only looked up
            // when the fragment is shown modally.
            if (this.IsModal) {
                ModalFragmentWrapper wrapper = (ModalFragmentWrapper) ParentFragment;
                if (wrapper != null) {
                    close_button = wrapper.CloseButton;

                    // Tablet horizontal has no top action bar so change close button margins for that orientation.
                    if (close_button.Parent is ViewGroup && !Selbevio.Android.Util.DeviceHelper.IsTablet && Selbevio.Android.Util.DeviceHelper.IsLandscape) {
                        ((ViewGroup)close_button.Parent).Visibility = ShowCloseButton ? ViewStates.Visible : ViewStates.Gone;
                    }

                    // In this class ShowCloseButton is false, so the button is hidden;
                    // UpgradeMultipleProductsFragment overrides it to show the button.
                    if (close_button != null) {
                        close_button.Visibility = ShowCloseButton ? ViewStates.Visible : ViewStates.Gone;
                    }
                }
            }

            return root_view;
        }

        protected override void DestroyView() {
        }

        public void SetHeadlineAndMessage (string headline, string message) {
            TextView headline_view = root_view.FindViewById<TextView> (Resource.Id.headline_label);
            headline_view.Text = headline;

            TextView subtitle_view = root_view.FindViewById<TextView> (Resource.Id.subtitle_label);
            subtitle_view.Text = message;
        }

        public void SetFreeStationMessage(bool enabled) {
            free_stations_button.Visibility = enabled ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// A handler added before CreateView has set close_button, or when the fragment is not
        /// modal, is dropped; nothing is queued for later.
        /// </summary>
        public event System.EventHandler CloseButtonActivated {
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

        /// <summary>
        /// Same rule as CloseButtonActivated: handlers only reach the button once CreateView has
        /// found it.
        /// </summary>
        public event System.EventHandler FreeStationsActivated {
            add {
                if (free_stations_button != null) {
                    free_stations_button.Click += value;
                }
            }
            remove {
                if (free_stations_button != null) {
                    free_stations_button.Click -= value;
                }
            }
        }

        /// <summary>
        /// Not raised here. SetUpgradeProducts copies the event's current delegate into each
        /// UpsellView, so only handlers subscribed before that call are invoked.
        /// </summary>
        public event System.EventHandler<UpgradedActivatedEventArgs> UpgradeActivated;

        public void SetUpgradeProducts(System.Collections.Generic.List<ProductDescription> products) {
            // A null or empty list leaves any existing product views untouched.
            if (products == null || products.Count == 0) {
                return;
            }

            LinearLayout layout = root_view.FindViewById<LinearLayout>(Resource.Id.upsell_options);

            foreach (var product in products) {
                // Width 0 with weight 1.0 gives every product an equal share of the width, e.g. a
                // third each for three products.
                LinearLayout.LayoutParams parms = new LinearLayout.LayoutParams (0, ViewGroup.LayoutParams.FillParent, 1.0f);

                Selbevio.Android.UI.UpsellView upsell = new UI.UpsellView(this.Activity);
                upsell.Product = product;
                upsell.Upsold = UpgradeActivated;

                // Views are appended, so calling this twice adds a second set of products rather
                // than replacing the first.
                layout.AddView (upsell, parms);
            }
        }
    }
}
