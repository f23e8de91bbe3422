/*
 * Declares the contracts of the playback pipeline. An extractor is given an IMediaSource, reads
 * sample data into an IMediaBuffer and describes tracks through IMediaFormat; a listener receives
 * player callbacks; and a buffer algorithm is configured and then fed byte counts. Above that,
 * endpoint interfaces expose player status, track, source, queue and transport commands, a backend
 * adds its stream identity, and a frontend adds loading, queue, station, sleep timer and
 * master-player control with their change events. Smaller interfaces cover load requests, simple
 * playback control and plain URI playback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Syroza.Data;

namespace Syroza.Selbevio.Player {
	public interface IMediaExtractor
	{
		IMediaSource MediaSource { get; }
		long SampleTime { get; }

		void SetDataSource(IMediaSource source);
		void ReleaseDataSource();
		void SelectTrack (int track);
		/// <summary>
		/// Receives the IMediaFormat to describe from the caller and reports through its bool
		/// result, instead of returning a new format object.
		/// </summary>
		bool GetTrackFormat(int track, IMediaFormat mediaFormat);
		bool Advance();
		/// <summary>
		/// safeReadWaitMsec is optional and 0 when omitted; C# compiles that default into each call
		/// site, so a changed default reaches callers only once they are rebuilt.
		/// </summary>
		int ReadSampleData(IMediaBuffer buffer, int offset, int safeReadWaitMsec = 0);
		void CancelIfWaiting ();
		int Seek (int msec, SeekOrigin origin);
	}

	public interface IMediaFormat
	{
		void SetMP3 (int samplingRateHz, int channelCount);
		void SetAAC(int samplingRateHz, int channelCount, byte[] esdsConfig);
	}
	
	public interface IAudioPlayerListener
	{
		void OnCreated(IAudioPlayer player);
		void OnReleased(IAudioPlayer player);
		void OnCompletion (IAudioPlayer player);
		void OnPrepared( IAudioPlayer player );
		void OnSeekComplete( IAudioPlayer player );
		void OnBufferingUpdate(IAudioPlayer player, int percent);
		/// <summary>
		/// OnInfo and OnError return bool where the other callbacks return nothing, so every
		/// implementation has to supply a result for these two.
		/// </summary>
		bool OnInfo(IAudioPlayer player, IAudioInfo info);
		bool OnError(IAudioPlayer player, IAudioError error);
	}
	
	public interface IMediaSource
	{
		bool IsValid { get; }
		bool IsWaitingForStreamToLoad { get; }
		bool WaitForStreamLoad { get; set; }
		long CurrDataSize { get; }

		bool InUse { get; set; }
		bool IsFullyConsumed { get; }
		ulong BytesRead { get; }
		double Duration { get; }

		/// <summary>
		/// This overload also takes the current position in milliseconds and a bit rate, the other
		/// only a byte count and a wait limit; both answer with a WaitStatus of Success, TimedOut
		/// or Cancelled.
		/// </summary>
		WaitStatus WaitForData (long currPosMsec, long bytes, int bitRate, int waitLimitMsec, int safeReadWaitMsec = 0);
		WaitStatus WaitForData (long bytes, int waitLimitMsec);
		void CancelWait ();

		int ReadByteAsInt ();
		int ReadBytes (byte[] buffer, int offset, int count);
		byte ReadByte ();
		ushort ReadUShort ();
		uint ReadUInt (int size = 4);
		ulong ReadULong ();
		string ReadString (uint size);
		/// <summary>
		/// Seek positions by milliseconds and returns int, while SeekBytes positions by a byte
		/// offset and returns ulong; both take a System.IO SeekOrigin such as Begin or Current.
		/// </summary>
		int Seek (int msec, SeekOrigin origin);
		ulong SeekBytes (ulong offset, SeekOrigin origin); 
		void UpdateMediaInfo(MediaType type, int bitrate);
	}
	
	public interface IBufferAlgorithm
	{
		void Configure(long frameSizeInBytes, int bitRate);
		void WaitStart(long remainingDurationMsec, long bytesAvailable);
		long WaitProgress(long bytesAvailable);
		void WaitStop(long bytesAvailable);
	}
	
	public interface IMediaBuffer
	{
		void Clear();
		void Get (byte[] dst, int dstOffset, int byteCount);
		void Put (byte[] src, int srcOffset, int byteCount);
		void PutMediaData (int offset, byte[] header, int headerSize, byte[] data, int dataSize);
		void Peek (byte[] dst, int dstOffset, int byteCount);
	}
	
	
	/// <summary>
	/// A backend is an endpoint that also exposes the stream it is playing. Its members and events
	/// therefore include every member of ISelbevioPlayerEndpoint.
	/// </summary>
	public interface ISelbevioPlayerBackend : ISelbevioPlayerEndpoint
	{
		string StreamType { get; }
		bool IsOfflineStream { get; }
		Uri StreamUri { get; }
	}
	
	public interface ISelbevioPlayerEndpoint
	{
		event EventHandler StatusChanged;
		event EventHandler PositionChanged;
		event EventHandler DownloadProgressChanged;
		event EventHandler CompletedSeek;
		event EventHandler PlaybackModeChanged;
		event EventHandler EndOfSource;
		
		bool IsPlaying { get; }
		bool IsPaused { get; }
		bool IsBuffering { get; }
		MasterStatus MasterStatus { get; }
		string MasterPlayerName { get; }
		PlayerStatus PreviousStatus { get; }
		PlayerStatus CurrentStatus { get; }
		
		Data.Track CurrentTrack { get; }
		
		Data.PlaybackKey CurrentPlaybackKey { get; }
		ObjectKey CurrentSourceKey { get; }
		Data.Source CurrentSource { get; }
		bool OfflineOnly { get; }
		List<Data.PlaybackKey> PlaybackKeys { get; }
		List<ObjectKey> Queue { get; }
		
		Data.Station Station { get; }
		int PresetIndex { get; }
		
		double Volume { get; set; }
		TimeSpan Duration { get; }
		TimeSpan Position { get; }
		double DownloadProgress { get; }
		bool CanPause { get; }
		bool CanSeek { get; }
		
		RepeatMode Repeat { get; set; }
		bool Shuffle { get; set; }
		bool AutoPlay { get; set; }
		
		Hyena.Json.JsonObject CurrentState { get;  }
		
		void TogglePlay ();
		void Play ();
		void Pause ();
		void Stop ();
		void SkipNext ();
		void SkipPrevious ();
		void SkipToTrackIndex (int index);
		/// <summary>
		/// Takes milliseconds as int while Position and Duration are TimeSpan, so a caller
		/// converts: 1 min 30 s becomes 90000. An int holds at most 2147483647 ms, about 24.8 days.
		/// </summary>
		void SeekTo (int msec);
	}

	/// <summary>
	/// As an ISelbevioPlayerEndpoint, a frontend also raises every endpoint event and offers every
	/// endpoint command on top of the members below.
	/// </summary>
	public interface ISelbevioPlayerFrontend : ISelbevioPlayerEndpoint
	{
		event EventHandler MasterPlayerChanged;
		event EventHandler PlayerStateDataChanged;
		
		event EventHandler<SkipCountEventArgs> SkipCountChanged;
		event EventHandler<FreeRadioStationTakeoverArgs> FreeRadioStationTakeover;
		
		
		event EventHandler SleepTimerChanged;
		event EventHandler StreamQualityChanged;
		
		event EventHandler<SettingChangedArgs> SettingChanged;
		event EventHandler<SelbevioSelectStationTakeoverArgs> SelbevioSelectStationTakeover;
		
		event EventHandler<UnknownLiveStreamArgs> EncounteredUnknownLiveStreamState;
		
		void Load (Data.Source source, int trackIndex, bool isSyncedOnlyScope);
		/// <summary>
		/// Because isLiveRadioStream defaults to false, a four-argument call such as Load(key, 0,
		/// false, false) binds here. The first overload needs a Source and the third needs six
		/// arguments.
		/// </summary>
		void Load (ObjectKey sourceKey, int trackIndex, bool isStation, bool isSyncedOnlyScope, bool isLiveRadioStream = false);
		void Load (Data.Source source, ObjectKey sourceKey, int trackIndex, bool isStation, bool isSyncedOnlyScope, bool isLiveStream);
		void LoadFromQueue (int index);
		void Close ();
		
		void ToggleShuffle ();
		void ToggleAutoPlay ();
		void CycleRepeatMode ();
		
		void BecomeMaster();
		void BecomeMasterUnknown();
		
		void SetStationOption (StationOptions option);
		void SetStation (ObjectKey radioKey);
		void SetStationPreset (int presetIndex);
		void AddSourcesToQueue (IEnumerable<ObjectKey> source_keys);
		void RemoveSourcesFromQueue (IEnumerable<ObjectKey> source_keys, IEnumerable<int> indices);
		
		UnknownStateInfo CurrentUnknownStateInfo { get; set; }
		
		bool SleepTimerEnabled { get; }
		TimeSpan SleepTimerTimeRemaining { get; }
		string StreamQuality { get; }
		
		void DisableSleepTimer ();
		void SetSleepTimer (TimeSpan t);
		
		void BecomeActiveFrontend ();
		void ReleaseActiveFrontend ();

		void VoteForTrackOnStation (Data.Station station, Data.PlaybackKey playbackKey, Data.StationVote vote);
	}
	
	public interface ISourceLoadRequest
	{
		ObjectKey SourceKey { get; }
		bool IsManualPlay { get; }
		int TrackIndex { get; }
		bool IsSyncedOnlyScope { get; }
	}
	
	
	/// <summary>
	/// Shares member names such as Play, Pause and IsPlaying with ISelbevioPlayerEndpoint but is
	/// not its base. An endpoint object converts to IPlaybackControl only if its class also
	/// implements this interface.
	/// </summary>
	public interface IPlaybackControl {
		void Play();
		void Pause();
		void TogglePlay();
		
		void SkipNext();
		void SkipPrevious();
		
		bool IsPlaying { get; }
		TimeSpan Duration { get; }
		TimeSpan Position { get; }
		
		event EventHandler StatusChanged;
		event EventHandler PositionChanged;
	}

	/// <summary>
	/// A plain URI player, separate from the full Selbevio player endpoint.
	/// </summary>
	public interface IUriStreamPlayer
	{
		TimeSpan Duration { get; }
		TimeSpan Position { get; }
		bool IsPlaying { get; }

		event EventHandler PlaybackCompleted;
		event EventHandler<UriStreamPlayerFailedEventArgs> PlaybackFailed;
		event EventHandler PositionChanged;
		event EventHandler StatusChanged;

		void PlayFromUri (Uri uri);
		void Play ();
		void Pause ();
	}
	
}
