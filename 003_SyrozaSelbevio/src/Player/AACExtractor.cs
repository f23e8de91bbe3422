/*
 * Parses an MP4 container holding AAC audio from an IMediaSource and then serves the audio frames
 * one at a time. It walks box headers recursively to collect the audio track's decoder config,
 * sample sizes, chunk-to-sample mapping and chunk offsets. ProcessContainer reads each box header
 * and hands the content to the BoxHandler delegate for that nesting level. A handler returns true
 * when it consumed the content; otherwise the container skips it. SelectTrack fills the tables and
 * seeks to the first chunk, and until then ReadSampleData returns -1. After that, ReadSampleData
 * reads the current frame, Advance steps to the next one, Seek repositions by chunk, and
 * GetTrackFormat decodes the stored ESDS config.
 */
using System;
using System.IO;
using System.Text;
using Hyena;

namespace Syroza.Selbevio.Player
{
	// exception thrown while parsing AAC (MP4) data
	public class AACParseException : MediaParseException
	{
		public AACParseException (string description) : base(description)
		{
		}
	}

		// This class is a Simple AAC file data source
	public class AACExtractor : AudioExtractor
	{
		private const string TAG = "AACExtractor";
		/// <summary>
		/// Gates the header-box readers (ftyp, mvhd, tkhd, mdhd, smhd). When false they return
		/// false without reading anything, so ProcessContainer skips those boxes.
		/// </summary>
		private	bool inspect = true;
		/// <summary>
		/// Nesting depth, raised and lowered around each box and descriptor. Every increment is
		/// paired with a decrement in the same method, so it returns to its starting value.
		/// </summary>
		private int indent_level = 0;

		/// <summary>
		/// Raw DecoderSpecificInfo bytes from the esds box. GetTrackFormat needs at least 2 of them
		/// and passes the whole array on to the media format.
		/// </summary>
		private byte[]	esds_config = null;
		/// <summary>
		/// Number of samples given by stsz. It bounds curr_frame in Advance and ReadSampleData and
		/// caps the result of FirstSampleOfChunk.
		/// </summary>
		private uint	frame_count = 0;
		/// <summary>
		/// Holds either one entry per sample, or a single entry with the common size when stsz
		/// gives a default size.
		/// </summary>
		private uint[]	frame_size = null;
		/// <summary>
		/// File offsets from stco or co64. These are per chunk, not per frame, so Seek indexes this
		/// array by chunk number.
		/// </summary>
		private ulong[]	frame_offset = null;
		private uint[]	chunk_first = null;		// stsc first chunk (1 based) of each entry
		private uint[]	chunk_samples = null;	// stsc samples per chunk of each entry
		/// <summary>
		/// Zero-based index of the next sample to read. Advance moves it forward, and Seek resets
		/// it to the first sample of the target chunk.
		/// </summary>
		private uint	curr_frame = 0;
        private uint mv_tk_timescale = 0;       // used for calculating movie/track duration

        private long presentation_time = 0;     // sample presentation time in msec

        /// <summary>
        /// Average bitrate from the decoder config descriptor, passed to UpdateMediaInfo and
        /// WaitForData. It stays 0 if no such descriptor was read.
        /// </summary>
        private int average_bit_rate = 0;

		/// <summary>
		/// Handler type of the most recently parsed hdlr box. Because hdlr is handled before minf
		/// within mdia, it tells ProcessSampleTableBoxes and ProcessSampleDescBoxes which kind of
		/// track they are inside.
		/// </summary>
		private HandlerType media_handler;

		/// <summary>
		/// Reused across ReadSampleData calls; it is only ever grown, never shrunk.
		/// </summary>
		private byte[] read_buffer;

		// ESDS Object Descriptor types
		private const byte MP4_DESCR_TAG = (byte)0x03;
		private const byte MP4_DECODER_CONFIG_DESCR_TAG = (byte)0x04;
		private const byte MP4_DECODER_SPEC_DESCR_TAG = (byte)0x05;

		/// <summary>
		/// GetTrackFormat indexes this with the 5-bit audio object type taken from the top of the
		/// first config byte, so only the first 32 entries are reachable there.
		/// </summary>
		private string[] ESDS_OBJTYPE_TABLE = new string[] {
			"Null",					//  0 - Null
			"AAC Main",				//  1 - AAC main
			"AAC LC (Low Complexity)",		//  2 - Low complexity AAC
			"AAC SSR (Scalable Sample Rate)",	//  3 - Scalable Sampling rate AAC
			"AAC LTP (Long Term Prediction)",	//  4 - AAC with long term prediction
			"SBR (Spectral Band Replication)",	//  5 - SBR (Spectral Band Replication)
			"AAC Scalable",				//  6 - AAC scalable
			"TwinVQ",				//  7 - Twin VQ
			"CELP (Code Excited Linear Prediction)",	//  8 - CELP
			"HXVC (Harmonic Vector eXcitation Coding)",	//  9 - HVXC
			"[10] Reserved", 			// 10 - reserved
			"[11] Reserved", 			// 11 - reserved
			"TTSI (Text-To-Speech Interface)",	// 12 - Text to speech input interface
			"Main Synthesis", 			// 13 - Main Synthetic
			"Wavetable Synthesis", 			// 14 - Wavetable synthesizer
			"General MIDI", 			// 15 - General MIDI
			"Algorithmic Synthesis and Audio Effects", // 16 - Algorithmic Synthesis/Audio FX
			"ER (Error Resilient) AAC LC",		// 17 - Error resilient AAC, AAC LC
			"[18] Reserved", 			// 18 - reserved
			"ER AAC LTP", 				// 19 - Error resilient AAC, AAC LTP
			"ER AAC Scalable", 			// 20 - Error resilient AAC, Scalable
			"ER TwinVQ", 				// 21 - Error resilient TwinVQ
			"ER BSAC (Bit-Sliced Arithmetic Coding)",// 22 - Error resilient BSAC
			"ER AAC LD (Low Delay)", 		// 23 - Error resilient AAC, LD
			"ER CELP", 				// 24 - Error resilient CELP
			"ER HVXC", 				// 25 - Error resilient HVXC
			"ER HILN (Harmonic and Individual Lines plus Noise)",	// 26 - Error resilient HILN
			"ER Parametric", 			// 27 - Error resilient Parametric
			"SSC (SinuSoidal Coding)", 		// 28 - SSC
			"PS (Parametric Stereo)", 		// 29 - PS
			"MPEG Surround", 			// 30 - MPEG surround
			"(Escape value)", 			// 31 - Escape
			"Layer-1", 				// 32 - Layer 1
			"Layer-2", 				// 33 - Layer 2
			"Layer-3", 				// 34 - Layer 3
			"DST (Direct Stream Transfer)", 	// 35 - DST
			"ALS (Audio Lossless)", 		// 36 - ALS
			"SLS (Scalable LosslesS)", 		// 37 - SLS
			"SLS non-core", 			// 38 - SLS non-core
			"ER AAC ELD (Enhanced Low Delay)", 	// 39 - Error resilient AAC ELD
			"SMR (Symbolic Music Representation) Simple",	// 40 - SMR Simple
			"SMR Main", 				// 41 - SMR Main
			"USAC (Unified Speech and Audio Coding) (no SBR)",		// 42 - USAC
			"SAOC (Spatial Audio Object Coding)", 	// 43 - SAOC
			"LD MPEG Surround", 			// 44 - LD MPEG Surround
			"USAC" 					// 45 - USAC
		};

