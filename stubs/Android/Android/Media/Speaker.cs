// Stand-in of the Android platform: an audio output of the device. The 16-bit stereo PCM written
// to it is played in real time into a WAV file in the device's data folder ($ANDROID_DATA/NAME.wav):
// a player thread moves as many bytes from the queue to the file as the sampling rate allows for
// the time that passed while playing, and keeps the file's header valid. An existing file is
// appended to. Writing blocks while the queue (half a second) is full.
using System;
using System.IO;
using System.Threading;

namespace Android.Media {

	sealed class Speaker {

		const int TickMsec = 10;

		readonly object sync = new object ();
		readonly string path;
		readonly int rate;
		readonly byte [] queue;
		int head, length;
		long played;
		int generation;
		bool playing;
		bool released;
		float volume = 1;

		public Speaker (string name, int sampleRate)
		{
			var data = Environment.GetEnvironmentVariable ("ANDROID_DATA");
			path = Path.Combine (string.IsNullOrEmpty (data) ? "." : data, name + ".wav");
			rate = sampleRate;
			queue = new byte [rate * 4 / 2];
			new Thread (Run) { IsBackground = true, Name = name }.Start ();
		}

		// Called on the player thread after bytes were played, with the bytes played since the last flush.
		public event Action<long> Played;

		// Bytes played since the last flush.
		public long PlayedBytes {
			get { lock (sync) return played; }
		}

		public int QueuedBytes {
			get { lock (sync) return length; }
		}

		public float Volume {
			set { lock (sync) volume = Math.Max (0, Math.Min (1, value)); }
		}

		public void Play ()
		{
			lock (sync)
				playing = true;
		}

		public void Pause ()
		{
			lock (sync)
				playing = false;
		}

		// Drops what is queued; a blocked writer returns.
		public void Flush ()
		{
			lock (sync) {
				head = length = 0;
				played = 0;
				generation++;
				Monitor.PulseAll (sync);
			}
		}

		public void Release ()
		{
			lock (sync) {
				released = true;
				generation++;
				Monitor.PulseAll (sync);
			}
		}

		// The bytes taken; fewer when a flush or release came while waiting for room.
		public int Write (byte [] data, int offset, int count)
		{
			int taken = 0;
			lock (sync) {
				int gen = generation;
				while (taken < count && gen == generation && !released) {
					int room = queue.Length - length;
					if (room == 0) {
						Monitor.Wait (sync);
						continue;
					}
					int n = Math.Min (room, count - taken);
					for (int i = 0; i < n; i++)
						queue [(head + length + i) % queue.Length] = data [offset + taken + i];
					length += n;
					taken += n;
				}
			}
			return taken;
		}

		void Run ()
		{
			var last = DateTime.UtcNow;
			while (true) {
				Thread.Sleep (TickMsec);
				byte [] chunk = null;
				long total = 0;
				lock (sync) {
					if (released)
						return;
					var now = DateTime.UtcNow;
					if (!playing || length == 0) {
						last = now;
						continue;
					}
					int due = (int) Math.Min (length, (long) ((now - last).TotalSeconds * rate * 4)) & ~3;
					if (due == 0)
						continue;
					last = now;
					chunk = new byte [due];
					for (int i = 0; i < due; i++)
						chunk [i] = queue [(head + i) % queue.Length];
					head = (head + due) % queue.Length;
					length -= due;
					played += due;
					total = played;
					if (volume != 1)
						for (int i = 0; i < due; i += 2) {
							short s = (short) (BitConverter.ToInt16 (chunk, i) * volume);
							chunk [i] = (byte) s;
							chunk [i + 1] = (byte) (s >> 8);
						}
					Monitor.PulseAll (sync);
				}
				Append (chunk);
				Played?.Invoke (total);
			}
		}

		// Adds the bytes to the WAV file and sets its header's sizes.
		void Append (byte [] pcm)
		{
			lock (typeof (Speaker)) {
				using (var file = new FileStream (path, FileMode.OpenOrCreate, FileAccess.ReadWrite)) {
					long data = Math.Max (0, file.Length - 44) & ~3L;
					file.Position = 44 + data;
					file.Write (pcm, 0, pcm.Length);
					data += pcm.Length;
					var header = new BinaryWriter (file);
					file.Position = 0;
					header.Write ("RIFF".ToCharArray ());
					header.Write ((uint) (36 + data));
					header.Write ("WAVEfmt ".ToCharArray ());
					header.Write (16);
					header.Write ((short) 1);
					header.Write ((short) 2);
					header.Write (rate);
					header.Write (rate * 4);
					header.Write ((short) 4);
					header.Write ((short) 16);
					header.Write ("data".ToCharArray ());
					header.Write ((uint) data);
					header.Flush ();
				}
			}
		}
	}
}
