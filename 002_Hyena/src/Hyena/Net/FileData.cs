/*
 * Holds one file's bytes with a form field name, a file name and a MIME type. The stream
 * constructor reads the stream from its current position to the end into memory, without rewinding
 * or disposing it.
 */
using System.Linq;
using System.IO;

namespace Hyena.Net
{
    public class FileData {
        public byte [] Data;
        public string Name;
        public string FileName;
        public string MimeType;

        public FileData(byte [] fileData, string name, string fileName, string mimeType) {
            Data = fileData;
            Name = name;
            FileName = fileName;
            MimeType = mimeType;
        }

        public FileData(Stream stream, string name, string fileName, string mimeType) {
            Data = ToByteArray(stream);
            Name = name;
            FileName = fileName;
            MimeType = mimeType;
        }

        /// <summary>
        /// Copies 16 KiB chunks into a memory buffer until `Read` returns 0; an empty stream yields
        /// an empty array.
        /// </summary>
        public byte[] ToByteArray(Stream input)
        {
            byte[] buffer = new byte[16*1024]; // Read 16k at a time out of stream if its real long
            using (MemoryStream ms = new MemoryStream())
            {
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Reports the byte count of `Data`, which throws `NullReferenceException` if the array
        /// constructor was given null.
        /// </summary>
        public int GetFileSize() {
            return Data.Length;
        }
    }
}