		/// <summary>
		/// Indexed by the 4-bit sampling frequency index that straddles the first two config bytes.
		/// Indices 13 to 15 map to 0.
		/// </summary>
		private int[] ESDS_FREQ_TABLE =	new int[] {
			96000, 88200, 64000, 48000, 44100, 32000,
			24000, 22050, 16000, 12000, 11025, 8000,
			7350,  0,     0,     0
		};

		/// <summary>
		/// Indexed by the 4-bit channel configuration. Values 1 to 7 map to themselves and 8 to 15
		/// map to 0.
		/// </summary>
		private	int[]	ESDS_CHANNEL_TABLE = new int[] {
			0, 1, 2, 3, 4, 5, 6, 7,
			0, 0, 0, 0, 0, 0, 0, 0
		};

		public AACExtractor ()
		{
		}

		/// <summary>
		/// Four-character box type codes packed big-endian into a uint, compared against the tag
		/// read by ProcessBoxHeader. NONE is the value a tag holds before any header is read.
		/// </summary>
		private class AACTag
		{
			public const uint NONE = 0;
			public const uint UUID = 0x75756964;
			// Top level boxes of AAC (MP4) file
			public const uint FTYP = 0x66747970;
			public const uint MOOV = 0x6d6f6f76;
			public const uint MDAT = 0x6d646174;

			// Boxes under MOOV box
			public const uint MVHD = 0x6d766864;
			public const uint TRAK = 0x7472616b;

			// Boxes under TRAK box
			public const uint TKHD = 0x746b6864;
			public const uint MDIA = 0x6d646961;

			// Boxes under MDIA boxes
			public const uint MDHD = 0x6d646864;
			public const uint HDLR = 0x68646c72;
			public const uint MINF = 0x6d696e66;

			// Boxes under MINF boxes
			public const uint	SMHD	=0x736d6864;
			public const uint	DINF	=0x64696e66;
			public const uint	STBL	=0x7374626c;
			public	const uint	DREF	=0x64726566;

			// Boxes under STBL box
			public	const uint	STSD	=0x73747364;
			public	const uint	STTS	=0x73747473;
			public	const uint	STSC	=0x73747363;
			public	const uint	STSZ	=0x7374737A;
			public	const uint	STCO	=0x7374636F;
			public	const uint	CO64	=0x636F3634;

			// Boxes under STSD box
			public	const uint	MP4A	=0x6D703461;

			// Boxes under MP4A box
			public	const uint	ESDS	=0x65736473;

			/// <summary>
			/// Unpacks the code most significant byte first, so 0x41424344 becomes "ABCD". NONE and
			/// UUID get fixed labels instead.
			/// </summary>
			public static string ToString(uint value)
			{
				if (value == NONE)
				{
					return "Unknown/Unsupported";
				}
				else if (value == UUID)
				{
					return "uuid (unsupported)";
				}
				else
				{
					char[] chars = new char[4];
					for (int i=3; i>=0; --i)
					{
						chars[3-i] = (char)((value >> (i*8)) & 0xFF);
					}
					return new string(chars);
				}
			}
		}

		// delegate for processing box content
		private delegate bool BoxHandler(ulong size, uint tag);	// size includes header size

		private enum HandlerType : uint
		{
			Video = 0x76696465, 	// 'vide'
			Audio = 0x736f756e,		// 'soun'
			Hint = 0x68696e74,		// 'hint'
			Metadata = 0x6d657461,	// 'meta'
			AuxVideo = 0x61757876	// 'auxv'
		}

		public ulong BytesRead
		{
			// Reports 0 rather than touching the source when none is attached.
			get { return (ulong)(MediaSource == null ? 0L : (long)MediaSource.BytesRead); }
		}

		public byte[] ESDSConfig
		{
			get { return esds_config; }
		}

		public override long SampleTime
		{
			// Milliseconds of the last sample read, as computed at the end of ReadSampleData.
			get { return presentation_time; }
		}

		#region implement base class methods
		protected override void OnSetDataSource(IMediaSource source)
		{
		}

		// Perform Base class ReleaseDataSource operations (plus AAC specific cleanup)
		public override void ReleaseDataSource()
		{
			// call base class
			base.ReleaseDataSource();
			// AAC cleanup
			this.indent_level = 0;
			// Clearing the tables sets frame_count to 0, so ReadSampleData and Advance stop until
			// SelectTrack parses the next source.
			this.mv_tk_timescale = 0;
			this.curr_frame = 0;
			this.esds_config = null;
			this.frame_count = 0;
			this.frame_size = null;
			this.frame_offset = null;
			this.chunk_first = null;
			this.chunk_samples = null;
			this.presentation_time = 0;
		}

		// index of the first sample held in the given zero based chunk
		private uint FirstSampleOfChunk(uint chunk)
		{
			// Without an stsc table each chunk is treated as holding one sample, so the chunk
			// index is returned as the sample index.
			if (this.chunk_first == null || this.chunk_samples == null)
			{
				return chunk;
			}
			ulong sample = 0;
			// Each stsc entry covers the chunks from its first chunk up to the next entry's first
			// chunk, and only the part below the target chunk is counted. Example: chunk_first
			// [1,3], chunk_samples [10,5], chunk 4. Entry 0 covers chunks 0-1 for 20 samples,
			// entry 1 covers chunks 2-3 for 10, giving 30.
			for (int i = 0; i < this.chunk_first.Length; i++)
			{
				// Converts the 1-based stsc value to a zero-based chunk index. The loop stops at
				// the first entry that starts at or beyond the target chunk.
				uint start = this.chunk_first[i] - 1;
				if (start >= chunk)
				{
					break;
				}
				// The last entry has no successor, so its range runs up to the target chunk.
				uint end = (i + 1 < this.chunk_first.Length) ? Math.Min(this.chunk_first[i + 1] - 1, chunk) : chunk;
				if (end > start)
				{
					sample += (ulong)(end - start) * this.chunk_samples[i];
				}
			}
			// Capped at frame_count so the result can never index past the sample count.
			return (uint)Math.Min(sample, (ulong)this.frame_count);
		}

