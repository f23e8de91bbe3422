/*
 * Maps a StreamQuality tier to a comma-separated list of stream format names, and a single format
 * name back to a tier. Each list starts with its tier's own format and adds lower ones; very-high,
 * for example, joins aac-very-high, aac-high and mp3-high. IndexOfStreamQuality finds a tier in a
 * list of tier and bitrate pairs.
 */
using System.Collections.Generic;

namespace Syroza.Selbevio.Player
{
	public static class StreamQualityExtensions
	{
		const string UnknownStreamType = "unknown";
		public const string SuperLowQualityAac = "aac-super-low";
		public const string VeryLowQualityAac = "aac-very-low";
		public const string LowQualityAac = "aac-low";
		public const string HighQualityAac = "aac-high";
		public const string VeryHighQualityAac = "aac-very-high";
		const string LowQualityMp3 = "mp3-low";
		const string HighQualityMp3 = "mp3-high";
		/// <summary>
		/// Each list is built by string concatenation at compile time, in the order written.
		/// </summary>
		const string VeryHighQualityStreamType = VeryHighQualityAac + "," +
			HighQualityAac + "," + HighQualityMp3;
		const string HighQualityStreamType = HighQualityAac + "," +
			HighQualityMp3;
		const string LowQualityStreamType = LowQualityAac + "," +
			LowQualityMp3;
		const string VeryLowQualityStreamType = VeryLowQualityAac + "," +
			LowQualityAac + "," + LowQualityMp3;

		/// <summary>
		/// SuperLow, Unknown and any unlisted value fall to the default branch and get the high
		/// list.
		/// </summary>
		public static string ToStreamType (this StreamQuality quality)
		{
			string stream_type = string.Empty;
			switch (quality)
			{
				case StreamQuality.VeryLow:
					stream_type = VeryLowQualityStreamType;
					break;
				case StreamQuality.Low:
					stream_type = LowQualityStreamType;
					break;
				case StreamQuality.High:
					stream_type = HighQualityStreamType;
					break;
				case StreamQuality.VeryHigh:
					stream_type = VeryHighQualityStreamType;
					break;
				default:
					stream_type = HighQualityStreamType;
					break;
			}
			return stream_type;
		}

		/// <summary>
		/// Matching is exact and case-sensitive; mp3 names map to the same tier as their aac peers,
		/// and anything else, null included, gives Unknown.
		/// </summary>
		public static StreamQuality FromStreamFormat (this string streamFormat)
		{
			if (streamFormat == VeryHighQualityAac)
			{
				return StreamQuality.VeryHigh;
			}
			if (streamFormat == HighQualityAac || streamFormat == HighQualityMp3)
			{
				return StreamQuality.High;
			}
			if (streamFormat == LowQualityAac || streamFormat == LowQualityMp3)
			{
				return StreamQuality.Low;
			}
			if (streamFormat == VeryLowQualityAac)
			{
				return StreamQuality.VeryLow;
			}
			if (streamFormat == SuperLowQualityAac)
			{
				return StreamQuality.SuperLow;
			}
			return StreamQuality.Unknown;
		}

		/// <summary>
		/// Linear search that returns the first pair whose key matches, or -1 when none does.
		/// </summary>
		public static int IndexOfStreamQuality (IList<KeyValuePair<StreamQuality, int>>
			bitrates, StreamQuality quality)
		{
			for (int i = 0 ; i < bitrates.Count ; i++)
			{
				if (bitrates [i].Key == quality)
				{
					return i;
				}
			}
			return -1;
		}
	}
}
