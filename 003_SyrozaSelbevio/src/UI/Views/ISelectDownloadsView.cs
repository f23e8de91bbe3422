/*
 * Download-selection list of SelectDownloadListItem with a header and context menu. It raises
 * radio, manage, upsell, search, track-added and header events. It takes sync state, download
 * limit, station, header and footer texts, search visibility and per-item badge updates.
 */
using System;

namespace Syroza.Selbevio.UI.Views
{
	public interface ISelectDownloadsView : IListItemView<SelectDownloadListItem>, IListView<SelectDownloadListItem>, IHeaderedView, IContextMenuView
	{
		event EventHandler PersonalizedRadioActivated;
		event EventHandler ManageDownloadsActivated;
		event EventHandler UnlimitedUpsellActivated;
		event EventHandler SearchActivated;
        event TrackDownloadedAddedHandler TrackAdded;
        event EventHandler HeaderActionActivated;

		void BeginSearch();
		void SetSyncing(bool syncing);
		void SetDownloadLimit(int limit);
		void SetDownloadsStationText(string primary, string secondary);
		void SetHeaderImageUri(Uri uri);
		void SetSearchHidden(bool hidden);
		void SetFooterText(string primary, string secondary);
		/// <summary>
		/// The context menu is opened for a Source, together with its list index and
		/// caller-supplied data.
		/// </summary>
		void ShowContextMenu(Syroza.Selbevio.Data.Source source, int index, object userData);
		void UpdateBadgeStates(System.Collections.Generic.IList<SelectDownloadListItem> listItems);
    }
}