		private void ProcessStream()
		{
            // Walks every top-level box with inspect on. Int64.MaxValue serves as the container
            // size so the loop ends only when a box header cannot be read. Inspect is switched off
            // afterwards.
            if (MediaSource == null)
            {
                return;
            }

            inspect = true;

            // process the file
            ProcessContainer((ulong)Int64.MaxValue, new BoxHandler(ProcessTopLevelBoxes));

			inspect = false;
		}

        private bool ProcessTopLevelBoxes(ulong size, uint tag)
        {

            // Only ftyp and moov are handled. Any other top-level box, mdat included, returns
            // false and is skipped by ProcessContainer.
            bool retval = false;

            // process top level boxes
            if (tag == AACTag.FTYP)
            {
                retval = ProcessFileTypeBox(size);
            }
            else if (tag == AACTag.MOOV)
            {
                retval = ProcessContainer(size, new BoxHandler(ProcessMovieBoxes));
            }

            return retval;
        }

        #endregion

        #region private helper functions
        private string Indent(int level)
		{
			// Builds two dashes per level; for example, level 3 gives six dashes.
			string str = String.Empty;
			while (level-- > 0)
			{
				str += "--";
			}
			return str;
		}

		private void LogInspection(string str)
		{
			if (this.inspect)
			{
			}
		}

        private bool EnsureBytesAvailable(ulong bytes)
        {
            // Waits up to WAIT_LIMIT_MS for the requested byte count and succeeds only on
            // WaitStatus.Success. Convert.ToInt64 throws for counts above Int64.MaxValue.
            if (MediaSource == null)
            {
                return false;
            }
            return MediaSource.WaitForData(Convert.ToInt64(bytes), WAIT_LIMIT_MS) == WaitStatus.Success;
        }

        private void SkipBytes(ulong size)
		{
			// Moves relative to the current position rather than reading, which keeps the stream
			// aligned with box boundaries after a handler declines a box.
			MediaSource.SeekBytes (size, SeekOrigin.Current);
        }

        private bool ProcessMetaData()
        {
            // Scans top-level boxes with waits enabled, skipping each one until moov appears, then
            // waits for the whole moov content before parsing it. Returns true only when moov was
            // found and fully available. Running out of readable headers first yields false.
            bool retVal = false;

            if (MediaSource == null)
            {
                throw new AACParseException("Cannot process meta data, audio source is null!");
            }

            uint header_size, tag;
            ulong contentSize;

            // Starting at NONE guarantees the loop reads at least one header.
            tag = 0;
            // look for 'moov' box.
            while ((tag != AACTag.MOOV) && ProcessBoxHeader(out header_size, out contentSize, out tag, true))
            {
                if (tag == AACTag.MOOV)
                {
                    // Now process moov box
                    if (EnsureBytesAvailable(contentSize))
                    {
                        retVal = ProcessContainer(contentSize, new BoxHandler(ProcessMovieBoxes));
                    }
                    else
                    {
		                Log.Error (TAG, "ProcessMetaData() - moov box found but could not get enough bytes, needed {0} bytes", contentSize);
                    }
                }
                else
                {
                    SkipBytes(contentSize);
                }
            }
            return retVal;
        }

		private bool ProcessContainer(ulong containerSize, BoxHandler processBoxContents)
		{
			uint header_size;
            uint tag;
            ulong contentSize;

			// containerSize bounds the loop. Each pass deducts the full box, header plus content,
			// whether the handler consumed it or it was skipped. The method always returns true,
			// so a parent handler treats the container as consumed.
			while ((containerSize > 0) && ProcessBoxHeader(out header_size, out contentSize, out tag))
			{
				this.indent_level++;

				// hand the message process off to the handler delegate
				if (!processBoxContents(contentSize, tag))
				{
					// skip the rest of the box contents
					SkipBytes(contentSize);
				}

				containerSize -= (header_size + contentSize);

				this.indent_level--;
			}

			return true;
		}

        private bool ProcessBoxHeader(out uint headerSize, out ulong contentSize, out uint tag, bool ensureBytes = false)
		{
			// Returns the content size, which is the total size minus the header. A size of 1
			// means a 64-bit size follows, making the header 16 bytes; a uuid type adds 16 bytes
			// of extended type, which are skipped. Example: a 32-bit size of 24 gives 8 header
			// bytes and 16 content bytes. A size of 0, or a size between 2 and 7, returns false,
			// which ends the enclosing ProcessContainer loop.
			headerSize = 0;
			contentSize = 0;
			tag = 0;
            // With ensureBytes set, each read first waits for its bytes. ProcessMetaData uses this
            // while the file may still be arriving.
            if (ensureBytes && !EnsureBytesAvailable(4))
            {
                return false;
            }
            UInt32 box_size = MediaSource.ReadUInt (4);
			if (box_size > 0)
			{
                if (ensureBytes && !EnsureBytesAvailable(4))
                {
                    return false;
                }
                tag = MediaSource.ReadUInt (4);
				headerSize += 8;

				if (box_size == 1)
				{
                    if (ensureBytes && !EnsureBytesAvailable(8))
                    {
                        return false;
                    }
                    contentSize = MediaSource.ReadULong ();
					headerSize += 8;
				}

				if (tag == AACTag.UUID)	// 4 char (128 bit) extended type
				{
					Log.Error (TAG, "Box with extended type currently is not supported!");
					SkipBytes(16);
					headerSize += 16;
				}

				// Runs after the uuid bytes are consumed, so a rejected header has already
				// advanced the stream past every byte it read.
				if (box_size == 1 && contentSize < 16)
				{
					Log.Error (TAG, "Expecting box extended size to be >= 16, but extended size is {0}", contentSize);
				}
				else if (box_size > 1 && box_size < 8)
				{
					Log.Error (TAG, "Expecting box size to be >= 8, but size is {0}", box_size);
				}
				else
				{
					// In the 64-bit form, contentSize temporarily holds the full box size until
					// the header length is subtracted here.
					contentSize = (box_size == 1 ? contentSize : box_size) - headerSize;
					this.LogInspection(string.Format("Box {0}, size {1}", AACTag.ToString(tag), contentSize));
					return true;
				}

			}
			else
			{
				this.LogInspection("End");
			}

			return false;
		}

		private bool ProcessFullBoxParams(out byte version, out uint flags)
		{
			// Reads the 1-byte version and 24-bit flags that open every full box, leaving the
			// stream 4 bytes further on. The method always returns true.
			version = MediaSource.ReadByte ();
			flags = MediaSource.ReadUInt (3);

			return true;
		}

