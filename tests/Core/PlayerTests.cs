/*
 * Runs the player's parts on the shared core session, using a backend that has no audio device.
 * The MP3 and AAC extractors are fed hand-built bytes through an in-memory source, and they record
 * what they would hand a decoder. The sequencer, skip rules, message factory, saved state and VAST
 * parser are driven through their public calls. The constructor sets up the offline store and
 * backend once, under a lock, and every later test reuses them. Tests that depend on the account
 * first set their own user, and main-thread work goes through OnMain.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Hyena;
using Hyena.Json;
using Syroza;
using Syroza.Data;
using Syroza.Selbevio;
using Syroza.Selbevio.AdPlayer;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Ipc;
using Syroza.Selbevio.Ipc.Messages;
using Syroza.Selbevio.Local;
using Syroza.Selbevio.Player;
using Syroza.Selbevio.Player.AudioFx;
using Syroza.Selbevio.Player.StateManagement;
using Syroza.Selbevio.Reporting;
using Xunit;
using static Selbevio.Tests.CoreTestSession;

namespace Selbevio.Tests
{
	/// <summary>
	/// The player on the core test session (offline, the background process): the MP3 and AAC
	/// extractors, the sequencer and the backend's skip rules, the message factory, saved player
	/// state and the VAST parser. Only the audio device is left out.
	/// </summary>
	[Collection ("Session")]
	public class PlayerTests
	{
		/// <summary>
		/// The backend with no audio device behind it: nothing sounds, the rest runs.
		/// </summary>
		class DeviceLessBackend : SelbevioPlayerBackend
		{
			/// <summary>
			/// Created in the constructor around this backend and returned by EventReporter.
			/// </summary>
			readonly PlaybackEventReporter reporter;

			public DeviceLessBackend ()
			{
				reporter = new PlaybackEventPositionReporter (this);
			}

			/// <summary>
			/// Exposes the base class's static state manager, so a test can set a source on the
			/// same manager the backend plays from.
			/// </summary>
			public static PlayerStateManager State { get { return player_state_manager; } }
			/// <summary>
			/// Stands for a track reaching its end: SkipNext with false, which the free radio test
			/// expects to move on without spending one of the station's skips.
			/// </summary>
			public void TrackEnded () { SkipNext (false); }

			protected override PlaybackEventReporter EventReporter { get { return reporter; } }
			public override double Volume { get; set; }
			/// <summary>
			/// Always zero, because no device ever plays.
			/// </summary>
			public override TimeSpan Position { get { return TimeSpan.Zero; } }
			public override bool CanPause { get { return true; } }
			public override bool CanSeek { get { return true; } }
			protected override bool PrebufferNextTrack { get { return false; } }
			public override void Pause () { }
			public override void TransitionTrack (bool manual) { }
			public override void SeekTo (int msec) { }
			protected override void ResetPlatformPlayer () { }
			/// <summary>
			/// Loading a stream does nothing, so changing track only moves the player's state.
			/// </summary>
			protected override void LoadStreamForPlayback () { }
		}

		/// <summary>
		/// A finished download as the extractors read it: big-endian values over the bytes.
		/// </summary>
		class ByteSource : IMediaSource
		{
			/// <summary>
			/// Every read goes through this stream, and its Position is the cursor that
			/// IsFullyConsumed, BytesRead and SeekBytes report.
			/// </summary>
			readonly MemoryStream stream;

			public ByteSource (byte [] bytes) { stream = new MemoryStream (bytes); }

			/// <summary>
			/// The source is always valid and fully loaded, and both WaitForData overloads return
			/// Success at once, so an extractor never waits for more download.
			/// </summary>
			public bool IsValid { get { return true; } }
			public bool IsWaitingForStreamToLoad { get { return false; } }
			public bool WaitForStreamLoad { get; set; }
			public long CurrDataSize { get { return stream.Length; } }
			public bool InUse { get; set; }
			public bool IsFullyConsumed { get { return stream.Position == stream.Length; } }
			public ulong BytesRead { get { return (ulong)stream.Position; } }
			/// <summary>
			/// A fixed 3000 ms, which makes Seek (1500) in the AAC seek test the half-way point.
			/// </summary>
			public double Duration { get { return 3000; } }
			public WaitStatus WaitForData (long currPosMsec, long bytes, int bitRate, int waitLimitMsec, int safeReadWaitMsec = 0) { return WaitStatus.Success; }
			public WaitStatus WaitForData (long bytes, int waitLimitMsec) { return WaitStatus.Success; }
			public void CancelWait () { }
			/// <summary>
			/// Returns -1 at the end, as Stream.ReadByte does.
			/// </summary>
			public int ReadByteAsInt () { return stream.ReadByte (); }
			public int ReadBytes (byte [] buffer, int offset, int count) { return stream.Read (buffer, offset, count); }
			public byte ReadByte () { return (byte)ReadUInt (1); }
			public ushort ReadUShort () { return (ushort)ReadUInt (2); }
			/// <summary>
			/// Reads size bytes with the most significant first, so bytes 00 00 01 90 give 400.
			/// Past the end, ReadByte gives -1, which the byte cast turns into FF, so such reads
			/// yield FF bytes instead of throwing.
			/// </summary>
			public uint ReadUInt (int size = 4)
			{
				uint value = 0;
				for (int i = 0; i < size; i++) {
					value = value << 8 | (byte)stream.ReadByte ();
				}
				return value;
			}
			/// <summary>
			/// Two 32-bit halves, high half first.
			/// </summary>
			public ulong ReadULong () { return (ulong)ReadUInt () << 32 | ReadUInt (); }
			/// <summary>
			/// Turns each byte into one char, which is how four-letter box types such as mdat are
			/// read.
			/// </summary>
			public string ReadString (uint size) { return new string (Enumerable.Range (0, (int)size).Select (i => (char)stream.ReadByte ()).ToArray ()); }
			/// <summary>
			/// Seeking by time throws, so the AAC extractor's Seek in the seek test must reach the
			/// data through SeekBytes.
			/// </summary>
			public int Seek (int msec, SeekOrigin origin) { throw new NotSupportedException (); }
			public ulong SeekBytes (ulong offset, SeekOrigin origin) { return (ulong)stream.Seek ((long)offset, origin); }
			public void UpdateMediaInfo (MediaType type, int bitrate) { }
		}

		/// <summary>
		/// What a decoder is handed: the format, then each sample.
		/// </summary>
		class Decoder : IMediaBuffer, IMediaFormat
		{
			/// <summary>
			/// One entry per sample handed over, in order, which the tests compare with slices of
			/// the source bytes.
			/// </summary>
			public readonly List<byte []> Samples = new List<byte []> ();
			/// <summary>
			/// Set by SetMP3 or SetAAC to a text such as "mp3 44100 2", so a single string compare
			/// checks rate and channels.
			/// </summary>
			public string Format;

			public void Clear () { Samples.Clear (); }
			/// <summary>
			/// Extractors only put data, so reading it back throws.
			/// </summary>
			public void Get (byte [] dst, int dstOffset, int byteCount) { throw new NotSupportedException (); }
			public void Peek (byte [] dst, int dstOffset, int byteCount) { throw new NotSupportedException (); }
			public void Put (byte [] src, int srcOffset, int byteCount) { Samples.Add (src.Skip (srcOffset).Take (byteCount).ToArray ()); }
			/// <summary>
			/// Joins the first headerSize bytes of header and the first dataSize bytes of data into
			/// one sample; offset is not used.
			/// </summary>
			public void PutMediaData (int offset, byte [] header, int headerSize, byte [] data, int dataSize)
			{
				Samples.Add (header.Take (headerSize).Concat (data.Take (dataSize)).ToArray ());
			}
			public void SetMP3 (int samplingRateHz, int channelCount) { Format = String.Format ("mp3 {0} {1}", samplingRateHz, channelCount); }
			public void SetAAC (int samplingRateHz, int channelCount, byte [] esdsConfig)
			{
				// BitConverter.ToString joins bytes with dashes, so a config of 0x12, 0x10 reads
				// "12-10".
				Format = String.Format ("aac {0} {1} {2}", samplingRateHz, channelCount, BitConverter.ToString (esdsConfig));
			}
		}

		/// <summary>
		/// Guards the one-time setup, since xUnit builds a new PlayerTests for each test.
		/// </summary>
		static readonly object setup_lock = new object ();
		/// <summary>
		/// The store the sequencer test inserts downloads into.
		/// </summary>
		static BsonOfflineAudioDatabase audio_database;
		static DeviceLessBackend backend;

		public PlayerTests ()
		{
			CoreTestSession.Start ();
			lock (setup_lock) {
				if (backend == null) {
					// The background process's offline store and player backend, as a device's
					// player service sets them up for the signed-in user.
					SetCurrentUser (new User ((ObjectKey)"s9300") {
						SubscriptionType = SubscriptionType.Unlimited,
						SubscriptionAccessType = SubscriptionAccessType.Subscription
					});
					// The rest of this block runs only for the first test; the backend field stays
					// set afterwards.
					audio_database = new BsonOfflineAudioDatabase (false);
					var audio = new OfflineAudio (Session.Implementation, Services.Settings, FileStorage.GetStorage ("audio"), audio_database);
					// Blocks until the store reports ready, before the session is given it.
					WaitFor (() => audio.IsReady);
					// Sets the property by reflection on the session implementation, so that
					// Session.OfflineAudio, which the sequencer test passes on, returns this
					// store.
					typeof (SessionImplementationBase).GetProperty ("OfflineAudio").SetValue (Session.Implementation, audio);
					// The backend is constructed on the main thread, and the static Implementation
					// is set from it once OnMain has returned.
					OnMain (() => backend = new DeviceLessBackend ());
					SelbevioPlayerBackend.Implementation = backend;
					AdPlayerBackend.Instance.Player = new StubUriStreamPlayer ();
				}
			}
		}




		static T Load<T> (string json) where T : ObjectModel
		{
			return ModelFactory.Load<T> (JsonObject.FromString (json));
		}

		/// <summary>
		/// Builds comma-joined track objects, each marked as able to stream. For example, Tracks
		/// ("t1", "t2") gives two objects ready to drop between the brackets of a JSON tracks
		/// array.
		/// </summary>
		static string Tracks (params string [] keys)
		{
			return String.Join (",", keys.Select (k => @"{""type"":""t"",""key"":""" + k + @""",""canStream"":true}"));
		}

		/// <summary>
		/// Writes the low size bytes of value, most significant first: BigEndian (400) gives 00 00
		/// 01 90, and BigEndian (1, 2) gives 00 01.
		/// </summary>
		static byte [] BigEndian (long value, int size = 4)
		{
			return Enumerable.Range (0, size).Select (i => (byte)(value >> (8 * (size - 1 - i)))).ToArray ();
		}

		/// <summary>
		/// An MP4 box: a four-byte length that counts itself and the four-byte type (hence the 8),
		/// then the type, then the contents joined. Box ("mdat", 27 bytes) is 35 bytes long and
		/// starts 00 00 00 23.
		/// </summary>
		static byte [] Box (string type, params byte [][] content)
		{
			var body = content.SelectMany (c => c).ToArray ();
			return BigEndian (8 + body.Length).Concat (Encoding.ASCII.GetBytes (type)).Concat (body).ToArray ();
		}

		/// <summary>
		/// An MPEG-1 layer III frame: sync FF FB, then bit rate and sampling rate, then stereo.
		/// </summary>
		static byte [] Mp3Frame (byte rates, int size)
		{
			// Only the four header bytes are set, and the rest of size stays zero as the frame's
			// body.
			var frame = new byte [size];
			frame [0] = 0xFF;
			frame [1] = 0xFB;
			frame [2] = rates;
			frame [3] = 0x44;
			return frame;
		}

		[Fact]
		public void Mp3ExtractorSyncsOnFrameHeadersAndEndsOnATruncatedFrame ()
		{
			// 128 kbps at 44.1 kHz: 144 * 128000 / 44100 = 417 bytes a frame.
			var bytes = new byte [] { 0x49, 0x44, 0x33 }
				.Concat (Mp3Frame (0x90, 417))
				.Concat (new byte [] { 0xFF, 0xFB, 0xF0, 0x44 })
				.Concat (Mp3Frame (0x90, 417))
				.Concat (Mp3Frame (0x90, 417).Take (104)).ToArray ();
			// The input is three bytes before any sync, a full frame, a lone four-byte header with
			// a bad bit rate, a second full frame and the first 104 bytes of a third.
			var extractor = new MP3Extractor ();
			var decoder = new Decoder ();
			extractor.SetDataSource (new ByteSource (bytes));
			extractor.SelectTrack (0);

			var sizes = new List<int> ();
			int size;
			// Reads until ReadSampleData returns zero or less, collecting the size of each sample
			// handed over.
			while ((size = extractor.ReadSampleData (decoder, 0, 0)) > 0) {
				sizes.Add (size);
			}

			// Bytes before the first sync and a header with a bad bit rate are skipped; the cut
			// frame is handed on with what there is, then the end of the stream is -1.
			Assert.Equal (new [] { 417, 417, 104 }, sizes);
			Assert.Equal (-1, size);
			// The first sample is exactly the first frame, starting after the three leading bytes.
			Assert.Equal (bytes.Skip (3).Take (417), decoder.Samples [0]);
			// Sample time is in microseconds: 417 bytes * 8 bits at 128000 bit/s is 26062.5 µs a
			// frame, so two full frames give 2 * 417 * 8000 / 128 = 52125.
			Assert.Equal (2 * 417 * 8000L / 128, extractor.SampleTime);
			Assert.True (extractor.GetTrackFormat (0, decoder));
			Assert.Equal ("mp3 44100 2", decoder.Format);
			// A null source is refused with InvalidSourceException.
			Assert.Throws<InvalidSourceException> (() => extractor.SetDataSource (null));
		}

		// An AAC sample entry, stereo at 44100 Hz, with its decoder config 12-10.
		static byte [] Mp4a (byte [] full)
		{
			// The esds box ends with the decoder config bytes 12 10, which is what the format
			// string shows.
			var esds = Box ("esds", full, new byte [] { 0x03, 19, 0, 1, 0, 0x04, 15, 0x40, 0x15, 0, 0, 0 },
				BigEndian (128000), BigEndian (96000), new byte [] { 0x05, 2, 0x12, 0x10 });
			// The fields GetTrackFormat reads lie among zero padding: a channel count of 2, a
			// sample size of 16 and a rate of 44100.
			return Box ("mp4a", new byte [6], BigEndian (1, 2), new byte [8], BigEndian (2, 2), BigEndian (16, 2),
				new byte [4], BigEndian (44100, 2), new byte [2], esds);
		}

		static byte [] Ftyp ()
		{
			return Box ("ftyp", Encoding.ASCII.GetBytes ("M4A "), BigEndian (0), Encoding.ASCII.GetBytes ("isom"));
		}

		[Fact]
		public void AacExtractorReadsTheSampleTablesAndEndsOnATruncatedFrame ()
		{
			var full = new byte [] { 0, 0, 0, 0 };
			var mp4a = Mp4a (full);
			// Takes the mdat data offset as a parameter, because stco must hold it. stsz lists
			// three samples of 10, 12 and 8 bytes, and stco names one chunk at that offset.
			Func<int, byte []> moov = offset => Box ("moov", Box ("trak", Box ("mdia",
				Box ("hdlr", full, new byte [4], Encoding.ASCII.GetBytes ("soun"), new byte [12], Encoding.ASCII.GetBytes ("sound\0")),
				Box ("minf", Box ("stbl",
					Box ("stsd", full, BigEndian (1), mp4a),
					Box ("stsz", full, BigEndian (0), BigEndian (3), BigEndian (10), BigEndian (12), BigEndian (8)),
					Box ("stco", full, BigEndian (1), BigEndian (offset)))))));
			var ftyp = Ftyp ();
			// Frame bytes run 1 to 27, but the listed sizes need 30, so the third frame gets only
			// 27 - 10 - 12 = 5 bytes.
			var frames = Enumerable.Range (1, 27).Select (i => (byte)i).ToArray ();
			// BigEndian always writes four bytes, so a moov built with offset 0 has the final
			// size. Adding the 8-byte mdat header gives the position of the first frame byte.
			var header_length = ftyp.Length + moov (0).Length + 8;
			var bytes = ftyp.Concat (moov (header_length)).Concat (Box ("mdat", frames)).ToArray ();

			var extractor = new AACExtractor ();
			var decoder = new Decoder ();
			extractor.SetDataSource (new ByteSource (bytes));
			extractor.SelectTrack (0);
			Assert.True (extractor.GetTrackFormat (0, decoder));
			Assert.Equal ("aac 44100 2 12-10", decoder.Format);

			var sizes = new List<int> ();
			int size;
			// Stops on a negative return; Advance moves to the next listed sample after each read.
			while ((size = extractor.ReadSampleData (decoder, 0, 0)) >= 0) {
				sizes.Add (size);
				extractor.Advance ();
			}

			// The third frame is listed as 8 bytes but the file ends after 5 of them.
			Assert.Equal (new [] { 10, 12, 5 }, sizes);
			// The second sample is frame bytes 11 to 22.
			Assert.Equal (frames.Skip (10).Take (12), decoder.Samples [1]);
			// There is no sample left after the cut frame.
			Assert.False (extractor.Advance ());
		}

		[Fact]
		public void AacExtractorSkipsATextTrackAndSeeksToTheFirstSampleOfAChunk ()
		{
			var full = new byte [] { 0, 0, 0, 0 };
			var mp4a = Mp4a (full);
			// Builds a trak whose handler type is given, such as soun or text, around the given
			// sample tables.
			Func<string, byte [], byte []> trak = (handler, stbl) => Box ("trak", Box ("mdia",
				Box ("hdlr", full, new byte [4], Encoding.ASCII.GetBytes (handler), new byte [12], Encoding.ASCII.GetBytes ("name\0")),
				Box ("minf", stbl)));
			// Four frames in two chunks of two; a chapter text track follows with its own tables.
			Func<int, byte []> moov = offset => Box ("moov",
				trak ("soun", Box ("stbl",
					Box ("stsd", full, BigEndian (1), mp4a),
					Box ("stsz", full, BigEndian (0), BigEndian (4), BigEndian (10), BigEndian (12), BigEndian (8), BigEndian (6)),
					Box ("stsc", full, BigEndian (1), BigEndian (1), BigEndian (2), BigEndian (1)),
					Box ("stco", full, BigEndian (2), BigEndian (offset), BigEndian (offset + 22)))),
				trak ("text", Box ("stbl",
					Box ("stsz", full, BigEndian (0), BigEndian (1), BigEndian (3)),
					Box ("stco", full, BigEndian (1), BigEndian (offset)))));
			var ftyp = Ftyp ();
			// 36 bytes fill the four frames exactly: 10 + 12 + 8 + 6.
			var frames = Enumerable.Range (1, 36).Select (i => (byte)i).ToArray ();
			var header_length = ftyp.Length + moov (0).Length + 8;
			var bytes = ftyp.Concat (moov (header_length)).Concat (Box ("mdat", frames)).ToArray ();

			var extractor = new AACExtractor ();
			var decoder = new Decoder ();
			extractor.SetDataSource (new ByteSource (bytes));
			// Track 0 is the sound track, and the text track's tables must not disturb its reads.
			extractor.SelectTrack (0);

			// Half way through the 3000 ms source is the second chunk, which starts with the third frame.
			extractor.Seek (1500, SeekOrigin.Begin);
			// 8 is the third frame's size, read from offset + 22, which is frame bytes 23 to 30.
			Assert.Equal (8, extractor.ReadSampleData (decoder, 0, 0));
			Assert.Equal (frames.Skip (22).Take (8), decoder.Samples [0]);
			extractor.Advance ();
			// After Advance comes the fourth frame, 6 bytes.
			Assert.Equal (6, extractor.ReadSampleData (decoder, 0, 0));
		}

		[Fact]
		public void SequencerSkipsUnplayableTracksAndFollowsRepeatAndShuffle ()
		{
			// The test's own subscriber, so downloads and playability do not depend on another
			// test's user.
			SetCurrentUser (new User ((ObjectKey)"s9301") {
				SubscriptionType = SubscriptionType.Unlimited,
				SubscriptionAccessType = SubscriptionAccessType.Subscription
			});
			var keys = new [] { "t9301", "t9302", "t9303", "t9304", "t9305" };
			// Every track but the third is downloaded, so offline the third cannot play.
			foreach (var key in keys.Where (k => k != "t9303")) {
				// Each download is 16 zero bytes, stored as high-quality MP3.
				audio_database.Insert (key, 1, new byte [16], "mp3", StreamQuality.High);
			}
			var album = Load<Album> (@"{""type"":""a"",""key"":""a9301"",""tracks"":[" + Tracks (keys) + "]}");
			var state = new PlayerStateManager (false);
			var sequencer = new Sequencer (state, Session.OfflineAudio);
			// Waits for the manager's load from disk to end before a source is set on it.
			WaitFor (() => !state.IsLoadingFromDisk);
			OnMain (() => state.SetCurrentSource (album, album.OfflinePlaybackKeys, true));
			OnMain (() => { });

			Func<string> current = () => sequencer.CurrentTrackKey.ObjectKey.ToString ();
			// Starts the response at -1 cast to the enum, so a callback that has not run by the
			// time Advance returns leaves that value for the asserts to catch.
			Func<SequenceDirection, SequencerResponse> advance = direction => {
				var response = (SequencerResponse)(-1);
				sequencer.Advance (direction, (r, m) => response = r);
				return response;
			};

			// A fresh start: no shuffle or repeat left from a saved state, the first track.
			sequencer.Shuffle = false;
			sequencer.Repeat = RepeatMode.None;
			// Picks the track at index 0, the first one.
			sequencer.Advance (0, (r, m) => { });
			Assert.Equal ("t9301", current ());
			// The steps run from t9301 to t9302 (Advanced), then past t9303 to t9304, then to
			// t9305. After that comes EndOfSource, and the current track stays on t9305.
			Assert.Equal (SequencerResponse.Advanced, advance (SequenceDirection.Next));
			advance (SequenceDirection.Next);
			Assert.Equal ("t9304", current ());
			advance (SequenceDirection.Next);
			Assert.Equal (SequencerResponse.EndOfSource, advance (SequenceDirection.Next));
			Assert.Equal ("t9305", current ());

			sequencer.Repeat = RepeatMode.All;
			// With Repeat All, Next from the last track wraps to t9301, and Previous wraps back to
			// t9305.
			advance (SequenceDirection.Next);
			Assert.Equal ("t9301", current ());
			advance (SequenceDirection.Previous);
			Assert.Equal ("t9305", current ());
			sequencer.Repeat = RepeatMode.One;
			// With Repeat One, Next keeps the same track.
			Assert.Equal (SequencerResponse.NoChange, advance (SequenceDirection.Next));
			sequencer.Repeat = RepeatMode.None;
			// Index 2 is t9303, which cannot play offline, so the sequencer lands on the next
			// track that can, t9304.
			sequencer.Advance (2, (r, m) => { });
			Assert.Equal ("t9304", current ());

			// Shuffling keeps the current track and plays every track once; picking a track (by
			// its place in the source) while shuffled puts it first.
			sequencer.Shuffle = true;
			Assert.Equal ("t9304", current ());
			// keys is already sorted, so ordering the shuffled keys checks that every track
			// appears once.
			Assert.Equal (keys, sequencer.Select (k => k.ObjectKey.ToString ()).OrderBy (k => k));
			// Picks the first index whose track can stream, whose source key is not t9303 and
			// which is not the current index.
			var pick = Enumerable.Range (0, sequencer.Count).First (i => sequencer [i].CanStream && keys [i] != "t9303" && i != sequencer.CurrentIndex);
			var picked = keys [pick];
			sequencer.Advance (pick, (r, m) => { });
			Assert.Equal (0, sequencer.CurrentIndex);
			Assert.Equal (picked, current ());
			sequencer.Shuffle = false;
			Assert.Equal (picked, current ());
			// Turning shuffle off restores the source order and keeps the picked track current.
			Assert.Equal (keys, sequencer.Select (k => k.ObjectKey.ToString ()));
		}

		[Fact]
		public void FreeRadioSkipsStopAtTheStationsLimit ()
		{
			SetCurrentUser (new User ((ObjectKey)"s9302") { SubscriptionAccessType = SubscriptionAccessType.FreeRadio });
			// The station allows one skip, with its count reset after 3600 seconds.
			var station = Load<Station> (@"{""type"":""rr"",""key"":""rr9302"",""name"":""Radio"",
				""restrictions"":{""skips"":1,""secondsUntilSkipsReset"":3600},""tracks"":[" + Tracks ("t9311", "t9312", "t9313") + "]}");
			var counts = new List<int> ();
			// Collects the count from each SkipCountChangedMessage, in the order the bus delivers
			// them.
			EventHandler<MessagesAvailableEventArgs> on_messages = (o, e) =>
				counts.AddRange (e.Messages.OfType<SkipCountChangedMessage> ().Select (m => m.SkipCount));
			Session.MessageBus.MessagesAvailable += on_messages;
			try {
				OnMain (() => DeviceLessBackend.State.SetCurrentSource (station));
				// The manual skip spends the station's only skip, which leaves 0 and sends one
				// count message.
				OnMain (() => backend.SkipNext ());
				OnMain (() => { });
				Assert.Equal (0, station.Skips);
				Assert.Equal (new [] { 0 }, counts);

				// Out of skips: a manual skip does nothing, a track picked from the list only
				// repeats the count, and a track ending still moves on without using a skip.
				OnMain (() => backend.SkipNext ());
				OnMain (() => backend.SkipToTrackIndex (2));
				OnMain (() => backend.TrackEnded ());
				OnMain (() => { });
				Assert.Equal (0, station.Skips);
				Assert.Equal (new [] { 0, 0 }, counts);
			} finally {
				// Removed in finally, because the bus is shared and the handler would otherwise
				// keep collecting other tests' messages.
				Session.MessageBus.MessagesAvailable -= on_messages;
			}
		}

		[Fact]
		public void MessagesCrossTheStreamFactoryWithTheirPayloads ()
		{
			// Writes six messages, each with its sender, and reads them back from the same stream
			// in the same order.
			var factory = new SelbevioStreamMessageFactory ();
			var stream = new MemoryStream ();
			var writer = new BinaryWriter (stream);
			factory.Write (writer, new TrackPlaybackErrorMessage ("backend") {
				TrackKey = "t9401", Index = 3, StopPlayback = true, PlaybackInfoError = TrackPlaybackInfoError.NotFound, Message = "gone"
			}, "backend");
			factory.Write (writer, new AddSourcesToQueueMessage ("frontend") { SourceKeys = new ObjectKey [] { "a9401", "p9402" } }, "frontend");
			factory.Write (writer, new AudioFxSettingsChangedMessage ("ui") {
				FxType = AudioFxType.Equalizer, FxCapabilities = new JsonObject { { "Enable", true }, { "BandLevels", new JsonArray { 300, -150 } } }
			}, "ui");
			factory.Write (writer, new AdPlayerAdChangedMessage ("ads") { CurrentAd = new Ad ((ObjectKey)"ad9401") { Title = "Spot", Duration = 30 } }, "ads");
			factory.Write (writer, new HelloMessage ("bus"), "bus");
			// Written last, so its refusal on reading comes only after every known message has
			// been checked.
			factory.Write (writer, new AdxMessage ("adx"), "adx");
			stream.Position = 0;
			var reader = new BinaryReader (stream);
			string sender;

			var error = Assert.IsType<TrackPlaybackErrorMessage> (factory.Read (reader, out sender));
			Assert.Equal ("backend", sender);
			Assert.Equal (new object [] { "t9401", 3, true, TrackPlaybackInfoError.NotFound, "gone" },
				new object [] { error.TrackKey.ToString (), error.Index, error.StopPlayback, error.PlaybackInfoError, error.Message });
			var queue = Assert.IsType<AddSourcesToQueueMessage> (factory.Read (reader, out sender));
			Assert.Equal (new [] { "a9401", "p9402" }, queue.SourceKeys.Select (k => k.ToString ()));
			var fx = Assert.IsType<AudioFxSettingsChangedMessage> (factory.Read (reader, out sender));
			Assert.Equal (AudioFxType.Equalizer, fx.FxType);
			Assert.True (fx.FxCapabilities.GetValueOrDefault<bool> ("Enable"));
			// Each element is converted with Convert.ToInt32, so the compare does not depend on
			// the numeric type the JSON reader gives.
			Assert.Equal (new [] { 300, -150 }, fx.FxCapabilities.GetValueOrDefault<JsonArray> ("BandLevels").Select (Convert.ToInt32));
			var ad = Assert.IsType<AdPlayerAdChangedMessage> (factory.Read (reader, out sender)).CurrentAd;
			Assert.Equal (new object [] { "ad9401", "Spot", 30 }, new object [] { ad.ObjectKey.ToString (), ad.Title, ad.Duration });
			Assert.Equal ("bus", Assert.IsType<HelloMessage> (factory.Read (reader, out sender)).Sender);

			// A type the factory does not know is refused, and so is a second class for a taken id.
			Assert.Throws<MessageFactory.TypeNotRegisteredException> (() => factory.Read (reader, out sender));
			Assert.Throws<MessageFactory.TypeRegisterException> (() => factory.RegisterType ((int)MessageType.PlayerStatus, typeof (PlayerStopMessage)));
		}

		[Fact]
		public void PlayerStateIsSavedAndRestored ()
		{
			SetCurrentUser (new User ((ObjectKey)"s9303") {
				SubscriptionType = SubscriptionType.Unlimited,
				SubscriptionAccessType = SubscriptionAccessType.Subscription
			});
			var album = Load<Album> (@"{""type"":""a"",""key"":""a9501"",""name"":""Blue"",""tracks"":[" + Tracks ("t9501", "t9502", "t9503") + "]}");
			// Lets saves still pending from other players' changes land first: they share one file.
			Thread.Sleep (300);

			// A separate manager whose source, position, shuffle and repeat are then written to
			// the shared state file.
			var saved = new PlayerStateManager (false);
			var written = new TaskCompletionSource<bool> ();
			OnMain (() => {
				saved.SetCurrentSource (album);
				saved.CurrentSourcePosition = 2;
				saved.Shuffle = true;
				saved.Repeat = RepeatMode.All;
				// The callback's bool tells whether the save succeeded, and the assert below
				// requires true.
				saved.ScheduleSaveState (written.SetResult);
			});
			Assert.True (written.Task.Wait (TimeSpan.FromSeconds (30)) && written.Task.Result);

			var restored = new PlayerStateManager (false);
			var loaded = new ManualResetEventSlim ();
			// Subscribed before LoadStateFromDisk runs, so the completion cannot be missed.
			restored.LoadFromDiskComplete += loaded.Set;
			OnMain (restored.LoadStateFromDisk);
			Assert.True (loaded.Wait (TimeSpan.FromSeconds (30)));

			Assert.Equal ((ObjectKey)"a9501", restored.CurrentSource.ObjectKey);
			Assert.Equal (saved.PlaybackKeys, restored.PlaybackKeys);
			// Position 2 is the third track, so the current key restored is t9503.
			Assert.Equal (new object [] { 2, true, RepeatMode.All, "t9503" },
				new object [] { restored.CurrentSourcePosition, restored.Shuffle, restored.Repeat, restored.CurrentPlaybackKey.ObjectKey.ToString () });
		}

		[Fact]
		public async Task VastResponseGivesTheCompanionAdOfAnAcceptableSize ()
		{
			const string vast = @"<VAST version=""2.0""><Ad id=""1""><InLine><AdSystem>x</AdSystem><AdTitle>Spot</AdTitle><Creatives>
				<Creative><Linear><Duration>00:00:30</Duration><MediaFiles><MediaFile type=""audio/mpeg"">http://ads.example/spot.mp3</MediaFile></MediaFiles></Linear></Creative>
				<Creative><CompanionAds>
					<Companion width=""728"" height=""90""><StaticResource creativeType=""image/png"">http://ads.example/banner.png</StaticResource></Companion>
					<Companion width=""300"" height=""250""><StaticResource creativeType=""image/jpeg""> http://ads.example/box.jpg </StaticResource>
						<IFrameResource>http://ads.example/box.html</IFrameResource></Companion>
				</CompanionAds></Creative></Creatives></InLine></Ad></VAST>";
			// Only the 300x250 companion matches an accepted size; the 728x90 banner matches none.
			var sizes = new [] { new Size (320, 50), new Size (300, 250) };
			Func<Stream> xml = () => new MemoryStream (Encoding.UTF8.GetBytes (vast));

			// The companion URL comes from the IFrameResource, while the image URL comes from the
			// StaticResource with the spaces around it trimmed.
			Assert.Equal ("http://ads.example/box.html", await VastParser.GetVastCompanionAdUrl (xml (), sizes));
			Assert.Equal ("http://ads.example/box.jpg", await VastParser.GetVastAdImageUrl (xml (), sizes));
			// With only 320x50 accepted, no companion fits, and the result is null.
			Assert.Null (await VastParser.GetVastAdImageUrl (xml (), new [] { new Size (320, 50) }));

			// The ad server's address, as a live stream's ad cue names it.
			var listener = new HttpListener ();
			// A port from 20000 to 59999, taken at random.
			var port = new Random ().Next (20000, 60000);
			listener.Prefixes.Add (String.Format ("http://127.0.0.1:{0}/", port));
			listener.Start ();
			try {
				// Serves exactly one request, returning the same VAST text.
				var served = Task.Run (async () => {
					var context = await listener.GetContextAsync ();
					var body = Encoding.UTF8.GetBytes (vast);
					context.Response.ContentType = "text/xml";
					context.Response.OutputStream.Write (body, 0, body.Length);
					context.Response.Close ();
				});
				var url = await VastParser.GetVastCompanionAdUrl (new Uri (String.Format ("http://127.0.0.1:{0}/vast", port)), sizes, false);
				Assert.Equal ("http://ads.example/box.html", url);
				// Awaiting the server task lets an error raised while serving fail the test.
				await served;
			} finally {
				listener.Stop ();
			}
		}
	}
}
