using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Hyena.Json.Bson
{
	/// <summary>
	/// Standard BSON (little-endian, int32 lengths, BsonType codes). Documents may be dictionaries,
	/// sequences of DictionaryEntry, or object[,] tables of name/value rows; other sequences are
	/// written as arrays. Subclasses add their own types through WriteExtensionElement and
	/// ParseUserDefinedBinary (binary subtype UserDefined).
	/// </summary>
	public class BsonSerializer : IDisposable
	{
		/// <summary>
		/// DateTime elements are milliseconds from this UTC instant; one second after it is written
		/// as 1000.
		/// </summary>
		static readonly DateTime epoch = new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		public BsonSerializer ()
		{
		}

		/// <summary>
		/// Serialize sets this for one call and clears it afterwards. Nested documents swap it for
		/// a memory writer while their body is written.
		/// </summary>
		protected BinaryWriter Writer { get; set; }

		public void Dispose ()
		{
			Writer = null;
		}

		#region Writing

		public void Serialize (object document, BinaryWriter writer)
		{
			Writer = writer;
			try {
				WriteDocument (BsonType.Document, null, document);
				Writer.Flush ();
			} finally {
				Writer = null;
			}
		}

		static bool IsDocument (object value)
		{
			return value is IDictionary || value is IEnumerable<DictionaryEntry> || value is object[,];
		}

		void WriteDocument (BsonType type, string name, object document)
		{
			if (document is IDictionary) {
				var dictionary = (IDictionary)document;
				// Elements follow the dictionary's own enumeration order.
				WriteDocument (type, name, dictionary.Keys, key => new DictionaryEntry (key, dictionary[key]));
			} else if (document is IEnumerable<DictionaryEntry>) {
				var entries = ((IEnumerable<DictionaryEntry>)document).ToList ();
				WriteDocument (type, name, entries, entry => (DictionaryEntry)entry);
			} else if (document is object[,]) {
				var table = (object[,])document;
				// Each row holds the name in column 0 and the value in column 1; any further
				// columns are ignored.
				WriteDocument (type, name, Enumerable.Range (0, table.GetLength (0)).ToList (),
					row => new DictionaryEntry (table[(int)row, 0], table[(int)row, 1]));
			} else if (document is IEnumerable) {
				// Other sequences are numbered "0", "1", … as names, the form BSON uses for array
				// elements.
				int index = 0;
				var items = ((IEnumerable)document).Cast<object> ().ToList ();
				WriteDocument (type, name, items, item => new DictionaryEntry ((index++).ToString (), item));
			} else {
				throw new ArgumentException ("Not a BSON document: " + document.GetType ());
			}
		}

		/// <summary>
		/// Writes a nested document named name, or the top-level document when name is null.
		/// </summary>
		protected void WriteDocument (string name, IEnumerable keys, Func<object, DictionaryEntry> entryForKey)
		{
			WriteDocument (BsonType.Document, name, keys, entryForKey);
		}

		/// <summary>
		/// Writes an element header only when named; the top-level document has none.
		/// </summary>
		void WriteDocument (BsonType type, string name, IEnumerable keys, Func<object, DictionaryEntry> entryForKey)
		{
			if (name != null) {
				WriteElementHeader (type, name);
			}

			// The length comes first, so the elements are written to memory before being copied out.
			var outer = Writer;
			var body = new MemoryStream ();
			Writer = new BinaryWriter (body);
			try {
				foreach (var key in keys) {
					var entry = entryForKey (key);
					WriteElement (Convert.ToString (entry.Key, System.Globalization.CultureInfo.InvariantCulture), entry.Value);
				}
				Writer.Write ((byte)0);
				Writer.Flush ();
			} finally {
				Writer = outer;
			}
			// The int32 length counts itself, the body and the trailing zero byte. An empty
			// document is 5 bytes: the 4-byte length plus the zero.
			Writer.Write ((int)body.Length + 4);
			// GetBuffer can be longer than the data written, so only body.Length bytes are copied.
			Writer.Write (body.GetBuffer (), 0, (int)body.Length);
		}

		void WriteElementHeader (BsonType type, string name)
		{
			Writer.Write ((byte)type);
			WriteCString (name);
		}

		void WriteCString (string value)
		{
			Writer.Write (Encoding.UTF8.GetBytes (value));
			Writer.Write ((byte)0);
		}

		protected void WriteBinaryElementHeader (string name, BsonBinaryType subtype, int length)
		{
			WriteElementHeader (BsonType.Binary, name);
			Writer.Write (length);
			Writer.Write ((byte)subtype);
		}

		/// <summary>
		/// Writes value as one of the subclass's own types; returns false for a type it does not
		/// handle.
		/// </summary>
		protected virtual bool WriteExtensionElement (string name, object value)
		{
			return false;
		}

		protected virtual void WriteElement (string name, object value)
		{
			if (value == null) {
				WriteElementHeader (BsonType.Null, name);
			} else if (WriteExtensionElement (name, value)) {
			} else if (value is string) {
				WriteElementHeader (BsonType.String, name);
				var bytes = Encoding.UTF8.GetBytes ((string)value);
				// The length counts the trailing zero byte; "ab" is written with length 3.
				Writer.Write (bytes.Length + 1);
				Writer.Write (bytes);
				Writer.Write ((byte)0);
			} else if (value is bool) {
				WriteElementHeader (BsonType.Boolean, name);
				Writer.Write ((bool)value ? (byte)1 : (byte)0);
			} else if (value is Enum || value is int || value is short || value is ushort || value is byte || value is sbyte) {
				WriteElementHeader (BsonType.Int32, name);
				Writer.Write (Convert.ToInt32 (value));
			} else if (value is long || value is uint || value is ulong) {
				WriteElementHeader (BsonType.Int64, name);
				Writer.Write (Convert.ToInt64 (value));
			} else if (value is double || value is float || value is decimal) {
				WriteElementHeader (BsonType.Double, name);
				Writer.Write (Convert.ToDouble (value));
			} else if (value is DateTime) {
				WriteElementHeader (BsonType.DateTime, name);
				// Local times are converted to UTC first, and fractions of a millisecond are
				// truncated.
				Writer.Write ((long)(((DateTime)value).ToUniversalTime () - epoch).TotalMilliseconds);
			} else if (value is byte []) {
				var bytes = (byte [])value;
				WriteBinaryElementHeader (name, BsonBinaryType.Generic, bytes.Length);
				Writer.Write (bytes);
			} else if (IsDocument (value)) {
				WriteDocument (BsonType.Document, name, value);
			} else if (value is IEnumerable) {
				WriteDocument (BsonType.Array, name, value);
			} else {
				throw new NotSupportedException (String.Format ("Cannot write {0} as BSON", value.GetType ()));
			}
		}

		#endregion

		#region Reading

		/// <summary>
		/// The elements of one document, read as they are enumerated. Nested documents and arrays
		/// come whole, as lists of elements.
		/// </summary>
		public IEnumerable<BsonElement> Deserialize (BinaryReader reader)
		{
			// The document length is skipped. Reading stops at the zero type byte that ends the
			// document.
			reader.ReadInt32 ();
			BsonElement element;
			while ((element = ReadElement (reader)) != null) {
				yield return element;
			}
		}

		BsonElement ReadElement (BinaryReader reader)
		{
			var type = (BsonType)reader.ReadByte ();
			if (type == 0) {
				return null;
			}
			var name = ReadCString (reader);
			return new BsonElement (type, name, ReadValue (type, reader));
		}

		object ReadValue (BsonType type, BinaryReader reader)
		{
			switch (type) {
			case BsonType.Double:
				return reader.ReadDouble ();
			case BsonType.String:
				var length = reader.ReadInt32 ();
				// The length includes the trailing zero, which is read and dropped below.
				var text = Encoding.UTF8.GetString (reader.ReadBytes (length - 1));
				reader.ReadByte ();
				return text;
			case BsonType.Document:
			case BsonType.Array:
				// Nested elements are read eagerly, so the reader is past them before the next
				// sibling is read.
				return Deserialize (reader).ToList ();
			case BsonType.Binary:
				var size = reader.ReadInt32 ();
				var subtype = (BsonBinaryType)reader.ReadByte ();
				var bytes = reader.ReadBytes (size);
				// Only the UserDefined subtype goes to the subclass; other subtypes come back as
				// raw bytes.
				return subtype == BsonBinaryType.UserDefined ? ParseUserDefinedBinary (bytes) : bytes;
			case BsonType.ObjectId:
				return reader.ReadBytes (12);
			case BsonType.Boolean:
				return reader.ReadByte () != 0;
			case BsonType.DateTime:
				// This is the inverse of writing, and the result is in UTC.
				return epoch.AddMilliseconds (reader.ReadInt64 ());
			case BsonType.Null:
				return null;
			case BsonType.Int32:
				return reader.ReadInt32 ();
			case BsonType.TimeStamp:
			// A TimeStamp comes back as its raw 64-bit value, the same as Int64.
			case BsonType.Int64:
				return reader.ReadInt64 ();
			}
			// Unknown types throw because their length is unknown, so the rest could not be read.
			throw new IOException (String.Format ("Unsupported BSON element type {0}", type));
		}

		static string ReadCString (BinaryReader reader)
		{
			var bytes = new List<byte> ();
			byte b;
			while ((b = reader.ReadByte ()) != 0) {
				bytes.Add (b);
			}
			return Encoding.UTF8.GetString (bytes.ToArray ());
		}

		/// <summary>
		/// Reads a binary of subtype UserDefined; the base class returns its bytes.
		/// </summary>
		protected virtual object ParseUserDefinedBinary (byte [] bytes)
		{
			return bytes;
		}

		#endregion
	}
}