		private bool ProcessFileTypeBox(ulong size)
		{
			bool retval = false;

			// Reads the major brand and minor version, then treats the rest of the content as
			// 4-byte compatible brands until size reaches 0. Without inspect it reads nothing and
			// returns false, so the container skips the box.
			if (this.inspect)
			{
				this.indent_level++;

				uint majorBrand = MediaSource.ReadUInt (4);
				uint minorVersion = MediaSource.ReadUInt (4);
				this.LogInspection(string.Format("Major brand: {0}", AACTag.ToString(majorBrand)));
				this.LogInspection(string.Format("Minor version: {0}", (minorVersion == 0) ? "None": AACTag.ToString(minorVersion)));

				// Accounts for the 8 bytes of major brand and minor version already consumed.
				size -= 8;
				uint compatibleBrand = 0;
				while (size > 0)
				{
					compatibleBrand = MediaSource.ReadUInt (4);
					this.LogInspection(string.Format("Compatible brand: {0}", AACTag.ToString(compatibleBrand)));
					size -= 4;
				}

				this.indent_level--;
				retval = true;
			}

			return retval;
		}

		private bool ProcessMovieBoxes(ulong size, uint tag)
		{
			bool retval = false;

			// Handles mvhd and recurses into each trak; the container skips other moov children.
			if (tag == AACTag.MVHD)
			{
				retval = ProcessMovieHeaderBox(size);
			}
			else if (tag == AACTag.TRAK)
			{
				retval = ProcessContainer(size, new BoxHandler(ProcessTrackBoxes));
			}

			return retval;
		}

		private bool ProcessMovieHeaderBox(ulong size)
		{
			bool retval = false;

			// Version 1 uses 64-bit creation, modification and duration fields; otherwise they are
			// 32-bit. The timescale is always 32 bits and is kept in mv_tk_timescale for the tkhd
			// durations. Example: duration 441000 at timescale 44100 logs 10 sec, while an
			// all-ones duration or a zero timescale logs 0. The 80 bytes after the duration are
			// skipped.
			if (this.inspect)
			{
				this.indent_level++;

				// full boxes have 3 bytes of flags and 1 byte of vesion
				byte version;
				uint flags;

				if (ProcessFullBoxParams(out version, out flags))
				{
					// creation_time
					// modification_time
					if (version == 1)
					{
						// 64 bit created time
						ulong createTime = MediaSource.ReadULong ();
						// 64 bit Modified TIme
						ulong modifiedTime = MediaSource.ReadULong ();
						// 32 bit time scale
						this.mv_tk_timescale = MediaSource.ReadUInt (4);
						// 64 bit duration
						ulong duration = MediaSource.ReadULong ();
						this.LogInspection(string.Format("Created: {0}", TimeSpan.FromSeconds (createTime).ToString()));
						this.LogInspection(string.Format("Modified: {0}", TimeSpan.FromSeconds(modifiedTime).ToString()));
						this.LogInspection(string.Format("Duration: {0} sec", (duration == UInt64.MaxValue || this.mv_tk_timescale == 0) ? 0:((double)duration/(double)this.mv_tk_timescale)));
					}
					else
					{
						// 32 bit created time
						uint createTime = MediaSource.ReadUInt (4);
						// 32 bit Modified TIme
						uint modifiedTime = MediaSource.ReadUInt (4);
						// 32 bit time scale
						this.mv_tk_timescale = MediaSource.ReadUInt (4);
						// 32 bit duration
						uint duration = MediaSource.ReadUInt (4);
						this.LogInspection(string.Format("Created: {0}", TimeSpan.FromSeconds (createTime).ToString()));
						this.LogInspection(string.Format("Modified: {0}", TimeSpan.FromSeconds(modifiedTime).ToString()));
						this.LogInspection(string.Format("Duration: {0} sec", (duration == UInt32.MaxValue || this.mv_tk_timescale == 0) ? 0:((double)duration/(double)this.mv_tk_timescale)));
					}
					// We don't care about rest of the details
					SkipBytes(80);
				}

				this.indent_level--;
				retval = true;
			}

			return retval;
		}

		private bool ProcessTrackBoxes(ulong size, uint tag)
		{
			bool retval = false;
			// Handles tkhd and recurses into mdia; the container skips other trak children.
			if (tag == AACTag.TKHD)
			{
				retval = ProcessTrackHeaderBox(size);
			}
			else if (tag == AACTag.MDIA)
			{
				retval = ProcessContainer(size, new BoxHandler(ProcessMediaBoxes));
			}

			return retval;
		}

		private bool ProcessTrackHeaderBox(ulong size)
		{
			bool retval = false;

			// Same version split as mvhd, but a track ID and 4 reserved bytes take the timescale's
			// place. The duration is shown with the timescale stored from mvhd, so it logs 0 if
			// mvhd has not been read first. The 60 bytes after the duration are skipped.
			if (this.inspect)
			{
				this.indent_level++;

				// full boxes have 3 bytes of flags and 1 byte of vesion
				byte version;
				uint flags;

				if (ProcessFullBoxParams(out version, out flags))
				{
					// creation_time
					// modification_time
					if (version == 1)
					{
						// 64 bit created time
						ulong createTime = MediaSource.ReadULong ();
						// 64 bit Modified TIme
						ulong modifiedTime = MediaSource.ReadULong ();
						// 32 bit track ID
						uint trackID = MediaSource.ReadUInt (4);
						// reserved 32 bit - skip it
						SkipBytes(4);
						// 64 bit duration
						ulong duration = MediaSource.ReadULong ();
						this.LogInspection(string.Format("Created: {0}", TimeSpan.FromSeconds (createTime).ToString()));
						this.LogInspection(string.Format("Modified: {0}", TimeSpan.FromSeconds(modifiedTime).ToString()));
						this.LogInspection(string.Format("Track ID: {0}", trackID));
						this.LogInspection(string.Format("Duration: {0} sec", (duration == UInt64.MaxValue || this.mv_tk_timescale == 0) ? 0:((double)duration/(double)this.mv_tk_timescale)));
					}
					else
					{
						// 32 bit created time
						uint createTime = MediaSource.ReadUInt (4);
						// 32 bit Modified TIme
						uint modifiedTime = MediaSource.ReadUInt (4);
						// 32 bit track ID
						uint trackID = MediaSource.ReadUInt (4);
						// reserved 32 bit - skip it
						SkipBytes(4);
						// 32 bit duration
						uint duration = MediaSource.ReadUInt (4);
						this.LogInspection(string.Format("Created: {0}", TimeSpan.FromSeconds (createTime).ToString()));
						this.LogInspection(string.Format("Modified: {0}", TimeSpan.FromSeconds(modifiedTime).ToString()));
						this.LogInspection(string.Format("Track ID: {0}", trackID));
						this.LogInspection(string.Format("Duration: {0} sec", (duration == UInt32.MaxValue || this.mv_tk_timescale == 0) ? 0:((double)duration/(double)this.mv_tk_timescale)));
					}
					// We don't care about rest of the details
					SkipBytes(60);
				}

				this.indent_level--;
				retval = true;
			}

			return retval;
		}

