/*
 * Upsell screen offering a trial. The presenter sets the headline, message and button text, and
 * StartTrialActivated reports the tap.
 */
using System;
using Syroza.Selbevio.Data.Updates;
using Util;

namespace Syroza.Selbevio.UI.Views
{
    public interface IStartTrialView : IUpsellView
    {
        event EventHandler StartTrialActivated;

        void SetHeadlineAndMessage(string headline, string message);

        void SetTrialButtonText(string text);
    }
}
