/*
 * Player commands; None is 0 and the default, and the rest count up to Unfavorite at 16.
 */
namespace Syroza.Selbevio.Ipc.Messages
{
    public enum PlayerCommand
    {
        None,
        Play,
        Pause,
        SetAutoPlay,
        SetShuffle,
        SetRepeatMode,
        SeekTo,
        SkipNext,
        SkipPrevious,
        SkipToTrackIndex,
        QueueSources,
        RemoveFromQueue,
        VoteUp,
        VoteSkip,
        VoteDown,
        Stop,
        Unfavorite,
    }
}