		private bool ProcessMediaBoxes(ulong size, uint tag)
		{
			bool retval = false;

			if (tag == AACTag.MDHD)
			{
				retval = ProcessMediaHeaderBox(size);
			}
			else if (tag == AACTag.HDLR)
			{
				// hdlr is handled here, before minf is entered, because its handler type decides
				// whether stbl content is parsed. Convert.ToUInt32 throws if the content size
				// exceeds 32 bits.
				retval = ProcessMediaHandlerBox(Convert.ToUInt32(size));
			}
			else if (tag == AACTag.MINF)
			{
				retval = ProcessContainer(size, new BoxHandler(ProcessMediaInfoBoxes));
			}

			return retval;
		}

		private bool ProcessMediaHeaderBox(ulong size)
		{
			bool retval = false;

			// Uses the media's own timescale, read into a local, for the logged duration and
			// stores nothing. The trailing 4 bytes after the duration are skipped.
			if (this.inspect)
			{
				this.indent_level++;

				// full boxes have 3 bytes of flags and 1 byte of vesion
				byte version;
				uint flags;

				if (ProcessFullBoxParams(out version, out flags))
				{
					// creation_time
					// modification_time
					if (version == 1)
					{
						// 64 bit created time
						ulong createTime = MediaSource.ReadULong ();
						// 64 bit Modified TIme
						ulong modifiedTime = MediaSource.ReadULong ();
						// 32 bit time scale
						uint timeScale = MediaSource.ReadUInt (4);
						// 64 bit duration
						ulong duration = MediaSource.ReadULong ();
						this.LogInspection(string.Format("Created: {0}", TimeSpan.FromSeconds (createTime).ToString()));
						this.LogInspection(string.Format("Modified: {0}", TimeSpan.FromSeconds(modifiedTime).ToString()));
						this.LogInspection(string.Format("Duration: {0} sec", (duration == UInt64.MaxValue || timeScale == 0) ? 0:((double)duration/(double)timeScale)));
					}
					else
					{
						// 32 bit created time
						uint createTime = MediaSource.ReadUInt (4);
						// 32 bit Modified TIme
						uint modifiedTime = MediaSource.ReadUInt (4);
						// 32 bit time scale
						uint timeScale = MediaSource.ReadUInt (4);
						// 32 bit duration
						uint duration = MediaSource.ReadUInt (4);
						this.LogInspection(string.Format("Created: {0}", TimeSpan.FromSeconds (createTime).ToString()));
						this.LogInspection(string.Format("Modified: {0}", TimeSpan.FromSeconds(modifiedTime).ToString()));
						this.LogInspection(string.Format("Duration: {0} sec", (duration == UInt32.MaxValue || timeScale == 0) ? 0:((double)duration/(double)timeScale)));
					}
					// We don't care about rest of the details
					SkipBytes(4);
				}

				this.indent_level--;
				retval = true;
			}

			return retval;
		}

		private bool ProcessMediaInfoBoxes(ulong size, uint tag)
		{
			bool retval = false;

			// Reads smhd and recurses into dinf and stbl; any other minf child is skipped.
			if (tag == AACTag.SMHD)
			{
				retval = ProcessSoundMediaHeaderBox(size);
			}
			else if (tag == AACTag.DINF)
			{
				retval = ProcessContainer(size, new BoxHandler(ProcessDataInfoBoxes));
			}
			else if (tag == AACTag.STBL)
			{
				retval = ProcessContainer(size, new BoxHandler(ProcessSampleTableBoxes));
			}

			return retval;
		}

		private bool ProcessSoundMediaHeaderBox(ulong size)
		{
			bool retval = false;

			if (this.inspect)
			{
				this.indent_level++;

				// full boxes have 3 bytes of flags and 1 byte of vesion
				byte version;
				uint flags;

				// Consumes the 2-byte balance and 2 reserved bytes that follow the full box
				// params.
				if (ProcessFullBoxParams(out version, out flags))
				{
					ushort balance = MediaSource.ReadUShort ();
					this.LogInspection(string.Format("Balance: {0}", balance));
					// skip reserved 16 bits
					SkipBytes(2);
				}

				this.indent_level--;
				retval = true;
			}

			return retval;
		}

		private bool ProcessDataInfoBoxes(ulong size, uint tag)
		{
			// Always returns false, so the container skips every dinf child.
			bool retval = false;

			// most likely a 'dref'
			// we'll skip it

			return retval;
		}

		private bool ProcessSampleTableBoxes(ulong size, uint tag)
		{
			bool retval = false;

			// only the audio track's tables are kept; another track's would overwrite them
			if (this.media_handler != HandlerType.Audio)
			{
				return retval;
			}

			// stts is read for logging only. stsz, stsc and stco/co64 fill the tables that
			// ReadSampleData, FirstSampleOfChunk and Seek rely on.
			if (tag == AACTag.STSD)
			{
				retval = ProcessSampleDescBox(size);
			}
			else if (tag == AACTag.STTS)
			{
				retval = ProcessDecodingTimeToSampleBox(size);
			}
			else if (tag == AACTag.STSZ)
			{
				retval = ProcessSampleSizeBox(size);
			}
			else if (tag == AACTag.STSC)
			{
				retval = ProcessSampleToChunkBox(size);
			}
			else if (tag == AACTag.STCO)
			{
				retval = ProcessChunkOffsetBox(size);
			}
			else if (tag == AACTag.CO64)
			{
				retval = ProcessChunkOffsetBox(size, true);
			}

			return retval;
		}

		private bool ProcessSampleDescBoxes(ulong size, uint tag)
		{
			bool retval = false;

			// Only audio sample entries are parsed. Returning false for any other handler makes
			// ProcessSampleDescBox skip the entry.
			switch (this.media_handler)
			{
			case HandlerType.Audio:
				retval = ProcessAudioSampleEntry(size);
				break;
			case HandlerType.AuxVideo:
			case HandlerType.Hint:
			case HandlerType.Metadata:
			case HandlerType.Video:
			default:
				break;
			}

			return retval;
		}

		private bool ProcessMediaHandlerBox(uint size)
		{
			// Stores the handler type even when it is none of the listed values, so a later stbl
			// is skipped unless the type is Audio. The name length is size minus 24: 4 bytes of
			// version and flags, 4 pre-defined, 4 handler type and 12 reserved.
			this.indent_level++;

			byte version;
			uint flags;

			if (ProcessFullBoxParams(out version, out flags))
			{
				// skip pre-defined 32 bit
				SkipBytes(4);
				// read handler type - 32 bit
				uint handler_type = MediaSource.ReadUInt (4);

				switch ((HandlerType)handler_type)
				{
				case HandlerType.AuxVideo:
				case HandlerType.Hint:
				case HandlerType.Metadata:
				case HandlerType.Audio:
				case HandlerType.Video:
					this.media_handler = (HandlerType)handler_type;
					break;
				default:
					Log.Info(TAG, "Unsupported media handler type {0} in hdlr box", AACTag.ToString(handler_type));
					this.media_handler = (HandlerType)handler_type;
					break;
				}

				// skip 12 bytes reserved
				SkipBytes(12);

				// remaining size is handler name - if size is 1, then its 0 terminated C string,
				// if the size is > 1, it is pascal string
				string name = MediaSource.ReadString(size - 24);
				this.LogInspection(string.Format("Handler: {0}", this.media_handler));
				this.LogInspection(String.Format("Name: {0}", name.Substring (1)));
			}

			this.indent_level--;

			return true;
		}

