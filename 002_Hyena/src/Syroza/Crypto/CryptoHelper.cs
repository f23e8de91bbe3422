using System;
using System.IO;
using System.Security.Cryptography;

namespace Syroza.Crypto
{
	/// <summary>
	/// AES for the app's own data (secure settings, the device key, stream addresses, offline
	/// playback keys, the event log). Encrypt gives a random 16-byte IV followed by the AES
	/// counter-mode ciphertext, as long as the data; Decrypt reads the same layout. Offline audio files are read through
	/// counter-mode streams: V2 uses AES with the given IV advanced by the chunk number, V1 uses DES
	/// with a zero IV, so a file has the length of its audio.
	/// </summary>
	public static class CryptoHelper
	{
		/// <summary>
		/// Placeholder: the app's built-in key is not part of this tree.
		/// </summary>
		public static readonly byte [] AES_KEY = new byte [32];

		const int KeySize = 32;

		public static byte [] MakeKey ()
		{
			var key = new byte [KeySize];
			RandomNumberGenerator.Fill (key);
			return key;
		}

		public static byte [] Encrypt (byte [] key, byte [] data)
		{
			var iv = new byte [16];
			RandomNumberGenerator.Fill (iv);
			var result = new byte [iv.Length + data.Length];
			Buffer.BlockCopy (iv, 0, result, 0, iv.Length);
			Apply (key, iv, data, 0, result, iv.Length);
			return result;
		}

		public static byte [] Decrypt (byte [] key, byte [] data)
		{
			if (data.Length < 16) {
				throw new CryptographicException ("Encrypted data too short");
			}
			var iv = new byte [16];
			Buffer.BlockCopy (data, 0, iv, 0, iv.Length);
			var result = new byte [data.Length - iv.Length];
			Apply (key, iv, data, iv.Length, result, 0);
			return result;
		}

		/// <summary>
		/// AES in counter mode, as the offline streams: the same pass encrypts and decrypts.
		/// </summary>
		static void Apply (byte [] key, byte [] iv, byte [] input, int inputOffset, byte [] output, int outputOffset)
		{
			using (var stream = DecryptOfflineStreamV2 (key, new MemoryStream (input, inputOffset, input.Length - inputOffset), iv, 0)) {
				int read;
				while ((read = stream.Read (output, outputOffset, output.Length - outputOffset)) > 0) {
					outputOffset += read;
				}
			}
		}

		public static Stream DecryptOfflineStreamV1 (byte [] key, Stream stream)
		{
			var des = DES.Create ();
			des.Key = key;
			return new CounterModeStream (des, stream, new byte [des.BlockSize / 8], 0);
		}

		/// <summary>
		/// The stream must already stand at the start of the given chunk (chunk * 16 bytes).
		/// </summary>
		public static Stream DecryptOfflineStreamV2 (byte [] key, Stream stream, byte [] iv, int chunk)
		{
			var aes = Aes.Create ();
			aes.Key = key;
			return new CounterModeStream (aes, stream, iv, chunk);
		}

		/// <summary>
		/// Read-only stream that XORs the inner stream with the cipher's encryption of a big-endian
		/// counter, one block per counter value.
		/// </summary>
		sealed class CounterModeStream : Stream
		{
			readonly SymmetricAlgorithm cipher;
			readonly Stream inner;
			readonly byte [] counter;
			readonly byte [] key_stream;
			int key_stream_used;

			public CounterModeStream (SymmetricAlgorithm cipher, Stream inner, byte [] iv, long block)
			{
				this.cipher = cipher;
				this.inner = inner;
				counter = (byte [])iv.Clone ();
				key_stream = new byte [counter.Length];
				key_stream_used = key_stream.Length;
				Add (block);
			}

			void Add (long value)
			{
				for (int i = counter.Length - 1; i >= 0 && value != 0; i--) {
					long sum = counter[i] + (value & 0xff);
					counter[i] = (byte)sum;
					value = (value >> 8) + (sum >> 8);
				}
			}

			public override int Read (byte [] buffer, int offset, int count)
			{
				int read = inner.Read (buffer, offset, count);
				for (int i = 0; i < read; i++) {
					if (key_stream_used == key_stream.Length) {
						cipher.EncryptEcb (counter, key_stream, PaddingMode.None);
						Add (1);
						key_stream_used = 0;
					}
					buffer[offset + i] ^= key_stream[key_stream_used++];
				}
				return read;
			}

			public override bool CanRead { get { return true; } }
			public override bool CanSeek { get { return false; } }
			public override bool CanWrite { get { return false; } }
			public override long Length { get { return inner.Length; } }

			public override long Position {
				get { return inner.Position; }
				set { throw new NotSupportedException (); }
			}

			public override void Flush ()
			{
			}

			public override long Seek (long offset, SeekOrigin origin)
			{
				throw new NotSupportedException ();
			}

			public override void SetLength (long value)
			{
				throw new NotSupportedException ();
			}

			public override void Write (byte [] buffer, int offset, int count)
			{
				throw new NotSupportedException ();
			}

			protected override void Dispose (bool disposing)
			{
				if (disposing) {
					inner.Dispose ();
					cipher.Dispose ();
				}
				base.Dispose (disposing);
			}
		}
	}
}
