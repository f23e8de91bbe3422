/*
 * Holds a snapshot of the values used to display playback: titles, icon, key, duration and
 * playback flags. It is built from one of five sources: the player endpoint, the ad player, an
 * unknown-state record, a TrackInfo, or a live ad. Each constructor copies what its source offers
 * and fixes every other field to a constant, so callers read one shape whatever was playing. The
 * last three constructors mark the data as live and take IsPlaying from a separate live endpoint.
 * The getters at the end rename the text fields and map IsPlaying onto PlayerStatus.
 */
using System;
using Selbevio.Android.Player;
using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Player;

namespace Selbevio.Android.Player
{
    /// <summary>
    /// As a struct, each constructor must definitely assign every field before it returns, which is
    /// why every branch below sets all of them, even when only to null, zero or a default.
    /// </summary>
    public struct RemoteViewsData
    {
        public readonly string Title;
        public readonly string Subtitle;
        public readonly Uri IconUri;
        public readonly bool IsPlaying;
        public readonly bool IsStation;
        public readonly bool CanStationSkip;
        public readonly bool IsRemote;
        public readonly bool Shuffle;
        public readonly RepeatMode RepeatMode;
        public readonly ObjectKey ObjectKey;
        public readonly bool UseRawUri;
        public readonly string TertiaryTitle;
        public readonly TimeSpan Duration;
        public readonly bool IsLive;
        public readonly bool IsUnknownState;

        /// <summary>
        /// Create a RemoteViewsData object using only ISelbevioPlayerEndpoint data.
        /// </summary>
        public RemoteViewsData (ISelbevioPlayerEndpoint endpoint)
        {
            // A null endpoint and an endpoint with no current track both fall into the else
            // branch, giving null text, ObjectKey.Empty and zero duration.
            var track = endpoint == null ? null : endpoint.CurrentTrack;
            if (track != null)
            {
                Title = track.Name;
                Subtitle = track.ArtistDisplayName;
                IconUri = track.IconUri;
                ObjectKey = track.ObjectKey;
                TertiaryTitle = track.AlbumName;
                Duration = track.Duration;
            }
            else
            {
                Title = null;
                Subtitle = null;
                IconUri = null;
                ObjectKey = ObjectKey.Empty;
                TertiaryTitle = null;
                Duration = TimeSpan.Zero;
            }

            UseRawUri = false;
            IsPlaying = endpoint == null ? false : endpoint.IsPlaying;
            IsStation = endpoint == null ? false : endpoint.CurrentSource is Syroza.Selbevio.Data.Station;
            // IsStation is true only when endpoint is non-null and its source is a Station, so
            // this cast runs only after that type test passed; every other source gets false.
            CanStationSkip = IsStation ? ((Syroza.Selbevio.Data.Station)(object)endpoint.CurrentSource).CanSkip : false;
            Shuffle = endpoint == null ? false : endpoint.Shuffle;
            IsLive = false;
            IsUnknownState = false;
            RepeatMode = endpoint == null ? default(RepeatMode) : endpoint.Repeat;
            // IsRemote is true only when the endpoint reports MasterStatus.Elsewhere; a null
            // endpoint reads as local.
            IsRemote = endpoint == null ? false : endpoint.MasterStatus == MasterStatus.Elsewhere;
        }

        public RemoteViewsData (Syroza.Selbevio.AdPlayer.AdPlayerBackend adPlayer, bool includeIconUri = true)
        {
            if (adPlayer.CurrentAd != null)
            {
                Title = Vernacular.Catalog.GetString("AD");
                // With includeIconUri false the ad's icon is dropped even when it has one; the
                // title is the catalog's "AD" string, not any name of the ad.
                IconUri = includeIconUri ? adPlayer.CurrentAd.IconUri : null;
                ObjectKey = adPlayer.CurrentAd.ObjectKey;
                // The ad's Duration is read as a count of seconds, so 30 becomes 00:00:30.
                Duration = TimeSpan.FromSeconds(adPlayer.CurrentAd.Duration);
            }
            else
            {
                Title = null;
                IconUri = null;
                ObjectKey = ObjectKey.Empty;
                Duration = TimeSpan.Zero;
            }

            TertiaryTitle = null;
            UseRawUri = true;
            IsStation = false;
            CanStationSkip = false;
            Subtitle = null;
            IsLive = false;
            IsUnknownState = false;
            IsRemote = false;
            // Only IsPlaying comes from the ad player; every other flag is fixed, and UseRawUri is
            // true here as in the unknown-state and live-ad constructors.
            IsPlaying = adPlayer.IsPlaying;
            Shuffle = false;
            RepeatMode = default(RepeatMode);
        }