		private bool ProcessSampleDescBox(ulong size)
		{
			this.indent_level++;

			byte version;
			uint flags;

			if (ProcessFullBoxParams(out version, out flags))
			{
				// Entries follow the count field directly, so each entry's header is parsed here
				// rather than through ProcessContainer. A header that cannot be read throws.
				uint entries = MediaSource.ReadUInt (4);

				uint tmp_header_size;
				ulong tmp_content_size;
				uint tmp_tag;

				while (entries-- > 0)
				{
					if (!ProcessBoxHeader(out tmp_header_size, out tmp_content_size, out tmp_tag))
					{
						throw new AACParseException("Unable to find a box in sample description - stsd box!");
					}

					// hand the message process off to the handler delegate
					if (!ProcessSampleDescBoxes(tmp_content_size, tmp_tag))
					{
						// skip the rest of the box contents
						SkipBytes(tmp_content_size);
					}
				}
			}

			this.indent_level--;

			return true;
		}

		private bool ProcessAudioSampleEntry(ulong size)
		{
			// Walks the fixed audio sample entry: 6 reserved bytes, 2 data reference index, 8
			// reserved, channel count, sample size, 4 pre-defined/reserved, then the 16.16 sample
			// rate. The integer half of the rate is read and the fraction is skipped; for example,
			// a rate field of 0xAC440000 yields 44100. The esds box must follow immediately, and
			// any other box type throws.
			this.indent_level++;

			// skipping 6 reserved bytes
			SkipBytes(6) ;
			// skip 2 bytes data reference index
			SkipBytes(2);
			// skip 8 reserved bytes
			SkipBytes(8);
			// number of channels
			ushort num_channels = MediaSource.ReadUShort ();
			// sample sixe
			ushort sample_size = MediaSource.ReadUShort ();
			// skip 4 bytes - pre-defined and reserved
			SkipBytes(4);
			// skip 2 bytes of integer part of sample rate
			// this field's use is depricated in >= version 1
			uint sample_rate = MediaSource.ReadUInt (2);
			// skip 2 bytes of reserved
			SkipBytes(2);
			LogInspection(string.Format("Channels: {0}", num_channels));
			LogInspection(string.Format("Sample Size: {0}", sample_size));
			LogInspection(string.Format("Sample Rate: {0}", sample_rate));

			uint tmp_header_size;
			ulong esds_content_size;
			// process the ESDS box in the sample entry
			uint tmp_tag;
			if (!ProcessBoxHeader(out tmp_header_size, out esds_content_size, out tmp_tag) || tmp_tag != AACTag.ESDS)
			{
				throw new AACParseException("Unable to find esds box inside mp4a box!");
			}

			// Convert.ToUInt32 throws if the esds content size needs more than 32 bits.
			if (!ProcessESDSBox(Convert.ToUInt32(esds_content_size)))
			{
				throw new AACParseException("Could not parse esds box!");
			}

			this.indent_level--;

			return true;
		}

		// read up to 4 bytes packed 7 bit
		private uint ReadDescrLength()
		{
			int curr;
			int num_bytes = 0;
			uint length = 0;

			try
			{
				// Each byte adds its low 7 bits, and a set top bit means another byte follows, up
				// to 4 bytes. Example: 0x81 0x10 gives (1 << 7) | 0x10 = 144. A read exception is
				// logged, and the length gathered so far is returned.
				do
				{
					curr = MediaSource.ReadByte ();
					if (curr >= 0)
					{
						num_bytes++;
						length = (length << 7) | (Convert.ToUInt32(curr) & 0x7F);
					}
				} while ((curr >= 0) && ((curr & 0x80) > 0) && num_bytes < 4);
			}
			catch (Exception e)
			{
				Log.Error(TAG, "Exception caught: {0}", e);
			}

			return length;
		}

		private bool ProcessESDSBox(uint size)
		{
			// Marks the end of the esds content, taken before the version and flags are read, so
			// anything the descriptor parsing leaves unread is skipped at the end. Parsing follows
			// the nesting of ES descriptor, decoder config descriptor and decoder specific info.
			// Exceptions are logged, and the method still returns true.
			ulong limit = MediaSource.BytesRead + size;

			// full boxes have 3 bytes of flags and 1 byte of vesion
			byte version;
			uint flags;

			if (ProcessFullBoxParams(out version, out flags))
			{
				try
				{
					byte desc_tag = MediaSource.ReadByte ();
					ushort es_id;
					uint length;
					// With the ES descriptor tag present, its length, 16-bit ES ID and flag byte
					// are read. Otherwise the ES ID is read straight after the byte already taken.
					if (desc_tag == MP4_DESCR_TAG)
					{
						length = ReadDescrLength();
						// Read ES ID 16 bits
						es_id = MediaSource.ReadUShort ();
						// flags
						byte flags_prio = MediaSource.ReadByte ();
						LogInspection (String.Format ("Elementary Stream Descriptor: Length {0}", length));
						this.indent_level++;
						LogInspection (String.Format ("es ID: {0}", es_id));
						LogInspection (String.Format ("Priority: {0}", flags_prio));
						this.indent_level--;

					}
					else
					{
						es_id = MediaSource.ReadUShort ();
						LogInspection (String.Format ("Elementary Stream Descriptor: es ID: {0}", es_id));
					}


					// now we are at MP4DecConfigDescr
					desc_tag = MediaSource.ReadByte();
					if (desc_tag == MP4_DECODER_CONFIG_DESCR_TAG)
					{
						// Fixed layout: object type, stream type, 3-byte buffer size, max bitrate
						// and average bitrate. The average is kept for buffering and media info.
						length = ReadDescrLength();
						byte obj_type = MediaSource.ReadByte ();
						byte stream_type = MediaSource.ReadByte ();
						// skip buffer size db - 24 bits
						SkipBytes (3);
						uint max_bitrate = MediaSource.ReadUInt (4);
						average_bit_rate = Convert.ToInt32(MediaSource.ReadUInt (4));
						LogInspection (String.Format ("Decoder Config Descriptor: Length {0}", length));
						this.indent_level++;
						LogInspection (String.Format ("Obj ID: 0x{0:X}", obj_type));
						LogInspection (String.Format ("Stream type: 0x{0:X}", stream_type));
						LogInspection (String.Format ("Max bitrate: {0}", max_bitrate));
						LogInspection (String.Format ("Avg bitrate: {0}", average_bit_rate));

						// now we are at DecSpecificInfo
						desc_tag = MediaSource.ReadByte ();
						if (desc_tag == MP4_DECODER_SPEC_DESCR_TAG)
						{
							length = ReadDescrLength ();
							LogInspection (String.Format ("Decoder Spec Descriptor: Length {0}", length));
							this.indent_level++;
							// Sized to the descriptor length before reading; GetTrackFormat later
							// decodes its first two bytes.
							this.esds_config = new byte[length];
							try
							{
								int read_bytes = MediaSource.ReadBytes(this.esds_config, 0, Convert.ToInt32(length));
								if (read_bytes >= 2)
								{
									string config = BitConverter.ToString(this.esds_config);
									LogInspection (String.Format ("Config: 0x{0}", config));
								}
								else
								{
									throw new AACParseException(string.Format("Need at least 2 bytes for ESDS config! Bytes read was {0}", read_bytes));
								}
							}
							catch (Exception e)
							{
								Log.Error(TAG, "Exception caught: {0}", e);
							}

							this.indent_level--;
						}



						this.indent_level--;
					}
					// skip rest
					if (limit - MediaSource.BytesRead > 0)
					{
						SkipBytes(limit - MediaSource.BytesRead);
					}

				}
				catch (Exception e)
				{
					Log.Error(TAG, "Exception caught: {0}", e);
				}
			}

			return true;
		}

