/*
 * Feed view of SpotlightListItem entries. Most of its events carry SpotlightContentEventArgs for
 * the item acted on. SetList, AddRangeToList and UpdateList set, extend or update the shown list.
 */
using System;
using System.Collections.Generic;
using Syroza.Selbevio.Data.Updates;
using Syroza.Selbevio.UI.Presenters;


namespace Syroza.Selbevio.UI.Views
{
    public interface ISpotlightView : IContextMenuView, IHeaderedView, IListView<SpotlightListItem>
    {
        event EventHandler<SpotlightContentEventArgs> ListItemActivated;
        event EventHandler<SpotlightContentEventArgs> ListItemActionActivated;
        event EventHandler<SpotlightContentEventArgs> ListItemFollowActionActivated;
        event EventHandler<SpotlightListItemEventArgs> ListItemHeaderActivated;
        /// <summary>
        /// Onboarding events: the artist picked first, and reporting data for that flow.
        /// </summary>
        event EventHandler<SpotlightArtistSelectedEventArgs> InitialArtistSelected;
        event EventHandler<SpotlightReportingEventArgs> InitialOnBoardingReporting;
        event EventHandler<SpotlightContentEventArgs> TasteProfileActivated;
        event EventHandler<SpotlightContentEventArgs> SearchActivated;
        event EventHandler<SpotlightContentEventArgs> ListItemSeen;
        event EventHandler<SpotlightContentEventArgs> ListItemLikeActivated;
        event EventHandler<SpotlightContentEventArgs> ListItemLikeCountActivated;
        event EventHandler<SpotlightContentEventArgs> ListItemReplyCountActivated;
        event EventHandler<SpotlightContentEventArgs> ListItemDateButtonActivated;
        /// <summary>
        /// Carries the raw image bytes of a new profile picture.
        /// </summary>
        event ProfilePictureChangedHandler ImageChanged;
        event EventHandler FindFriendsActivated;
        event EventHandler NavigateToTasteProfileUnlock;

        /// <summary>
        /// SetList sets the whole list, and AddRangeToList adds entries to it.
        /// </summary>
        void SetList(List<SpotlightListItem> list);
        void AddRangeToList(List<SpotlightListItem> list);
        void UpdateList(List<SpotlightListItem> list);
        void SetUserStationName(string name);
    }
}
