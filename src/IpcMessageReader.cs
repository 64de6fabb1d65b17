/*
 * Splits a byte stream into messages at each form-feed delimiter and hands them out one at a time
 * through a lazy sequence. Each Read fills a 4096-byte buffer. Bytes before a delimiter go into a
 * reused memory stream, are copied to a new array and yielded, and bytes after the last delimiter
 * wait for the next Read. The sequence ends when Read returns zero.
 */
using System;
using System.Collections.Generic;
using System.IO;
using log4net;

namespace Unity.Licensing.Ipc
{
    /// <summary>
    /// Separates messages from the incoming stream.
    /// </summary>
    public class IpcMessageReader : IDisposable
    {
        private static readonly ILog k_Log = LogManager.GetLogger(typeof(IpcMessageReader));

        private readonly Stream m_Stream;

        /// <summary>
        /// Flag to show if we've set up the stream reader.
        /// </summary>
        private bool m_IsReading;

        /// <summary>
        /// Starts reading messages from a specified stream.
        /// </summary>
        /// <param name="stream">The stream to read messages from.</param>
        /// <param name="disposeStream">Whether or not to dispose the stream when disposing this object.</param>
        public IpcMessageReader(Stream stream, bool disposeStream = false)
        {
            DisposeStream = disposeStream;
            m_Stream = stream ?? throw new ArgumentNullException(nameof(stream));
        }

        /// <summary>
        /// Whether or not to dispose the reader stream when disposing of this object.
        /// </summary>
        public bool DisposeStream { get; }

        /// <summary>
        /// Lazily load messages. GetMessages continues to read messages from the stream while
        /// messages are requested from the results collection in a lazily loaded manner.
        /// The collection ends when no data is left to read in the Stream. Multiple messages are
        /// separated by the <see cref="IpcConst.MessageDelimiter"/> escape character. This method
        /// relies on the delimiter character being escaped in the JSON by Newtonsoft to ensure
        /// it's never used as message content.
        /// </summary>
        /// <returns>Business messages contained in the messages</returns>
        /// <exception cref="System.InvalidOperationException">If this method is called more than once</exception>
        public IEnumerable<byte[]> GetMessages()
        {
            // Because GetMessages is an iterator, this check and the flag below run only when
            // enumeration first starts, not when the method is called. A second call to
            // GetMessages throws only once its result is enumerated, and enumerating one result
            // twice also throws.
            if (m_IsReading)
            {
                throw new InvalidOperationException("Cannot call GetMessages more than once.");
            }

            m_IsReading = true;

            using (var memoryStream = new MemoryStream())
            {
                const int kBufferSize = 4096;
                var buffer = new byte[kBufferSize];

                while (true)
                {
                    var receivedMessageLength = m_Stream.Read(buffer, 0, buffer.Length);

                    if (k_Log.IsDebugEnabled) { k_Log.Debug($"{receivedMessageLength} bytes read from client"); }

                    // Only bytes closed by a delimiter are ever yielded, so anything still held in
                    // memoryStream when the stream ends is not returned.
                    if (receivedMessageLength == 0)
                    {
                        k_Log.Info("Detected client disconnect");
                        break;
                    }

                    var readFrom = 0;

                    // Example: a Read of the 5 bytes A B \f C D finds the delimiter at index 2,
                    // yields "AB", sets readFrom to 3 and buffers "CD". A following Read of E \f
                    // appends "E" and yields "CDE".
                    for (var writeTo = 0; writeTo < receivedMessageLength; writeTo++)
                    {
                        // Look for delimiter within the buffer
                        if (buffer[writeTo] != IpcConst.MessageDelimiter)
                            continue;

                        // If the delimiter is preceded by new bytes, save them
                        if (readFrom < writeTo)
                        {
                            memoryStream.Write(buffer, readFrom, writeTo - readFrom);
                        }

                        // Allocate an array of the right size for the message
                        var messageLength = (int) memoryStream.Position;
                        // Two delimiters in a row yield an empty array, since nothing was written
                        // after the last rewind and Position is 0.
                        var message = new byte[messageLength];

                        // Copy memory stream buffer into byte array
                        Array.Copy(memoryStream.GetBuffer(), message, messageLength);

                        yield return message;

                        // Rewinding without truncating keeps the old bytes in the buffer, which is
                        // why each message length is taken from Position rather than Length.
                        memoryStream.Seek(0, SeekOrigin.Begin);

                        // Set up to continue in the buffer
                        readFrom = writeTo + 1;
                    }

                    // Buffer the remaining bytes (trailing bytes)
                    if (readFrom < receivedMessageLength)
                    {
                        memoryStream.Write(buffer, readFrom, receivedMessageLength - readFrom);
                    }
                }
            }
        }

        public void Dispose()
        {
            if (DisposeStream)
            {
                m_Stream.Dispose();
            }
        }
    }
}