		private bool ProcessDecodingTimeToSampleBox(ulong size)
		{
			this.indent_level++;

			byte version;
			uint flags;
			// Entries are read and logged but not stored. Timing is instead derived from the frame
			// index and the source duration in ReadSampleData.
			if (ProcessFullBoxParams(out version, out flags))
			{
				uint entries = MediaSource.ReadUInt (4);
				LogInspection(string.Format("Entries: {0}", entries));
				uint	sample_count;
				uint	sample_delta;
				for (uint i=0;i<entries;i++)
				{
					sample_count = MediaSource.ReadUInt (4);
					sample_delta = MediaSource.ReadUInt (4);
					LogInspection(String.Format("[{0}] Sample count: {1}, Sample delta: {2}", i, sample_count, sample_delta));
				}
			}

			this.indent_level--;

			return true;
		}


		private bool ProcessSampleSizeBox(ulong size)
		{
			this.indent_level++;

			byte version;
			uint flags;
			if (ProcessFullBoxParams(out version, out flags))
			{
				uint defSampleSize = MediaSource.ReadUInt (4);
				uint numSamples = MediaSource.ReadUInt (4);
				LogInspection(String.Format("Sample size: {0}, Sample count: {1}", defSampleSize, numSamples));
				if (defSampleSize == 0) // all points to their own size
				{
					// each entry is 4 bytes, following the 12 bytes of full box params, sample size and count
					ulong max_entries = size >= 12 ? (size - 12) / 4 : 0;
					if (numSamples > max_entries)
					{
						throw new AACParseException(string.Format("Sample count {0} exceeds stsz box size {1}", numSamples, size));
					}
					this.frame_count = numSamples;
					this.frame_size = new uint[this.frame_count];
					uint entrySize;
					// Only the first 20 entries are logged.
					uint maxLogs = 20;
					for (uint i=0;i<numSamples;i++)
					{
						entrySize = MediaSource.ReadUInt (4);
						if (i < maxLogs)
						{
							LogInspection(String.Format("[{0}] Entry size: {1}", i, entrySize));
						}
						this.frame_size[i] = entrySize;
					}
					if (numSamples - maxLogs > 0)
					{
						LogInspection (String.Format (" ... {0} more entries ...", (numSamples - maxLogs)));
					}
				}
				else // all samples are of same size
				{
					this.frame_count = numSamples;
					// A single-element frame_size marks the fixed-size case, and ReadSampleData
					// then uses index 0 for every frame.
					this.frame_size = new UInt32[1];
					this.frame_size[0] = defSampleSize;
				}
			}

			this.indent_level--;

			return true;
		}

		private bool ProcessSampleToChunkBox(ulong size)
		{
			this.indent_level++;

			byte version;
			uint flags;
			if (ProcessFullBoxParams(out version, out flags))
			{
				// Each 12-byte entry holds first chunk, samples per chunk and sample description
				// index; the last value is read and discarded. Both arrays are sized from the
				// entry count exactly as read.
				uint entries = MediaSource.ReadUInt (4);
				LogInspection(string.Format("Entries: {0}", entries));
				uint	first_chunk;
				uint	samples_per_chunk;
				uint	sample_desc_index;
				this.chunk_first = new uint[entries];
				this.chunk_samples = new uint[entries];
				for (uint i=0;i<entries;i++)
				{
					first_chunk = MediaSource.ReadUInt (4);
					samples_per_chunk = MediaSource.ReadUInt (4);
					sample_desc_index = MediaSource.ReadUInt (4);
					this.chunk_first[i] = first_chunk;
					this.chunk_samples[i] = samples_per_chunk;
					LogInspection(String.Format("[{0}] First chunk: {1}, Samples per chunk: {2}, Sample description index: {3}", i, first_chunk, samples_per_chunk, sample_desc_index));
				}
			}

			this.indent_level--;

			return true;
		}

		private bool ProcessChunkOffsetBox(ulong size, bool largeOffset = false)
		{
			this.indent_level++;

			byte version;
			uint flags;
			if (ProcessFullBoxParams(out version, out flags))
			{
				// stco entries are 4 bytes and co64 entries 8, and both are widened into the
				// 64-bit frame_offset. Example: 808 content bytes allow (808 - 8) / 4 = 200 stco
				// entries or 100 co64 entries; a larger count throws before allocating.
				uint entries = MediaSource.ReadUInt (4);
				// entries follow the 8 bytes of full box params and entry count
				ulong entry_bytes = largeOffset ? 8UL : 4UL;
				ulong max_entries = size >= 8 ? (size - 8) / entry_bytes : 0;
				if (entries > max_entries)
				{
					throw new AACParseException(string.Format("Chunk offset count {0} exceeds box size {1}", entries, size));
				}
				this.frame_offset = new UInt64[entries];
				LogInspection(string.Format("Entries: {0}", entries));
				uint		chunkoffset;
				ulong		chunkoffset64;
				uint maxLogs = 20;
				for (uint i=0;i<entries;i++)
				{
					// all entries are generally same types
					if (largeOffset)
					{
						chunkoffset64 = MediaSource.ReadULong ();
						this.frame_offset[i] = chunkoffset64;
						if (i < maxLogs)
						{
							LogInspection(String.Format("[{0}] Chunk Offset: {1}", i, chunkoffset64));
						}
					}
					else
					{
						chunkoffset = MediaSource.ReadUInt (4);
						this.frame_offset[i] = chunkoffset;
						if (i < maxLogs)
						{
							LogInspection(String.Format("[{0}] Chunk Offset: {1}", i, chunkoffset));
						}
					}
				}
				if (entries - maxLogs > 0)
				{
					LogInspection (String.Format (" ... {0} more entries ...", (entries - maxLogs)));
				}
			}

			this.indent_level--;

			return true;
		}
		#endregion private helper functions

