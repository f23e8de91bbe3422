using System;
using System.IO;

using Hyena;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Player;
using Syroza.Selbevio.Util;

namespace Syroza.Selbevio.Player {
	/// <summary>
	/// Splits an MP3 stream into whole frames, each handed to the platform buffer as its 4-byte
	/// header followed by the frame body, with a presentation time derived from bytes consumed and
	/// bit rate.
	/// </summary>
	public class MP3Extractor : AudioExtractor
	{
		const string TAG = "MP3Extractor";

		const ushort MP3_TAG = 65531; // FFFB
		const int HEADER_SIZE = 4;
		const int DEFAULT_SAMPLING_RATE = 44100;
		const int DEFAULT_CHANNEL_COUNT = 2;

		long presentation_time;
		int curr_frame;
		int total_bytes_read;

		int bit_rate;
		int sampling_rate;
		int padding;
		int channels;
		int frame_size;
		int header_offset;

		byte[] header_buffer;
		byte[] data_buffer;
		byte[] tmp_buffer;

		public MP3Extractor ()
		{
			header_buffer = null;
			data_buffer = null;
			tmp_buffer = null;

			sampling_rate = DEFAULT_SAMPLING_RATE;
			channels = DEFAULT_CHANNEL_COUNT;
		}

		public int NumChannels {
			get { return channels; }
		}
		public int HeaderOffset {
			get { return header_offset; }
		}
		public int FrameSize {
			get { return frame_size; }
		}
		public int SamplingRate {
			get { return sampling_rate; }
		}
		public override long SampleTime {
			get { return presentation_time; }
		}

		#region implemented abstract members of AudioExtractor

		public override bool Advance ()
		{
			return true;
		}

		~MP3Extractor() {
			ReleaseDataSource ();
		}

		protected override void OnSetDataSource (IMediaSource source)
		{
			curr_frame = 0;
			total_bytes_read = 0;
			InitializeHeaderBuffer ();
		}

		void InitializeHeaderBuffer ()
		{
			if (header_buffer == null) {
				header_buffer = new byte[HEADER_SIZE];
				/* mp3 headers start with 0xFFFB. The second byte is dependent on the MPEG Version,
				   but this field doesn't matter right now, and once we get the second byte we'll udpate it.
				   cheat time. Set the header to the FF FB */
				header_buffer [0] = 0xFF;
				header_buffer [1] = 0xFB;
			}
		}
			
		/// <summary>
		/// Processes the MP3 header at the specified Media Source position. This header only
		/// takes care of the frame header and not the frame data.
		/// </summary>
		int ProcessHeader (byte tagByte1, byte tagByte2)
		{
			int header_bytes_read = 0;
			int odd_header_byte_read = 0;
			bool header_validated = false;
			int num_seek_attempts = 0;


			do {
				header_offset = SeekToHeader (tagByte1, tagByte2);
				if (header_offset >= 0) {
					if (tmp_buffer == null) {
						tmp_buffer = new byte[HEADER_SIZE - 2]; //2 because we already read the 2 tag bytes.
					}
						
					if (header_offset > (HEADER_SIZE - 2)) {
						Log.Warning (TAG, "SeekToHeader skipped {0} bytes instead of {1}!", header_offset, (HEADER_SIZE - 2));
					}
					// Repeats when the two bytes after the tag are themselves another tag pair, so
					// back-to-back sync bytes do not lose the real header.
					do {
						odd_header_byte_read = MediaSource.ReadBytes (tmp_buffer, 0, HEADER_SIZE - 2);
						header_validated = ExtractHeader (tmp_buffer);
						if (num_seek_attempts++ > 0) {
							Log.Warning (TAG, "Inspecting header tag {0} time(s)", num_seek_attempts);
						}
					} while (header_validated != true && odd_header_byte_read == (HEADER_SIZE - 2) && (tmp_buffer [0] == tagByte1 && tmp_buffer [1] == tagByte2));

					if (header_validated) {
						// Add the two bytes for the tag and the two for the header.
						header_bytes_read += HEADER_SIZE;
						// Subtract the 2 odd bits that we read in the process of this sanity check.
						header_offset -= 2;
					}
				}
			} while (!header_validated && odd_header_byte_read == (HEADER_SIZE - 2) && header_offset >= 0);

			return header_bytes_read;
		}

