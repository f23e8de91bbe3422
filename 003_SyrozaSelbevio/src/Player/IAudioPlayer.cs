/*
 * Contract for an audio player with data-source, prepare, playback and teardown calls. Preparing
 * can be synchronous or asynchronous. State is exposed as a single AudioPlayerState and also as
 * separate per-state flags.
 */
using Syroza.Selbevio.Net.Secret;

namespace Syroza.Selbevio.Player
{
    public interface IAudioPlayer
    {
        void SetDataSource (AudioStream stream);
        /// <summary>
        /// Takes a second AudioStream; SupportsGaplessPlayback below reports whether the player can
        /// play streams without a gap.
        /// </summary>
        void SetNextDataSource (AudioStream stream);
        
        void PrepareAsync ();
        void Prepare ();
        void Reset ();
        void Release ();
        
        void Start ();
        void Stop ();
        /// <summary>
        /// msec is an int, as are CurrentPosition and Duration.
        /// </summary>
        void SeekTo (int msec);
        void Pause ();
        void SetVolume (float left, float right);
        
        int CurrentPosition { get; }
        int Duration { get; }
        bool SupportsGaplessPlayback { get; }
        bool IsPlaying { get; }
        bool IsPreparing { get; }
        bool IsPrepared { get; }
        bool IsResetting { get; }
        bool IsReset { get; }
        bool IsCompleted { get; }
        
        /// <summary>
        /// A string here, whereas offline storage hands back StreamQuality values through out
        /// parameters.
        /// </summary>
        string StreamQuality { get; }
        AudioStream Stream { get; }
        
        AudioPlayerState State { get; }
        AudioPlaybackMode PlaybackMode { get; }
        
        int LastReportedBufferedPercent { get; }
        
        int SessionId { get; }
    }
}
