/*
 * Tags messages with their kind, covering player status and commands, queue and station changes,
 * ads, live streams and settings. Values are implicit integers in declaration order, from
 * PlayerStatus at 0 to PlayerEndOfSourceMessage at 51.
 */
namespace Syroza.Selbevio.Ipc.Messages
{
    public enum MessageType
    {
        /// <summary>
        /// PlayerStatus is 0, so a message kind that was never set reads as PlayerStatus rather
        /// than as no kind at all.
        /// </summary>
        PlayerStatus,
        DownloadProgress,
        SourceLoadRequest,
        UriDecryptionFailure,
        PlayingElsewhere,
        TrackPlaybackError,
        NativeError,
        PositionProgress,
        PlayerCommand,
        SettingChanged,
        LibraryChanged,
        SyncedTracksChanged,
        PlayerWidgetRefresh,
        PlaybackMode,
        RestorePlayerState,
        MasterPlayerChanged,
        QueueChagned,
        AddSourcesToQueue,
        RemoveSourcesFromQueue,
        PlayerStateDataChanged,
        StationLoadRequest,
        SetStation,
        SourceLoadFromQueueRequest,
        PlayerStop,
        RefreshPlayerState,
        StationVote,
        InvalidateModel,
        SetStationPreset,
        AdxMessage,
        SkipCountChanged,
        FreeRadioStationTakeoverMessage,
        ADMSMessage,
        SleepTimerMessage,
        AudioFxSettingsChangedMessage,
        PrepareAdMessage,
        TrackTransitioningMessage,
        AdPlayerCommandMessage,
        PlayPreparedAdsMessage,
        AdPlayerStatusMessage,
        AdPlayerAdChangedMessage,
        AdPlayerAdStartedMessage,
        AdPlayerAdFinishedMessage,
        StreamQualityMessage,
        SegmentIOMessage,
        ClientDefaultSettingsChangedMessage,
        LiveStreamPlayerCommandMessage,
        LivePlayerLoadStreamMessage,
        SelbevioSelectStationTakeoverMessage,
        LiveStreamStateUnknownMessage,
        LivePlayerStatusMessage,
        LiveWidgetPlayerDataChangedMessage,
        /// <summary>
        /// New kinds added after this member keep every existing value; inserting one higher up
        /// shifts all the values below it by one.
        /// </summary>
        PlayerEndOfSourceMessage
    }
}
