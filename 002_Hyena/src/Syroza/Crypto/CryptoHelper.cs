using System;
using System.IO;
using System.Security.Cryptography;

namespace Syroza.Crypto
{
	/// <summary>
	/// AES for the app's own data (secure settings, the device key, stream addresses, offline
	/// playback keys, the event log). Encrypt gives a random 16-byte IV followed by the AES-CBC
	/// (PKCS7) ciphertext; Decrypt reads the same layout. Offline audio files are read through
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
			using (var aes = Aes.Create ()) {
				aes.Key = key;
				aes.GenerateIV ();
				var cipher = aes.EncryptCbc (data, aes.IV);
				var result = new byte [aes.IV.Length + cipher.Length];
				Buffer.BlockCopy (aes.IV, 0, result, 0, aes.IV.Length);
				Buffer.BlockCopy (cipher, 0, result, aes.IV.Length, cipher.Length);
				return result;
			}
		}

		public static byte [] Decrypt (byte [] key, byte [] data)
		{
			using (var aes = Aes.Create ()) {
				aes.Key = key;
				int iv_length = aes.BlockSize / 8;
				if (data.Length < iv_length) {
					throw new CryptographicException ("Encrypted data too short");
				}
				var iv = new byte [iv_length];
				Buffer.BlockCopy (data, 0, iv, 0, iv_length);
				return aes.DecryptCbc (new ReadOnlySpan<byte> (data, iv_length, data.Length - iv_length), iv);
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
