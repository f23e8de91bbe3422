using System;

namespace Syroza.Selbevio.UI.Views
{
	/// <summary>
    /// A view for live radio.
	/// </summary>
	public interface ILiveRadioView : IBaseCatalogView, IFavoriteableCatalog, IPlayableCatalog, IShareableCatalog
	{
        /// <summary>
        /// A state separate from the catalog view's own, used for the live radio content.
        /// </summary>
        ListViewState LiveRadioState { get; set; }

        /// <summary>
        /// Sent when the user selects the 'Retry' button in the view
        /// </summary>
        event EventHandler RetryActivated;

        /// <summary>
        /// Sent when the user selects the 'More' button in the view
        /// </summary>
        event EventHandler MoreActivated;

        /// <summary>
        /// Sets the text displayed when the view is loading, e.g. 'loading'/'connecting' text.
        /// </summary>
        void SetLiveRadioErrorText(string primary, bool canRetry);

        /// <summary>
        /// Replaces every section of the station page at once.
        /// </summary>
        void SetSectionList(System.Collections.Generic.IList<LiveRadioSection> sectionList);
        void SetShowCatalogLabels(bool showLabels);
        void SetShowAbout(bool showAbout);
        void SetStationDescriptionText(string descriptionText);
        /// <summary>
        /// The prefix text, radio name and icon make up the 'more by' row; SetShowMoreBy toggles
        /// it.
        /// </summary>
        void SetMoreByMeta(string prefixText, string liveRadioName, Uri iconUri);
        void SetShowMoreBy(bool show);
    }
}
