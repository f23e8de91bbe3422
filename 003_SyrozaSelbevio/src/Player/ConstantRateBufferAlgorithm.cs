/*
 * Estimates how many buffered bytes playback should wait for, by comparing how fast the stream
 * fills with how fast a frame plays. Configure sets the frame size and duration. WaitStart resets
 * the stopwatch and byte baseline, WaitProgress measures fill since then, and WaitStop stops
 * timing.
 */
using System;
using System.Diagnostics;
using Hyena;

namespace Syroza.Selbevio.Player
{
	public class ConstantRateBufferAlgorithm : IBufferAlgorithm
	{
		const string TAG = "ConstantRateBufferAlgorithm";
		
		long min_bytes_needed;
		long last_bytes_needed;
		
		long start_byte_count;
		Stopwatch stop_watch;
		
		long frame_duration_msec;
		long remaining_duration_msec;
		
		// Constructors
		
		public ConstantRateBufferAlgorithm ()
		{
			stop_watch = new Stopwatch ();
		}
		
		// IBufferAlgorithm implementation
		
		public void Configure (long frameSizeInBytes, int bitRate)
		{
			// Integer math; for example, 417 bytes at bitRate 128 gives 3336 / 128 = 26.
			frame_duration_msec = frameSizeInBytes * 8 / bitRate;
			min_bytes_needed = frameSizeInBytes;
			last_bytes_needed = min_bytes_needed;
		}

		public virtual void WaitStart (long remainingDurationMsec, long bytesAvailable)
		{
			remaining_duration_msec = Math.Max (0, remainingDurationMsec);
			start_byte_count = bytesAvailable;
			
			stop_watch.Restart ();
		}

		public virtual long WaitProgress (long bytesAvailable)
		{
			// The stopwatch is paused only long enough to read it; timing continues from
			// WaitStart.
			stop_watch.Stop ();
			var elpasedMsec = stop_watch.ElapsedMilliseconds;
			stop_watch.Start ();
			
			return CalculateBytesNeeded (bytesAvailable - start_byte_count, elpasedMsec);
		}
		
		public virtual void WaitStop (long bytesAvailable)
		{
			stop_watch.Stop ();
		}

		// Protected Methods
		
		protected virtual long CalculateBytesNeeded (long bytesFilled, long elapsedMsec)
		{
			long result = last_bytes_needed;
			// Without new bytes, the previous answer is returned unchanged.
			if (bytesFilled > 0) {
				// fillRate is the milliseconds needed to receive one frame at the observed rate.
				double fillRate = (double)min_bytes_needed / (double)bytesFilled * (double)elapsedMsec;
				double targetRate = frame_duration_msec;
				double delta = fillRate - targetRate;
				
				if (delta > 0 && fillRate > 1 && targetRate > 1) {
					long frameMultiplier = 1;
					try {
						// Equals remaining × (1/target − 1/fill), rounded. For example, a 400-byte
						// frame, 200 bytes in 40 ms and target 20 give fillRate 80, delta 60, and
						// 60/1600 × 10000 ms remaining = 375, so 150000 bytes.
						frameMultiplier = Convert.ToInt64 (delta / (targetRate * fillRate) * (double)remaining_duration_msec);
					} catch (OverflowException e) {
						Log.Wtf (TAG, "OverflowException caught while trying to CalculateBytesNeeded, stack trace is {0}", e.StackTrace);
						frameMultiplier = 1;
					}
					result = Math.Max (frameMultiplier * min_bytes_needed, min_bytes_needed);
				} else {
					// When filling keeps up with playback, one frame's worth is enough.
					result = min_bytes_needed;
				}
				
				last_bytes_needed = result;
			}
			return result;
		}
	}
}
