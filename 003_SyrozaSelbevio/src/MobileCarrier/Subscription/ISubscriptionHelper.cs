/*
 * Contract for checking and buying a subscription, with a Telus carrier path. That path takes a
 * SubscriptionOperation and returns a JSON object through SelbevioResultCallback. String constants
 * name whether to suppress or show the redeem, error and gift-card dialogs.
 */
using System;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Net;
using Json = Hyena.Json;

namespace Syroza.Selbevio.MobileCarrier.Subscription 
{
    /// <summary>
    /// Numbering starts at 1, so default(SubscriptionOperation) is 0, which matches no member;
    /// StoreInfo is 3.
    /// </summary>
    public enum SubscriptionOperation { OptIn = 1, OptOut, StoreInfo };

    public static class SubscriptionStringConstants {
        public const string SuppressRedeemDialog = "suppress_redeem_dialog";
        public const string SuppressErrorDialog = "suppress_error_dialog";
        public const string SuppressGiftCardDialog = "suppress_gift_card_dialog";

        public const string ShowErrorDialog = "show_error_dialog";
        public const string ShowGiftCardDialog = "show_gift_card_dialog";
        public const string ShowRedeemDialog = "show_redeem_dialog";
    }

    public interface ISubscriptionHelper {
        bool ShouldReferUserToWebsite { get; }
        void CheckSubscription (Action OnSubscriptionButtonActivated);
        void Subscribe (Action<bool> callback, ProductPricing product);
        void SetTelusCarrierSubscription(SelbevioResultCallback<Json.JsonObject> callback, SubscriptionOperation operation);
        void ShowTelusGiftCardDialog ();
    }
}
