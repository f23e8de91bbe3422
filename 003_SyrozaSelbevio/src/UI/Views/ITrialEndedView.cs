/*
 * Single-product trial-ended upsell with subscribe and free-stations events. SetFreeStationMessage
 * turns the free-station message on or off.
 */
namespace Syroza.Selbevio.UI.Views
{
    using System;

    public interface ITrialEndedView : IUpsellView
    {
        event EventHandler SubscribeActivated;
        event EventHandler FreeStationsActivated;

        void SetHeadlineAndMessage(string headline, string message);

        void SetFreeStationMessage(bool enabled);
    }
}
