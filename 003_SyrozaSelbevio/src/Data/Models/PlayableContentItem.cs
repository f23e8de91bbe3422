/*
 * Holds one item's display and playback values as plain public fields, with no logic or checks;
 * every field keeps its type's default until a caller assigns it.
 */
using System;

namespace Syroza.Selbevio.Data.Models
{
    public class PlayableContentItem
    {
        public string Key;
        public string Title;
        public string Subtitle;
        public Uri Artwork;
        public bool IsContainer;
        public bool IsPlayable;
        public bool IsSourceContainer;
        public bool IsStation;
        public bool IsLiveStation;
        public bool Loaded;
        public int Index;
        public string PlayableSource;
        public string PlayableSourceType;
        public ObjectType Type;
    }
}
