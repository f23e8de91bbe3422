/*
 * Builds the marketing descriptions of two subscription products from session-wide state: the
 * pricing table, device type, the current user's trial eligibility and, for Select, the download
 * limit. Each static property builds a fresh value on every access. The price line mentions a
 * trial length only when the current user can get the negative option trial; that length comes
 * from the user's subscription timeline, with 30 days as the fallback. Missing pricing still
 * yields a description, with an empty price inside the localized template and a default
 * ProductPricing.
 */
using System.Collections.Generic;
using System.Text;
using Syroza.Selbevio.Local;
using Syroza.Selbevio.Localization;

namespace Syroza.Selbevio.Data {
    public struct ProductDescription {
        public string Title;
        public string Description;
        public List<ProductFeature> Features;
        public string Price;
        public ProductPricing PricingInfo;
        
        /// <summary>
        /// isSelectProduct picks which timeline query supplies the trial; no user, no timeline or a
        /// null result keeps the 30-day fallback, and the number is formatted for display by
        /// SelbevioCatalog.
        /// </summary>
        private static string GetFormattedNegativeOptionLength (bool isSelectProduct)
        {
            int trial_length = 30;   // default to 30 days
            if (Session.CurrentUser != null && Session.CurrentUser.FutureSubscriptionTimeline != null) {
                FutureSubscriptionTimeline timeline = Session.CurrentUser.FutureSubscriptionTimeline;
                EligibleTrialInformation info = isSelectProduct ? 
                                timeline.GetSelectNegativeOptionTrialInformation()
                                : timeline.GetNegativeOptionTrialInformation();
                if (info != null) {
                    trial_length = info.TrialLength;
                }
            }
            return SelbevioCatalog.GetFormattedNumber(trial_length);
        }
        
        /// <summary>
        /// Prices from the "plus" entry; Android shows StandardPrice and other devices Price. An
        /// eligible user sees "{price}/month after {days} days", anyone else "{price}/month". Three
        /// features are marked available and full on-demand streaming is marked unavailable.
        /// </summary>
        public static ProductDescription SelectProduct {
            get {
                // get the per-month pricing info
                string price_string = string.Empty;
                var select_info = new ProductPricing();
                // When the table is null or lacks "plus", price_string stays empty and select_info
                // a default ProductPricing, so the description still builds.
                if (Session.PricingInfo != null && Session.PricingInfo.ContainsKey("plus")) {
                    select_info = Session.PricingInfo["plus"];
                    price_string = Session.DeviceType == SelbevioDeviceType.Android ? select_info.StandardPrice : select_info.Price;
                } 
                // The download limit is embedded, formatted, in the third feature's text.
                int downloads = Session.SelectDownloadLimits;
                // mention the trial if the user is eligible for negative option
                string price = (Session.CurrentUser != null &&
                    Session.CurrentUser.CanGetNegativeOptionTrial) ?
                    // if negative option trial is available
                    Vernacular.Catalog.Format(
                        Vernacular.Catalog.GetString(
                            "{0}/month after {1} days",
                            "{0} is the price per month of the subscription, {1} is the length in days of the negative option"),
                        price_string,
                        GetFormattedNegativeOptionLength (true))
                    : // else, the regular price
                    Vernacular.Catalog.Format(
                        Vernacular.Catalog.GetString(
                            "{0}/month",
                            "{0} is the price per month of the subscription"),
                        price_string);
                
                // Description is not set here, so it stays null.
                return new ProductDescription () {
                    Title = Vernacular.Catalog.GetString("[product_name] Select", null),
                    Price = price,
                    Features = new List <ProductFeature>() {
                        new ProductFeature () {
                            Title = Vernacular.Catalog.GetString("Endless stations", null),
                            Available = true
                        }, new ProductFeature () {
                            Title = Vernacular.Catalog.GetString("No ads or skip limits", null),
                            Available = true
                        }, new ProductFeature () {
                            Title = SelbevioCatalog.GetNSongsAndReplaceThemUpToOnceADay(SelbevioCatalog.GetFormattedNumber(downloads)),
                            Available = true
                        }, new ProductFeature () {
                            Title = Vernacular.Catalog.GetString("Stream any song, album, or playlist", null),
                            Available = false
                        }
                    },
                    PricingInfo = select_info
                };
            }
        }
        
        /// <summary>
        /// Mirrors SelectProduct with the "unlimited" pricing entry and the non-Select trial query;
        /// all four features are available and the download feature is fixed text instead of a
        /// count.
        /// </summary>
        public static ProductDescription UnlimitedProduct {
            get {
                // get the per-month pricing info
                string price_string = string.Empty;
                var unlimited_info = new ProductPricing();
                if (Session.PricingInfo != null && Session.PricingInfo.ContainsKey("unlimited")) {
                    unlimited_info = Session.PricingInfo["unlimited"];
                    price_string = Session.DeviceType == SelbevioDeviceType.Android ? unlimited_info.StandardPrice : unlimited_info.Price;
                } 
                // mention the trial if the user is eligible for negative option
                string price = (Session.CurrentUser != null &&
                    Session.CurrentUser.CanGetNegativeOptionTrial) ?
                    // if negative option trial is available
                    Vernacular.Catalog.Format(
                        Vernacular.Catalog.GetString(
                            "{0}/month after {1} days",
                            "{0} is the price per month of the subscription, {1} is the length in days of the negative option"),
                        price_string,
                        GetFormattedNegativeOptionLength (false))
                    : // else, the regular price
                    Vernacular.Catalog.Format(
                        Vernacular.Catalog.GetString(
                            "{0}/month",
                            "{0} is the price per month of the subscription"),
                        price_string);
                
                return new ProductDescription () {
                    Title = Vernacular.Catalog.GetString("[product_name] Unlimited", null),
                    Price = price,
                    Features = new List <ProductFeature>() {
                        new ProductFeature () {
                            Title = Vernacular.Catalog.GetString("Endless stations", null),
                            Available = true
                        }, new ProductFeature () {
                            Title = Vernacular.Catalog.GetString("No ads or skip limits", null),
                            Available = true
                        }, new ProductFeature () {
                            Title = Vernacular.Catalog.GetString("Keep unlimited downloads", null),
                            Available = true
                        }, new ProductFeature () {
                            Title = Vernacular.Catalog.GetString("Stream any song, album, or playlist", null),
                            Available = true
                        }
                    },
                    PricingInfo = unlimited_info
                };
            }
        }
    }
}
