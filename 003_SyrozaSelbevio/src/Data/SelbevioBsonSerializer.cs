/*
 * Extends the BSON serializer with custom values stored as user-defined binary elements: object
 * keys, object types, URIs and time spans. Each payload is a four-byte marker written as an int, a
 * one-byte sub-type, then the value bytes. WriteExtensionElement picks the encoding on write and
 * ParseUserDefinedBinary checks the marker and reads the sub-type back to rebuild the value. Blobs
 * without the marker pass through as raw bytes, while a marked blob with an unknown sub-type
 * raises IOException.
 */
using System;
using System.IO;
using System.Text;
using Syroza.Data;
using Hyena.Json;
using Hyena.Json.Bson;

namespace Syroza.Selbevio.Data {
    public class SelbevioBsonSerializer : BsonSerializer {
        private static readonly int selbevio_header = 0x4F494452; // SELBEVIO in ASCII
        private static readonly int selbevio_header_size = 5; // SELBEVIO + 1 byte for sub-type

        /// <summary>
        /// Backed by byte so the cast in WriteSelbevioData emits exactly one byte; stored data is
        /// read back by matching these values, so they must not change.
        /// </summary>
        private enum SelbevioBinaryType : byte {
            ObjectKey = 0xB0, // first sub-type
            ObjectType = 0xB1, // second sub-type, increments by one
            Uri = 0xB2,
            TimeSpan = 0xB3
        }

        public SelbevioBsonSerializer () : base ()
        {
        }

        #region Selbevio data types

        /// <summary>
        /// The declared length adds the header size so the element covers marker, sub-type and
        /// payload; the write order must match the reads at offset 0 (marker) and offset 4
        /// (sub-type).
        /// </summary>
        private void WriteSelbevioData (SelbevioBinaryType type, string name, byte [] bytes)
        {
            WriteBinaryElementHeader (name, BsonBinaryType.UserDefined, bytes.Length + selbevio_header_size);
            Writer.Write (selbevio_header);
            Writer.Write ((byte)type);
            Writer.Write (bytes);
        }

        #region Int64

        /// <summary>
        /// Reads the eight bytes right after the header, matching the BitConverter.GetBytes payload
        /// that WriteInt64 produces.
        /// </summary>
        private long ReadInt64 (byte [] bytes)
        {
            return BitConverter.ToInt64 (bytes, selbevio_header_size);
        }

        private void WriteInt64 (SelbevioBinaryType type, string name, long value)
        {
            WriteSelbevioData (type, name, BitConverter.GetBytes (value));
        }

        #endregion

        #region String

        /// <summary>
        /// Decodes every byte after the header; since WriteString stores null or empty as a
        /// zero-length payload, both read back as an empty string.
        /// </summary>
        private string ReadString (byte [] bytes)
        {
            return Encoding.UTF8.GetString (bytes, selbevio_header_size, bytes.Length - selbevio_header_size);
        }

        private void WriteString (SelbevioBinaryType type, string name, string value)
        {
            WriteSelbevioData (type, name, String.IsNullOrEmpty (value) ? new byte [0] : Encoding.UTF8.GetBytes (value));
        }

        #endregion

        #region Uri

        /// <summary>
        /// The byte right after the header is the kind flag (1 means absolute, anything else
        /// relative) and the rest is UTF-8 text; a relative "a/b" is stored as payload 0x00 'a' '/'
        /// 'b'.
        /// </summary>
        private Uri ReadUri (byte [] bytes)
        {
            return new Uri (Encoding.UTF8.GetString (bytes, selbevio_header_size + 1, bytes.Length - selbevio_header_size - 1), bytes [selbevio_header_size] == 1 ? UriKind.Absolute : UriKind.Relative);
        }

        /// <summary>
        /// Absolute URIs are stored through AbsoluteUri, so their normalized form is what reads
        /// back; relative ones keep OriginalString.
        /// </summary>
        private void WriteUri (string name, Uri value)
        {
            // first byte is 0x01 if absolute, 0x00 if relative. an empty ("\0\0") would turn into "/"
            WriteString (SelbevioBinaryType.Uri, name, value.IsAbsoluteUri ? "\x01" + value.AbsoluteUri : "\x00" + value.OriginalString);
        }

        #endregion

        #endregion

        /// <summary>
        /// Returning false hands other types back to the base serializer. Keys and types are stored
        /// as their ToString text and rebuilt by casting that string, and a TimeSpan is stored as
        /// its tick count.
        /// </summary>
        protected override bool WriteExtensionElement (string name, object value)
        {
            if (value is ObjectKey) {
                WriteString (SelbevioBinaryType.ObjectKey, name, value.ToString ());
            } else if (value is ObjectType) {
                WriteString (SelbevioBinaryType.ObjectType, name, value.ToString ());
            } else if (value is Uri) {
                WriteUri (name, (Uri)value);
            } else if (value is TimeSpan) {
                WriteInt64 (SelbevioBinaryType.TimeSpan, name, ((TimeSpan)value).Ticks);
            } else {
                return false;
            }

            return true;
        }

        /// <summary>
        /// A blob shorter than the header or without the marker is returned unchanged. One second
        /// is 10,000,000 ticks, stored as a 13-byte blob: 5 header bytes plus 8 for the long.
        /// </summary>
        protected override object ParseUserDefinedBinary (byte [] bytes)
        {
            if (bytes.Length < selbevio_header_size || BitConverter.ToInt32 (bytes, 0) != selbevio_header) {
                return bytes; // only support Selbevio custom binary types for now, return bytes
            }

            var type = (SelbevioBinaryType)bytes[4];
            switch (type) {
                case SelbevioBinaryType.ObjectKey: return (ObjectKey)ReadString (bytes);
                case SelbevioBinaryType.ObjectType: return (ObjectType)ReadString (bytes);
                case SelbevioBinaryType.Uri: return ReadUri (bytes);
                case SelbevioBinaryType.TimeSpan: return TimeSpan.FromTicks (ReadInt64 (bytes));
                default: break;
            }

            throw new IOException (String.Format ("Invalid SELBEVIO BSON UserDefined binary type: {0}", type));
        }
    }
}
