/*
 * Reuses the StartTrialFragment screen but attaches an UnlimitedUpsellPresenter, passing along an
 * optional upsellReason argument.
 */
using System.Collections.Generic;
using Android.Views;
using Android.OS;
using Android.App;
using Android.Content;
using Android.Widget;

using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;
using Selbevio.Android.Activities;


namespace Selbevio.Android.Fragments {
    /// <summary>
    /// Fragment for IAP Unlimited upsell with print/past exp messaging.
    /// </summary>

    public class UnlimitedUpsellFragment : StartTrialFragment, IUnlimitedUpsellView {
        public static string TAG = "UnlimitedUpsellFragment";


        public UnlimitedUpsellFragment() : base()
        {
        }

        /// <summary>
        /// Empty body: the prompt is ignored by this view.
        /// </summary>
        public void SetIapPrompt(string prompt)
        {
        }

        protected override void CreatePresenters (Bundle savedInstanceState) {
            Bundle args = Arguments;
            Dictionary<string, string> extras = new Dictionary<string, string>();
            // Only the upsellReason key is copied. When the arguments are missing, the presenter
            // gets an empty dictionary, never null.
            if (args != null && args.ContainsKey("upsellReason"))
            {
                extras.Add("upsellReason", args.GetString("upsellReason"));
            }
            // The lambda captures extras, so the presenter receives the dictionary built above.
            AddPresenter (() => new UnlimitedUpsellPresenter(this, extras));
        }
    }
}
