/*
 * Contract for showing a billing-failure notice and recording whether the user dismissed it for
 * now or for good.
 */
namespace Syroza.Selbevio
{
    using System;

    public interface IBillingNotificationService
    {
        void ShowNotificationIfBillingFailure();
        void NotificationDismissedPermanently();
        void NotificationDismissedTemporarily();
        TimeSpan NotificationMaxTimeSpan { get; }
        TimeSpan NotificationNextTimeSpan { get; }
    }
}