        /// <summary>
        /// Create a RemoteViewsData object out of UnknownStateInfo data.
        /// </summary>
        public RemoteViewsData (Syroza.Selbevio.Player.UnknownStateInfo unknownState, ISelbevioPlayerEndpoint liveEndpoint)
        {
            if (unknownState != null)
            {
                Title = unknownState.TrackName;
                Subtitle = unknownState.ArtistName;
                IconUri = unknownState.IconUri;
                // The key is built from SourceKey, and no album name or duration is read here, so
                // those stay null and zero.
                ObjectKey = new ObjectKey (unknownState.SourceKey);
            }
            else
            {
                Title = null;
                Subtitle = null;
                IconUri = null;
                ObjectKey = ObjectKey.Empty;
            }

            TertiaryTitle = null;
            IsUnknownState = true;
            // IsPlaying comes from liveEndpoint, not from unknownState; this is the only
            // constructor that sets IsUnknownState.
            IsPlaying = liveEndpoint.IsPlaying;
            IsStation = false;
            IsLive = true;
            CanStationSkip = false;
            Shuffle = false;
            RepeatMode = default (RepeatMode);
            IsRemote = false;
            UseRawUri = true;
            Duration = TimeSpan.Zero;
        }

        /// <summary>
        /// Create a RemoteViewsData object out of TrackInfo data.
        /// </summary>
        public RemoteViewsData (Syroza.Selbevio.UI.TrackInfo track, ISelbevioPlayerEndpoint liveEndpoint)
        {
            // A track equal to TrackInfo.Empty gets the null and empty fields; Duration is zero in
            // both branches because no duration is read from the track.
            if (!track.Equals(Syroza.Selbevio.UI.TrackInfo.Empty))
            {
                Title = track.TrackName;
                Subtitle = track.ArtistName;
                IconUri = track.IconUri;
                ObjectKey = track.ObjectKey;
                TertiaryTitle = track.AlbumName;
                Duration = TimeSpan.Zero;
            }
            else
            {
                Title = null;
                Subtitle = null;
                IconUri = null;
                ObjectKey = ObjectKey.Empty;
                TertiaryTitle = null;
                Duration = TimeSpan.Zero;
            }

            UseRawUri = false;
            IsPlaying = liveEndpoint.IsPlaying;
            IsStation = false;
            IsLive = true;
            IsUnknownState = false;
            CanStationSkip = false;
            Shuffle = false;
            RepeatMode = default(RepeatMode);
            IsRemote = false;
        }

        /// <summary>
        /// Create a RemoteViewsData object out of Ad data.
        /// </summary>
        public RemoteViewsData(Syroza.Selbevio.Data.Ad liveAd, ISelbevioPlayerEndpoint liveEndpoint, bool includeIcon = true)
        {
            if (liveAd != null)
            {
                Title = Vernacular.Catalog.GetString("AD");
                IconUri = includeIcon ? liveAd.IconUri : null;
                // Every non-null live ad gets this same fixed ObjectKey literal rather than a key
                // of its own, along with zero duration.
                ObjectKey = new ObjectKey ("ad122");
                Duration = TimeSpan.Zero;
            }
            else
            {
                Title = null;
                IconUri = null;
                ObjectKey = ObjectKey.Empty;
                Duration = TimeSpan.Zero;
            }

            TertiaryTitle = null;
            UseRawUri = true;
            IsStation = false;
            CanStationSkip = false;
            Subtitle = null;
            IsLive = true;
            IsUnknownState = false;
            IsRemote = false;
            IsPlaying = liveEndpoint.IsPlaying;
            Shuffle = false;
            RepeatMode = default(RepeatMode);
        }

        public string GetTrackName ()
        {
            return Title;
        }

        public string GetArtistName ()
        {
            return Subtitle;
        }

        public string GetAlbumName ()
        {
            return TertiaryTitle;
        }

        public PlayerStatus GetPlayerStatus ()
        {
            // Any state other than playing, including no track at all, reports Paused.
            return IsPlaying ? PlayerStatus.Playing : PlayerStatus.Paused;
        }
    }
}