		/// <summary>
		/// Reads byte by byte until the two tag bytes appear in sequence; returns the number of
		/// bytes consumed including the tag, or -1 at end of source or on IOException.
		/// </summary>
		int SeekToHeader (byte tagByte1, byte tagByte2)
		{
			int bytes_read = 0;
			byte header_byte = 0x00;
			byte prev_header_byte = 0x00;
			int bytes = 0;
			while (prev_header_byte != tagByte1 || header_byte != tagByte2) {
				if (bytes == -1) {
					// Reached the end of the media source (file)
					break;
				}

				prev_header_byte = header_byte;
				try {
					bytes = MediaSource.ReadByteAsInt ();
					if (bytes >= 0) {
						bytes_read++;
					}
				} catch (System.IO.IOException) {
					bytes = -1;
				}
				header_byte = (byte)bytes;
			}

			if (bytes == -1) {
				bytes_read = -1;
			}

			return bytes_read;
		}

		bool ExtractHeader (byte[] header)
		{
			bool sane = true;
			try {
				// The high nibble of the third header byte selects the bit rate in kbps; 0 and 15
				// are rejected, 14 maps to 320 and the rest follow a piecewise table.
				int index = (header [0] >> 4) & 0x0F;
				if (index == 0 || index == 0x0F) {
					bit_rate = 160;
					throw new InvalidHeaderException ("Invalid MP3 header, invalid bit rate");
				}

				if (index == 14) {
					bit_rate = 320;
				} else if (index > 9) {
					bit_rate = 160 + (index - 10) * 32;
				} else if (index > 5) {
					bit_rate = 80 + (index - 6) * 16;
				} else {
					bit_rate = 32 + (index - 1) * 8;
				}

				// Bits 2-3 select the sampling rate; the value 3 is rejected as invalid.
				index = ((header [0] & 0x0F) >> 2);
				switch (index) {
				case 0:
					sampling_rate = DEFAULT_SAMPLING_RATE;
					break;
				case 1:
					sampling_rate = 48000;
					break;
				case 2:
					sampling_rate = 32000;
					break;
				default:
					sampling_rate = DEFAULT_SAMPLING_RATE;
					throw new InvalidHeaderException ("Invalid MP3 header, invalid sampling rate");
				}

				padding = ((header [0] & 0x02) > 0) ? 1 : 0;
				// A channel mode of 3 means mono; every other mode is treated as two channels.
				channels = ((header [1] >> 6) & 0x03) == 0x03 ? 1 : 2; // Assume Stereo
				// Worked example: bit index 9 gives 32 + 8*8 = 96 kbps; at 44100 Hz with no
				// padding the frame is 144*96000/44100 = 313 bytes, padding makes it 314.
				frame_size = (144 * (bit_rate * 1000) / sampling_rate) + padding;

				// These two bytes store the MPEG version, and protection flag.
				// They must be constant since we assume it to be so when trying 
				// to seek to the beginning of a header (FF FB)
				header_buffer [2] = header [0];
				header_buffer [3] = header [1];
			} catch (InvalidHeaderException invalidException) {
				Log.Error (TAG, "InvalidHeaderException caught, message: {0}, stack trace: {1}",
					invalidException.Message, invalidException.StackTrace);
				sane = false;
			}

			return sane;
		}
		#endregion
		#region implemented abstract members of AudioExtractor
		/// <summary>
		/// Reads the next MP3 sample data, from the platform media source, while performing a frame sanity check.
		/// </summary>
		/// <returns>The number of bytes read from the platform media source, or -1 to indicate EOS</returns>
		/// <remarks>
		///     On Android: 
		///     AudioExtractor.ReadSampleData() will abort playback and start changing tracks when it receives -1. 
		///     Currently, AudioExtractor is looking for -1 as an indicator to start the track change. 
		///     It will either thinsk it's waiting on data to load, the stream isn't consumed yet, or 
		///     the data buffer really is just empty because the track ended.
		/// </remarks>
		/// <seealso cref="Android.AudioExtractor"/>
		public override int ReadSampleData (IMediaBuffer buffer, int offset, int safeReadWaitMsec)
		{
			// Now let's wait until we have enough to read a frame, it's critical that we 
			// have frames all available.
			if (!WaitForData (presentation_time / 1000, (frame_size) + 1, bit_rate)) {
				return -1;
			}

			// The returned byte count is nonzero only when a header was validated; it becomes the
			// header length written ahead of the frame body.
			int inputBufferOffset = ProcessHeader (header_buffer [0], header_buffer [1]);
			if (inputBufferOffset > 0) {
				int readFrame;
				try {
					if (data_buffer == null || data_buffer.Length < frame_size) {
						data_buffer = new byte[frame_size];
					}

					// The header bytes are already consumed, so only the rest of the frame is
					// read; the body starts at index 0 of data_buffer.
					readFrame = MediaSource.ReadBytes (data_buffer, 0 /*Not used*/, frame_size - inputBufferOffset);
					if (readFrame < 0) { // If we need to check out a -1...
						Log.Error (TAG, "ReadSampleData() - Cound not read frame!");
						return -1;
					}

					buffer.PutMediaData (
						offset,
						header_buffer,
						inputBufferOffset, 
						data_buffer, 
						readFrame
					);

					// Computed from the bytes before this frame, so the first frame is stamped at
					// zero. Example: 96 kbps after 12000 bytes gives 12000*8000/96 = 1000000.
					presentation_time = ((long)total_bytes_read * 8000) / bit_rate;

					curr_frame++;
					total_bytes_read += readFrame + inputBufferOffset;

				} catch (System.IO.IOException) {
					Log.Error (TAG, "ReadSampleData() - IOException caught!");
					return -1;
				}

				return readFrame + inputBufferOffset;
			}
			else if (MediaSource.IsWaitingForStreamToLoad) {
				Log.Warning (TAG, "Returning 0 from ReadSampleData() because mp3 stream length is 0, and we are seeking online...");
				return 0; //Don't consider this an EOS.
			}
			//We didn't have a header? This means we've lost syncronization, which means
			//the stream has ended or there's an error.
			else if (MediaSource.IsFullyConsumed == false) {
				Log.Error(TAG, "ReadSampleData() - Unexpected error while extracting MP3. Could not find a valid MP3 header but the audio source has not been fully consumed.");
			}
			// OK...We didn't see it before the stream ended. well now you can quit.
			return -1;
		}

		/// <summary>
		/// Presuming we get an MP3 Stream right off the bat, there's nothing to be done here.
		/// </summary>
		/// <returns><c>true</c>, if track format was gotten, <c>false</c> otherwise.</returns>
		/// <param name="track">Track.</param>
		/// <param name="mediaFormat">Media format.</param>
		public override bool GetTrackFormat (int track, IMediaFormat mediaFormat)
		{
			mediaFormat.SetMP3 (sampling_rate, channels);
			return true;
		}

		public override void CancelIfWaiting ()
		{
			if (MediaSource != null) {
				MediaSource.CancelWait ();
			}
		}

		public override int Seek (int msec, SeekOrigin origin)
		{
			int ret = -1;
			if (MediaSource != null) {
				ret = MediaSource.Seek (msec, origin);
			}

			// Presentation time is derived from this counter, so after a seek timing restarts from
			// zero.
			total_bytes_read = 0;
			return ret;
		}

		public override void SelectTrack (int track)
		{
			if (MediaSource != null) {
				MediaSource.UpdateMediaInfo (MediaType.MP3, 0);
			}
		}
		#endregion
	}
}
