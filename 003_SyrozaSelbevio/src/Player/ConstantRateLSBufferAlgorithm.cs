/*
 * Feeds the constant-rate estimate with a moving window of recent fill samples instead of totals
 * since WaitStart, so the rate follows recent network speed.
 */
using System.Collections.Generic;
using Hyena;

namespace Syroza.Selbevio.Player
{
	public class ConstantRateLSBufferAlgorithm : ConstantRateBufferAlgorithm
	{
		const string TAG = "ConstantRateLSBufferAlgorithm";
		
		int num_last_samples;
		class Sample {
			public long Bytes
			{
				get;
				set;
			}
			public long DurationMsec
			{
				get;
				set;
			}
		}
		
		Queue<Sample> samples;
		long last_byte_count;
		long last_elapsed_msec;
		long samples_bytes_filled;
		long samples_elpased_msec;
		
		public ConstantRateLSBufferAlgorithm (int numLastSamples)
		{
			num_last_samples = numLastSamples;
			samples = new Queue<Sample> ();
		}

		protected override long CalculateBytesNeeded(long bytesFilled, long elapsedMsec)
		{
			// The base passes totals since WaitStart, so each sample is the change since the
			// previous call.
			long bytesDelta = bytesFilled - last_byte_count;
			long timeDelta = elapsedMsec - last_elapsed_msec;
			
			samples.Enqueue (new Sample () { Bytes = bytesDelta, DurationMsec = timeDelta });
			samples_bytes_filled += bytesDelta;
			samples_elpased_msec += timeDelta;
			
			// Keeps running sums over at most num_last_samples samples. For example, with a window
			// of 3 and totals (100,10), (250,20), (300,30), (500,40), the window sums to 400 bytes
			// over 30 ms.
			if (samples.Count > num_last_samples)
			{
				var old = samples.Dequeue ();
				samples_bytes_filled -= old.Bytes;
				samples_elpased_msec -= old.DurationMsec;
			}
			
			last_byte_count = bytesFilled;
			last_elapsed_msec = elapsedMsec;
			
			return base.CalculateBytesNeeded(samples_bytes_filled, samples_elpased_msec);
		}
		
		public override void WaitStop (long bytesAvailable)
		{
			samples.Clear ();
			last_byte_count = 0;
			last_elapsed_msec = 0;
			samples_bytes_filled = 0;
			samples_elpased_msec = 0;
		}
	}
}
