/*
 * Binds each MessageType id to the concrete message class that uses it, so a MessageFactory can
 * map a numeric type to the class to build. Each class's Type override must return the same enum
 * value it is registered under here. For example, StationLoadRequestMessage overrides Type with
 * StationLoadRequest, so it needs its own entry even though it derives from
 * SourceLoadRequestMessage. PingMessage, PongMessage, and SubmitLogMessage compute their types
 * from INTERNAL_TYPE_OFFSET and are not registered in this list.
 */
using System;

namespace Syroza.Selbevio.Ipc.Messages
{
    public static class MessageTypes
    {   
        /// <summary>
        /// Private helper that casts the enum id to int, the form RegisterType takes.
        /// </summary>
        private static void Register (this MessageFactory messageFactory, MessageType typeId, Type type)
        {
            messageFactory.RegisterType ( ( int ) typeId, type);
        }

        /// <summary>
        /// Registers every pair below on the given factory. Call it before that factory has to
        /// handle any of these types; a class missing from this list cannot be mapped from its id
        /// by the factory.
        /// </summary>
        public static void Register (MessageFactory messageFactory)
        {
            Register (messageFactory, MessageType.DownloadProgress, typeof (DownloadProgressMessage));
            Register (messageFactory, MessageType.NativeError, typeof (NativeErrorMessage));
            Register (messageFactory, MessageType.PlayerStatus, typeof (PlayerStatusMessage));
            // SourceLoadRequestMessage is registered under its own id here; its subclass
            // StationLoadRequestMessage gets a separate entry further down.
            Register (messageFactory, MessageType.SourceLoadRequest, typeof (SourceLoadRequestMessage));
            Register (messageFactory, MessageType.TrackPlaybackError, typeof (TrackPlaybackErrorMessage));
            // UriDecryptionFailureMessage derives from TrackPlaybackErrorMessage but reports the
            // UriDecryptionFailure id, so it is mapped separately from its base class.
            Register (messageFactory, MessageType.UriDecryptionFailure, typeof (UriDecryptionFailureMessage));
            Register (messageFactory, MessageType.PositionProgress, typeof (PositionProgressMessage));
            Register (messageFactory, MessageType.PlayerCommand, typeof (PlayerCommandMessage));
            Register (messageFactory, MessageType.SettingChanged, typeof (SettingChangedMessage));
            Register (messageFactory, MessageType.PlayerWidgetRefresh, typeof (PlayerWidgetRefreshMessage));
            Register (messageFactory, MessageType.SyncedTracksChanged, typeof (SyncedTracksChangedMessage));
            Register (messageFactory, MessageType.LibraryChanged, typeof (LibraryChangedMessage));
            Register (messageFactory, MessageType.PlaybackMode, typeof (PlayerPlaybackModeMessage));
            // MasterPlayerChangedMessage reports MasterPlayerChanged as its Type, matching this
            // entry.
            Register (messageFactory, MessageType.MasterPlayerChanged, typeof (MasterPlayerChangedMessage));
            Register (messageFactory, MessageType.PlayerStateDataChanged, typeof (PlayerStateDataChangedMessage));
            // StationLoadRequestMessage needs this entry because it overrides Type; without it,
            // the factory could not map the StationLoadRequest id to the subclass.
            Register (messageFactory, MessageType.StationLoadRequest, typeof (StationLoadRequestMessage));
            Register (messageFactory, MessageType.SetStation, typeof (SetStationMessage));
            Register (messageFactory, MessageType.SourceLoadFromQueueRequest, typeof (SourceLoadFromQueueRequestMessage));
            Register (messageFactory, MessageType.AddSourcesToQueue, typeof (AddSourcesToQueueMessage));
            Register (messageFactory, MessageType.RemoveSourcesFromQueue, typeof (RemoveSourcesFromQueueMessage));
            Register (messageFactory, MessageType.PlayerStop, typeof (PlayerStopMessage));
            Register (messageFactory, MessageType.RefreshPlayerState, typeof (RefreshPlayerStateMessage));
            Register (messageFactory, MessageType.StationVote, typeof (StationVoteMessage));
            Register (messageFactory, MessageType.InvalidateModel, typeof (InvalidateModelMessage));
            Register (messageFactory, MessageType.SetStationPreset, typeof (SetStationPresetMessage));
            Register (messageFactory, MessageType.SkipCountChanged, typeof (SkipCountChangedMessage));
            Register (messageFactory, MessageType.FreeRadioStationTakeoverMessage, typeof (FreeRadioStationTakeoverMessage));
            Register (messageFactory, MessageType.ADMSMessage, typeof (ADMSMessage));
            Register (messageFactory, MessageType.SleepTimerMessage, typeof (SleepTimerMessage));
            Register (messageFactory, MessageType.AudioFxSettingsChangedMessage, typeof (AudioFxSettingsChangedMessage));
            // The enum member is PrepareAdMessage while the class is PrepareAdsMessage;
            // PrepareAdsMessage.Type returns PrepareAdMessage, so the pair matches.
            Register (messageFactory, MessageType.PrepareAdMessage, typeof (PrepareAdsMessage));
            Register (messageFactory, MessageType.TrackTransitioningMessage, typeof (TrackTransitioningMessage));
            Register (messageFactory, MessageType.AdPlayerCommandMessage, typeof (AdPlayerCommandMessage));
            Register (messageFactory, MessageType.PlayPreparedAdsMessage, typeof (PlayPreparedAdsMessage));
            Register (messageFactory, MessageType.AdPlayerStatusMessage, typeof (AdPlayerStatusMessage));
            Register (messageFactory, MessageType.AdPlayerAdChangedMessage, typeof (AdPlayerAdChangedMessage));
            Register (messageFactory, MessageType.AdPlayerAdStartedMessage, typeof (AdPlayerAdStartedMessage));
            Register (messageFactory, MessageType.AdPlayerAdFinishedMessage, typeof (AdPlayerAdFinishedMessage));
            Register (messageFactory, MessageType.StreamQualityMessage, typeof (StreamQualityMessage));
            Register (messageFactory, MessageType.SegmentIOMessage, typeof (SegmentIOMessage));
            Register (messageFactory, MessageType.ClientDefaultSettingsChangedMessage, typeof (ClientDefaultSettingsChangedMessage));
            Register (messageFactory, MessageType.LivePlayerLoadStreamMessage, typeof (LivePlayerLoadStreamMessage));
            // LiveStreamPlayerCommandMessage reuses PlayerCommandMessage's IntArg1/IntArg2 layout
            // but is registered under its own id, so the two stay distinct.
            Register (messageFactory, MessageType.LiveStreamPlayerCommandMessage, typeof (LiveStreamPlayerCommandMessage));
            Register (messageFactory, MessageType.SelbevioSelectStationTakeoverMessage, typeof (SelbevioSelectStationTakeoverMessage));
            // LiveStreamStateUnknownMessage keeps all of its data in JSON, so the factory needs
            // only this id to pick the class.
            Register (messageFactory, MessageType.LiveStreamStateUnknownMessage, typeof (LiveStreamStateUnknownMessage));
            Register (messageFactory, MessageType.LivePlayerStatusMessage, typeof (LivePlayerStatusMessage));
            Register (messageFactory, MessageType.LiveWidgetPlayerDataChangedMessage, typeof (LiveWidgetPlayerDataChangedMessage));
            // When a new message class is added, it also needs a matching entry here.
            Register (messageFactory, MessageType.PlayerEndOfSourceMessage, typeof (PlayerEndOfSourceMessage));
        }   
    }
}