		#region implement abstract methods from base class

		public override void SelectTrack(int track)
        {
            try
            {
                // Parses moov, then seeks to the first chunk's offset so the next read starts at
                // the first sample, and reports AAC and the bitrate to the source. The track
                // argument is only logged. Failures, including an empty offset table, are logged
                // and not propagated.
                if (!ProcessMetaData())
                {
                    throw new AACParseException("Could not process aac metadata (moov box)");
                }
                if (this.frame_offset == null || this.frame_offset.Length == 0)
                {
                    throw new AACParseException("Invalide frame offset table");
                }
                MediaSource.SeekBytes(this.frame_offset[0], SeekOrigin.Begin);
                MediaSource.UpdateMediaInfo(MediaType.AAC, this.average_bit_rate);
            }
            catch (Exception e)
            {
                Log.Error(TAG, "SelectTrack({0}), Exception caught: {1}", track, e);
            }
        }

		public override bool GetTrackFormat(int track, IMediaFormat mediaFormat)
		{
			bool retval = false;
			int rate = 0, num_channels = 0;
			string type = String.Empty;
			// Object type is the top 5 bits of byte 0. Frequency index is the low 3 bits of byte 0
			// plus the top bit of byte 1. Channel configuration is bits 3-6 of byte 1. Example:
			// bytes 0x12 0x10 give type 2 (AAC LC), index 4 (44100 Hz) and 2 channels.
			if (esds_config != null && esds_config.Length >= 2)
			{
				type = ESDS_OBJTYPE_TABLE [(esds_config [0] & 0xF8) >> 3];
				rate = ESDS_FREQ_TABLE [((esds_config [0] & 0x7) << 1) | (esds_config [1] >> 7)];
				num_channels = ESDS_CHANNEL_TABLE [(esds_config [1] & 0x78) >> 3];
				mediaFormat.SetAAC(rate, num_channels, esds_config);

				retval = true;
			}

			return retval;
		}

        // return true if we "should" have more data
        public override bool Advance()
        {
            // Moves curr_frame forward by one while it is below frame_count. It does not move the
            // byte position; ReadSampleData advances that by reading.
            if (this.curr_frame < this.frame_count)
            {
                ++this.curr_frame;
                return true;
            }
            return false;
        }

		public override void CancelIfWaiting()
		{
            // Interrupts a pending wait on the source; does nothing when no source is attached.
            if(MediaSource!=null)
			    MediaSource.CancelWait ();
		}

		// seek to position in absolute milliseconds
		public override int Seek(int msec, SeekOrigin origin)
		{
			// Returns the requested msec on success, and -1 when there is no source, no positive
			// duration or no offset table.
			int seek_pos = -1;
            ulong duration = MediaSource == null ? 0 : Convert.ToUInt64(MediaSource.Duration);

            // Maps the requested time to a proportional chunk index rather than using stts timing.
            // Example: 10 chunks and a ratio of 0.45 give Convert.ToUInt32(4.5), which rounds to
            // even, so chunk 4; a ratio of 1 gives 10, capped to 9.
            if (MediaSource != null && duration > 0 && this.frame_offset != null && this.frame_offset.Length > 0)
			{
				double seek_time = ((double)(msec)/(double)duration);
				seek_time = Math.Min(seek_time, 1);
				seek_time = Math.Max(seek_time, 0);
				uint chunk = Math.Min(Convert.ToUInt32(seek_time * this.frame_offset.Length), (uint)(this.frame_offset.Length - 1));
				ulong seek_to = this.frame_offset[chunk];
				// Setting curr_frame to the chunk's first sample keeps the frame sizes in step
				// with the new byte position.
				this.curr_frame = FirstSampleOfChunk(chunk);

				Log.Info(TAG, "Requested seek for {0} msec, computed AAC frame is {1}, with byte offset {2}", msec, this.curr_frame, seek_to);
				MediaSource.SeekBytes (seek_to, origin);
				seek_pos = msec;
			}

			return seek_pos;
		}

        public override int ReadSampleData(IMediaBuffer buffer, int offset, int safeReadWaitMsec)
        {
            // Returns -1 once every frame has been read, or before SelectTrack has filled the
            // tables.
            if (this.curr_frame >= this.frame_count)
            {
                return -1;
            }
        
            if (this.frame_size == null || this.frame_size.Length == 0)
            {
                return -1;
            }
            // A single-element table means every frame shares one size.
            uint size_index = this.frame_size.Length == 1 ? 0 : this.curr_frame;
            if (size_index >= this.frame_size.Length)
            {
                return -1;
            }

            int read_size = Convert.ToInt32(this.frame_size[size_index]);
            // Waits until the source holds read_size bytes, given the current position in seconds
            // and the bitrate. A failed wait returns -1 without reading.
            if (!WaitForData(this.presentation_time / 1000L, read_size, this.average_bit_rate, safeReadWaitMsec))
            {
                return -1;
            }

            int read = 0;
            try
            {
                if (read_buffer == null || read_buffer.Length < read_size)
                {
                    // Doubling on growth leaves room for larger later frames before another
                    // allocation is needed.
                    read_buffer = new byte[read_size*2]; // allocate a bit extra to make sure it never reallocates
                }

                // Reads from the current stream position, so frames are taken back to back.
                // curr_frame is not advanced here; Advance does that.
                read = MediaSource.ReadBytes(read_buffer, 0, read_size);
                if (read != read_size)
                {
                    Log.Error(TAG, "Error! Framesize is {0} but read {1} bytes!!!", read_size, read);
                }


                if (read < 0)
                {
                    return -1;
                }

                // Copy to caller buffer, so they have access to the read data
                buffer.Put(read_buffer, 0, read);

                // Time scales linearly with the frame index over the source duration. For example,
                // frame 50 of 200 with a Duration of 10 gives 2500 ms.
                this.presentation_time = Convert.ToInt64((double)this.curr_frame / (double)this.frame_count * MediaSource.Duration * 1000);
            }
            catch (Exception e)
            {
                Log.Error(TAG, "ReadSampleData(), Exception caught: {0}", e);
                return -1;
            }
            return read;
        }

        #endregion

	}
}
