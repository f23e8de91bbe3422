/*
 * Taste profile unlock flow. SetUnlockState switches between the four UnlockState values, and the
 * text setters and events match those states: remove and artist actions while locked, creating
 * text, station-ready navigate and change actions, and error text with try-again.
 */
using System;

namespace Syroza.Selbevio.UI.Views
{
    using global::Util;

    /// <summary>
    /// Locked is zero, so it is the default state.
    /// </summary>
    public enum UnlockState
    {
        Locked,
        Creating,
        Error,
        Unlocked
    }

    public interface IUnlockTasteProfileView : IBaseCatalogView, IListItemView<ListItem>
    {
        /// <summary>
        /// Carries the index of the entry to remove.
        /// </summary>
        event EventHandler<EventArgs<int>> RemoveActivated;
        event EventHandler<EventArgs<string>> ArtistActivated;
        event EventHandler NavigateActivated;
        event EventHandler ChangeActivated;
        event EventHandler TryAgainActivated;
        void SetUnlockCount(int unlockCount);
        void SetUnlockState(UnlockState state);
        void SetCreatingStationText(string text);
        void SetStationReadyText(string primaryText, string secondaryText, string navigateText, string changeText);
        void SetErrorText(string errorText, string tryAgainTitle);
        void StartSearch();
    }
}
