/*
 * GZip helpers for byte arrays, streams and files. The stream overloads write or read through a
 * GZipStream the caller owns. The byte-array overloads wrap MemoryStreams around those and return
 * the result. The file overloads stream one file into another in 1024-byte chunks, and compressing
 * or expanding a file onto its own path goes through a file with a .tmp suffix that then replaces
 * the source.
 */
using System.IO;
using System.IO.Compression;

namespace JALRITIA.Utils {
    public class CompressUtil {
        public static void GZip(byte[] b, int offset, int length, GZipStream outputStream) {
            outputStream.Write(b, offset, length);
            outputStream.Flush();
        }

        /// <summary>
        /// Only the low eight bits are written, so 0x1FF is written as 0xFF.
        /// </summary>
        public static void GZip(int b, GZipStream outputStream) {
            outputStream.WriteByte((byte)(b & 0xff));
            outputStream.Flush();
        }

        public static void GZip(byte[] b, GZipStream outputStream) {
            GZip(b, 0, b.Length, outputStream);
        }

        public static byte[] GZip(byte[] b, int offset, int length) {
            MemoryStream stream = new MemoryStream();
            GZipStream gz = new GZipStream(stream, CompressionMode.Compress);
            try {
                GZip(b, offset, length, gz);
                // Closing the GZipStream writes its last compressed data and closes the
                // MemoryStream, which is why it happens before ToArray; ToArray still works on a
                // closed MemoryStream. Setting gz to null keeps the finally block from closing it
                // a second time.
                gz.Close();
                gz = null;
                return stream.ToArray();
            }
            finally {
                if (gz != null) gz.Close();
                stream.Close();
            }
        }

        public static byte[] GZip(byte[] b) {
            return GZip(b, 0, b.Length);
        }

        /// <summary>
        /// Copies in 1024-byte chunks until Read returns 0; the output is flushed but left open for
        /// the caller.
        /// </summary>
        public static void UnGZip(GZipStream inputStream, Stream outputStream) {
            byte[] bs = new byte[1024];
            int length;
            while ((length = inputStream.Read(bs, 0, bs.Length)) > 0) {
                outputStream.Write(bs, 0, length);
            }
            outputStream.Flush();
        }

        public static byte[] UnGZip(byte[] b, int offset, int length) {
            MemoryStream outputStream = new MemoryStream();
            // Only the given range of b is read.
            MemoryStream inputStream = new MemoryStream(b, offset, length);
            GZipStream gz = new GZipStream(inputStream, CompressionMode.Decompress);
            try {
                UnGZip(gz, outputStream);
                return outputStream.ToArray();
            }
            finally {
                gz.Close();
                inputStream.Close();
                outputStream.Close();
            }
        }

        public static byte[] UnGZip(byte[] b) {
            return UnGZip(b, 0, b.Length);
        }

        public static void GZip(string srcFileName, string destFileName) {
            // The paths are compared as plain strings, so only an exact match takes the
            // temporary-file route; for example "a.log" onto "a.log" writes "a.log.tmp" first.
            bool same = destFileName.Equals(srcFileName);
            if (same) destFileName = destFileName + ".tmp";
            DirectoryInfo dir = new FileInfo(destFileName).Directory;
            if (!dir.Exists) dir.Create();
            // The source is opened first, so a missing one leaves no destination stream open.
            FileStream inputStream = File.OpenRead(srcFileName);
            // File.Create truncates, so a longer existing file keeps none of its old content.
            GZipStream outputStream = new GZipStream(File.Create(destFileName), CompressionMode.Compress);
            try {
                byte[] bs = new byte[1024];
                int length;
                while ((length = inputStream.Read(bs, 0, bs.Length)) > 0) {
                    GZip(bs, 0, length, outputStream);
                }
                outputStream.Close();
                inputStream.Close();
                outputStream = null;
                inputStream = null;
                // The streams are already closed at this point, so the source can be deleted and
                // the temporary file moved into its name.
                if (same) {
                    File.Delete(srcFileName);
                    File.Move(destFileName, srcFileName);
                }
            }
            finally {
                if (outputStream != null) outputStream.Close();
                if (inputStream != null) inputStream.Close();
            }
        }

        public static void UnGZip(string srcFileName, string destFileName) {
            bool same = destFileName.Equals(srcFileName);
            if (same) destFileName = destFileName + ".tmp";
            DirectoryInfo dir = new FileInfo(destFileName).Directory;
            if (!dir.Exists) dir.Create();
            // Streams are opened in the order source, destination, then the decompressing wrapper,
            // and all three are closed before a same-path swap.
            FileStream _inputStream = File.OpenRead(srcFileName);
            FileStream outputStream = File.Create(destFileName);
            GZipStream inputStream = new GZipStream(_inputStream, CompressionMode.Decompress);
            try {
                UnGZip(inputStream, outputStream);
                inputStream.Close();
                outputStream.Close();
                _inputStream.Close();
                inputStream = null;
                outputStream = null;
                _inputStream = null;
                if (same) {
                    File.Delete(srcFileName);
                    File.Move(destFileName, srcFileName);
                }
            }
            finally {
                if (inputStream != null) inputStream.Close();
                if (outputStream != null) outputStream.Close();
                if (_inputStream != null) _inputStream.Close();
            }
        }
    }
}
