/*
 * Builds the Android MediaFormat for an MP3 or AAC decoder, and GetMediaFormat returns the last
 * one set. For AAC, the esds bytes go in as csd-0 codec-specific data and are kept as hyphenated
 * hex text so that ToString can show them.
 */
using System;
using Android.Media;
using Java.Nio;
using Syroza.Selbevio.Player;

namespace Selbevio.Android.Player
{
	public class AndroidMediaFormat : IMediaFormat
	{
		const string TAG = "AndroidMediaFormat";

		MediaFormat format;
		string esds_string = null;

		public AndroidMediaFormat ()
		{
		}
		#region IMediaFormat implementation

		public void SetMP3 (int samplingRateHz, int channelCount)
		{
			esds_string = null;
			format = MediaFormat.CreateAudioFormat ("audio/mpeg", samplingRateHz, channelCount);
		}

		public void SetAAC (int samplingRateHz, int channelCount, byte[] esdsConfig)
		{
			// BitConverter renders bytes as hyphen-joined hex pairs, such as "12-10".
			esds_string = BitConverter.ToString (esdsConfig);
			format = MediaFormat.CreateAudioFormat ("audio/mp4a-latm", samplingRateHz, channelCount);
			ByteBuffer o = ByteBuffer.Wrap (esdsConfig);

			// Configure AACDecoder
			format.SetByteBuffer ("csd-0", o);

		}

		public MediaFormat GetMediaFormat ()
		{
			return format;
		}

		public override string ToString ()
		{
			return format == null ?
				"Uinitialized AndroidMediaFormat" :
				esds_string == null ? format.ToString () :
				string.Format ("{0}, esds is {1}", format.ToString (), esds_string);
		}
		#endregion
	}
}
