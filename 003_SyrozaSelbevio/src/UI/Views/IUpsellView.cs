/*
 * Base for upsell screens: a close event and a Close call.
 */
namespace Syroza.Selbevio.UI.Views
{
    using System;

    public interface IUpsellView : IView
    {
        event EventHandler CloseButtonActivated;

        void Close();
    }
}
