/*
 * Row model for a list that selects tracks to download. Each row is either an index-only
 * placeholder or a track row built from a Track, carrying a numbered title, the artist, an icon,
 * an explicit/clean marker and a source badge state.
 */
using System;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Localization;
using Syroza.Selbevio.UI;


namespace Syroza.Selbevio.UI
{
    public enum SelectDownloadListItemType
    {
        Placeholder,
        Track
    }

    public class SelectDownloadListItem : ListItem
    {
        /// <summary>
        /// Position used both to number the row's title text and to identify the row.
        /// </summary>
        public int Index;
        public SelectDownloadListItemType Type;
        public ExplicitState ExplicitState;
        public SourceBadgeState BadgeState;

        public SelectDownloadListItem (int index) : base ()
        {
            Index = index;
        }

        public static SelectDownloadListItem Placeholder (int index)
        {
            return new SelectDownloadListItem (index) {
                Type = SelectDownloadListItemType.Placeholder
            };
        }

        public static SelectDownloadListItem FromTrack (int index, Track track)
        {
            // A null track yields null rather than a placeholder, so callers must check the
            // result.
            if (track == null)
                return null;

            // With index 3 and a track named "Song", PrimaryText is "3. Song", the number
            // formatted by SelbevioCatalog. Explicit takes precedence over clean when both flags
            // are set.
            return new SelectDownloadListItem (index) {
                PrimaryText = string.Format ("{0}. {1}", SelbevioCatalog.GetFormattedNumber (index), track.Name),
                SecondaryText = track.ArtistDisplayName,
                IconUri = track.IconUri,
                Type = SelectDownloadListItemType.Track,
                ExplicitState = track.IsExplicit ? ExplicitState.Explicit : track.IsClean ? ExplicitState.Clean : ExplicitState.None,
                BadgeState = track.GetBadgeState (null, false)
            };
        }
    }
}
