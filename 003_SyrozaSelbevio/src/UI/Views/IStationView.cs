/*
 * Station page contract. StationState and SetStationErrorText drive the error display, with
 * RetryActivated for a retry. The preset setters build a selector: a count of presets, labels at
 * the ends, per-index enabling and a current index. Other setters fill the artist names,
 * description, more-by row and attribution.
 */
namespace Syroza.Selbevio.UI.Views
{
    using Syroza;
    using Syroza.Selbevio.Data;
    using Syroza.Selbevio.UI.Presenters;

    using System;
    using System.Collections.Generic;

    public interface IStationView : IBaseCatalogView, IFavoriteableCatalog, IPlayableCatalog, IShareableCatalog
    {
        ListViewState StationState { get; set; }

        event EventHandler RetryActivated;

        /// <summary>
        /// canRetry decides whether a retry is offered; a tap on it comes back as RetryActivated.
        /// </summary>
        void SetStationErrorText(string primary, bool canRetry);
        void SetSectionList(IList<StationSection> sectionList);
        void SetArtistNames(IList<string> artistNames);
        void SetStationDescriptionText(string descriptionText);
        void SetMoreByMeta(string prefixText, string userOrArtistName, Uri iconUri);
        void SetShowMoreBy(bool showMoreBy);
        void SetHasArtistNames(bool hasArtistNames);
        void SetShowAttribution(bool showAttribution);
        /// <summary>
        /// Dims the artist names from startIndex to endIndex; LightAllArtistNames clears the
        /// dimming.
        /// </summary>
        void DimArtistNames(int startIndex, int endIndex);
        void LightAllArtistNames();
        /// <summary>
        /// Indexes passed to SetCurrentPresetIndex and SetPresetEnabled should fall within the
        /// count set here.
        /// </summary>
        void SetPresetCount(int count);
        void SetHasPresets(bool hasPresets);
        void SetCurrentPresetIndex(int index);
        void SetPresetLabels(string minLabel, string maxLabel);
        /// <summary>
        /// Reports the chosen preset in PresetSelectedArgs; taps on the minimum and maximum labels
        /// have their own events.
        /// </summary>
        event EventHandler<PresetSelectedArgs> PresetSelected;
        event EventHandler MinimumPresetLabelActivated;
        event EventHandler MaximumPresetLabelActivated;
        event EventHandler MoreRowActivated;
        void SetPresetEnabled(int index, bool enabled);
        void SetPresetMaxEnabled(bool enabled);
        void SetPresetMinEnabled(bool enabled);
        void SetStationAttributionSourceType(StationAttributionSourceType attributionType);
        void SetHasStationAttribution(bool hasAttribution);
        void SetShowCatalogLabels(bool showLabels);
    }
}
