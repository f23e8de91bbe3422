/*
 * Plain data holders for a spotlight list, with no logic besides initialising a list. A
 * SpotlightListItem is one card, and it owns a list of SpotlightContentItem entries that carry
 * per-entry text, flags, a link and comment data. Code elsewhere fills in the public fields
 * directly.
 */
using System;
using System.Collections.Generic;
using Syroza.Selbevio.Data;

namespace Syroza.Selbevio.UI.Presenters
{
    public class SpotlightContentItem
    {
        public string Primary;
        public string Secondary;
        public string Tertiary;
        public string Headline;
        public string RelativeTime;
        public string Username;
        public bool IsFollowing;
        public string SuggestionSource;
        public bool IsStation;
        public bool IsLiveRadio;
        public Uri ContentUri;
        public bool IsPlaylist;
        public SourceBadgeState BadgeState;

        // used for comments
        public string Key;
        public bool Liked;
        public int LikeCount;
        public int ReplyCount;
        public User DisplayedUser;
    }

    public class SpotlightListItem
    {
        public string Title;
        public string PrimaryText;
        public string SecondaryText;
        public string Template;
        public string CardType;
        public bool IsStation;
        public bool IsLiveRadio;

        public Uri StoryUri;
        public Uri LightStoryUri;
        public Uri DarkStoryUri;

        public Uri HeaderIconUri;
        public Uri ContentIconUri;

        public bool StoryUriHasShadow;
        /// <summary>
        /// The setter is private and only the constructor assigns it, so callers add to or clear
        /// this list but cannot swap in a different one.
        /// </summary>
        public List<SpotlightContentItem> Content { get; private set; }
        public Uri StoryBackgroundUri;
        public Uri StationImageUri;
        public DominantColor DominantColor;
        public User DisplayedUser;
        public bool HasBeenSeen;

        public SpotlightListItem()
        {
            // Creating the list here means a new item starts with an empty Content list rather
            // than null.
            Content = new List<SpotlightContentItem>();
        }
    }
}
