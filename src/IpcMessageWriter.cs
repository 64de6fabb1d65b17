/*
 * Frames outgoing messages by appending the form-feed delimiter and writing them to a stream,
 * flushing after each. Byte-array callers give a slice that is copied into a new array one byte
 * longer to hold the delimiter. String callers have the text plus the delimiter encoded as UTF-8.
 * The sync and async forms do the same work.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace Unity.Licensing.Ipc
{
    public class IpcMessageWriter : IDisposable
    {
        private readonly Stream m_Stream;

        public char MessageDelimiter { get; } = IpcConst.MessageDelimiter;
        public System.Text.Encoding ByteEncoding { get; } = IpcConst.ByteEncoding;

        /// <summary>
        /// Manages writing the message to the specified stream.
        /// </summary>
        /// <param name="stream">The stream to write the message to.</param>
        /// <param name="disposeStream">Whether or not to dispose the stream when disposing this object.</param>
        public IpcMessageWriter(Stream stream, bool disposeStream = false)
        {
            DisposeStream = disposeStream;
            m_Stream = stream ?? throw new ArgumentNullException(nameof(stream));
        }

        /// <summary>
        /// Whether or not to dispose the reader stream when disposing of this object.
        /// </summary>
        public bool DisposeStream { get; }

        /// <summary>
        /// A null count means the rest of the array from offset. The data and its delimiter go to
        /// the stream in a single Write call.
        /// </summary>
        public void WriteMessage(byte[] bytes, int offset = 0, int? count = null)
        {
            var toWrite = GetMessageBytes(bytes, offset, count);
            m_Stream.Write(toWrite, 0, toWrite.Length);
            m_Stream.Flush();
        }

        public async Task WriteMessageAsync(byte[] bytes, int offset = 0, int? count = null)
        {
            var toWrite = GetMessageBytes(bytes, offset, count);
            await m_Stream.WriteAsync(toWrite, 0, toWrite.Length);
            await m_Stream.FlushAsync();
        }

        byte[] GetMessageBytes(byte[] bytes, int offset, int? count)
        {
            if (bytes == null)
            {
                throw new ArgumentNullException(nameof(bytes));
            }

            // An empty array always fails here, because no offset is below a length of zero, so a
            // frame with no content can't be written through the byte overloads.
            if (offset < 0 || offset >= bytes.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(offset), offset,
                    $"{nameof(offset)} parameter must be between zero and the size of the {nameof(bytes)} parameter");
            }

            // Example: with 10 bytes, offset 4 and count null, toCopy is 6 and the frame is 7
            // bytes with the delimiter last. A count of 7 would fail because 4 + 7 exceeds 10.
            var toCopy = count ?? (bytes.Length - offset);

            if (toCopy < 0 || (offset + toCopy) > bytes.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(count), offset,
                    $"{nameof(offset)} parameter must be between zero and the size of the {nameof(bytes)} parameter");
            }

            var toWrite = new byte[toCopy + 1];
            Array.Copy(bytes, offset, toWrite, 0, toCopy);
            // The cast is exact because form feed is below 128 and so is a single byte in UTF-8,
            // the same byte IpcMessageReader scans for.
            toWrite[toCopy] = (byte) MessageDelimiter;
            return toWrite;
        }

        public void WriteMessage(string message)
        {
            // A null or empty string is rejected, so like the byte overloads this path never sends
            // a bare delimiter.
            if (string.IsNullOrEmpty(message))
            {
                throw new ArgumentNullException(nameof(message));
            }

            var toWrite = ByteEncoding.GetBytes(message + MessageDelimiter);
            m_Stream.Write(toWrite, 0, toWrite.Length);
            m_Stream.Flush();
        }

        public async Task WriteMessageAsync(string message)
        {
            if (string.IsNullOrEmpty(message))
            {
                throw new ArgumentNullException(nameof(message));
            }

            var toWrite = ByteEncoding.GetBytes(message + MessageDelimiter);
            await m_Stream.WriteAsync(toWrite, 0, toWrite.Length);
            await m_Stream.FlushAsync();
        }

        public void Dispose()
        {
            if (DisposeStream)
            {
                m_Stream.Dispose();
            }

            GC.SuppressFinalize(this);
        }
    }
}
