/*
 * Holds the player's enum types. Each enum's first member has value zero, so an unassigned field
 * or default(T) reads as that member; MasterCaps is a bit set.
 */
using System;

namespace Syroza.Selbevio.Player {

	public enum LiveStreamCueType {
		Unknown,
		Track,
		Ad
	}

	/// <summary>
	/// Flags combine by bitwise or: CanRemote | CanVolume is 3, and (caps &amp; CanVolume) != 0
	/// tests a single bit.
	/// </summary>
	[Flags]
	public enum MasterCaps {
		None = 0,
		CanRemote = 1,
		CanVolume = 2
	}

	public enum MasterStatus {
		Unknown,
		Me,
		Elsewhere,
		/// <summary>
		/// Not yet settled; the same value as Unknown.
		/// </summary>
		NotReady = Unknown
	}

	public enum MediaType {
		Unknown,
		MP3,
		AAC
	}

	public enum PlayerImplementationType {
		Local,
		Remote,
		None
	}

	public enum PlayerStatus {
		Uninitialized,
		Unknown,
		Ready,
		Contacting,
		BufferingStarted,
		BufferingStopped,
		Paused,
		Playing,
		Stopped,
		TrackEnded,
		TrackReady,
		PausedBuffering,
		PausedInBackground
	}

	public enum RepeatMode {
		None,
		One,
		All
	}

	public enum SequenceDirection {
		None,
		Next,
		Previous
	}

	public enum SequencerResponse {
		Advanced,
		NoChange,
		InvalidIndex,
		EndOfSource,
		NoMoreAvailableTracks,
		SourceLoaded
	}

	public enum StationOptions {
		HeavyRotation,
		Collection,
		TasteProfile,
		Autoplay,
		CurrentlyPlayingArtist,
		CurrentlyPlayingTrack,
		Off
	}

	public enum StreamQuality {
		/// <summary>
		/// Values are set explicitly, so casting VeryHigh to int gives 320 and casting 96 back
		/// gives Low; an int matching no member, such as 100, still casts but is no named value.
		/// </summary>
		Unknown = 0,
		SuperLow = 48,
		VeryLow = 64,
		Low = 96,
		High = 192,
		VeryHigh = 320
	}

	public enum TrackPlaybackInfoError {
		Unknown,
		Success,
		Network,
		NotAllowed,
		NotFound,
		InvalidStream,
		UriDecryptionFailure,
		NativeError,
		AudioError,
		ExtractorError,
		DecoderError,
		LoadStreamError,
		StreamProgressTimedOut,
		HighAdDebt,
		ExcessiveConnectTime,
		ExcessiveBufferingTime,
		ExcessiveBufferingCount,
		UnableToStreamTrack,
		HTTPResponse,
		HTTPResponseOK,
		HTTPResponseRedirect,
		HTTPResponseForbidden,
		HTTPResponseNotFound,
		HTTPResponseServerError,
		LiveStreamFailed,
		LiveStreamGeoblocked,
		FileNotFoundBadConnection,
		NoInternetConnectivity
	}

	public enum WaitStatus {
		Success,
		TimedOut,
		Cancelled
	}
}
