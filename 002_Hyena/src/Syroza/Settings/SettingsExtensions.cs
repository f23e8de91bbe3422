/*
 * Stores strings and byte arrays in ISettings encrypted by CryptoHelper under
 * CryptoHelper.AES_KEY, and decrypts them on read. Strings are stored as their UTF-8 bytes.
 */
using System.Text;

using Syroza.Crypto;

namespace Syroza.Settings
{
	public static class SettingsExtensions
	{
		/// <summary>
		/// Returns defaultValue whenever SecureGetBytes yields null, for example when the key is
		/// missing or does not hold a byte array.
		/// </summary>
		public static string SecureGetString (this ISettings settings, string name, string defaultValue = null)
		{
			byte[] value = settings.SecureGetBytes (name);
			return value != null ? Encoding.UTF8.GetString (value) : defaultValue;
		}

		public static byte[] SecureGetBytes (this ISettings settings, string name)
		{
			byte[] value = settings.Get<byte[]> (name);
			return value == null ? null : CryptoHelper.Decrypt (CryptoHelper.AES_KEY, value);
		}

		public static void SecureSet (this ISettings settings, string name, string value)
		{
			settings.Set (name, settings.SecureString (value));
		}

		public static void SecureSet (this ISettings settings, string name, byte[] value)
		{
			settings.Set (name, settings.SecureBytes (value));
		}
		
		/// <summary>
		/// A null or empty string becomes null, so SecureSet stores null for it and SecureGetString
		/// later returns its defaultValue.
		/// </summary>
		public static byte[] SecureString (this ISettings settings, string value)
		{
			return string.IsNullOrEmpty (value) ? null : settings.SecureBytes (Encoding.UTF8.GetBytes (value));
		}

		public static byte[] SecureBytes (this ISettings settings, byte[] value)
		{
			return value == null ? null : CryptoHelper.Encrypt (CryptoHelper.AES_KEY, value);
		}
	}
}
