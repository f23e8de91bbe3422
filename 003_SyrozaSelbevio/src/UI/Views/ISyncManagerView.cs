/*
 * Lists the sources being synced, with two status lines, a progress indicator, a sync button that
 * the presenter enables and labels, and a footer it can hide.
 */
namespace Syroza.Selbevio.UI.Views
{
    using Syroza;
    using Syroza.Data;
    using Syroza.Selbevio.Data;
    using Syroza.Selbevio.Data.Models;
    using Syroza.Selbevio.Net;
    using Syroza.Selbevio.UI.Presenters;

    using System;

    public interface ISyncManagerView : IListModelView<Source>, IContextMenuView, IHeaderedView
    {
        void SetPrimaryStatusText(string primary);
        void SetSecondaryStatusText(string secondary);
        /// <summary>
        /// progress defaults to 0 when left out.
        /// </summary>
        void SetProgress(bool visible, bool isIndeterminate, int progress = 0);

        event EventHandler SyncButtonActivated;
        void SetSyncButtonEnabled(bool enabled);
        void SetSyncButtonText(string text);
        void SetFooterHidden(bool hidden);
    }
}
