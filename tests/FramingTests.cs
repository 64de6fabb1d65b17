/*
 * Tests for the delimiter framing. The writer appends a form feed after each message, flushes
 * after every write and checks its arguments. The reader splits a stream at form feeds, drops
 * bytes after the last delimiter and allows only one enumeration per reader. Both close the
 * underlying stream only when constructed with true.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Unity.Licensing.Ipc;
using Xunit;

namespace Licensing.Ipc.Tests
{
    public class IpcMessageWriterTests
    {
        [Fact]
        public async Task WritesEachMessageWithDelimiterAndFlushes()
        {
            var target = new MemoryStream();
            // The buffer only reaches the target when the writer flushes.
            using (var writer = new IpcMessageWriter(new BufferedStream(target)))
            {
                var bytes = Encoding.UTF8.GetBytes("abcdef");
                string Written() => Encoding.UTF8.GetString(target.ToArray());

                // Offset 2 and count 3 of "abcdef" give "cde" followed by the delimiter. Checking
                // the target after each call shows each write is flushed through the
                // BufferedStream.
                writer.WriteMessage(bytes, 2, 3);
                Assert.Equal("cde\f", Written());
                // The string overload writes the UTF-8 bytes of "é", which decode back to the same
                // text.
                writer.WriteMessage("é");
                Assert.Equal("cde\fé\f", Written());
                // With no count, the message runs from offset 4 to the end of the array, giving
                // "ef".
                await writer.WriteMessageAsync(bytes, 4);
                Assert.Equal("cde\fé\fef\f", Written());
                await writer.WriteMessageAsync("z");
                Assert.Equal("cde\fé\fef\fz\f", Written());
            }
        }

        [Fact]
        public async Task RejectsBadArguments()
        {
            var writer = new IpcMessageWriter(new MemoryStream());
            var bytes = new byte[4];

            Assert.Throws<ArgumentNullException>(() => writer.WriteMessage((byte[]) null));
            Assert.Throws<ArgumentNullException>(() => writer.WriteMessage((string) null));
            // An empty string is rejected as null rather than as a range error, both sync and
            // async.
            Assert.Throws<ArgumentNullException>(() => writer.WriteMessage(""));
            await Assert.ThrowsAsync<ArgumentNullException>(() => writer.WriteMessageAsync(""));
            // The offset must lie inside the array: -1 and 4 (the length) both fail. An empty
            // array fails the offset check even at the default offset 0, so an empty message
            // cannot be written.
            Assert.Equal("offset", Assert.Throws<ArgumentOutOfRangeException>(() => writer.WriteMessage(bytes, -1)).ParamName);
            Assert.Equal("offset", Assert.Throws<ArgumentOutOfRangeException>(() => writer.WriteMessage(bytes, 4)).ParamName);
            Assert.Equal("offset", Assert.Throws<ArgumentOutOfRangeException>(() => writer.WriteMessage(new byte[0])).ParamName);
            // A negative count, or offset plus count past the end (1 + 4 > 4), is reported against
            // count.
            Assert.Equal("count", Assert.Throws<ArgumentOutOfRangeException>(() => writer.WriteMessage(bytes, 1, -1)).ParamName);
            Assert.Equal("count", (await Assert.ThrowsAsync<ArgumentOutOfRangeException>(() => writer.WriteMessageAsync(bytes, 1, 4))).ParamName);
        }
    }

    public class IpcMessageReaderTests
    {
        [Fact]
        public void SplitsStreamAtDelimitersAndDropsTrailingBytes()
        {
            // A long message checks that content is returned whole, not cut into pieces.
            var large = new string('x', 5000);
            // The adjacent delimiters yield an empty message. "trailing" has no delimiter after
            // it, so it is not returned.
            var stream = new MemoryStream(Encoding.UTF8.GetBytes("a\f\fbc\f" + large + "\ftrailing"));

            using (var reader = new IpcMessageReader(stream))
            {
                var messages = reader.GetMessages().Select(Encoding.UTF8.GetString).ToArray();

                Assert.Equal(new[] {"a", "", "bc", large}, messages);
            }
        }

        [Fact]
        public void SecondEnumerationThrows()
        {
            var reader = new IpcMessageReader(new MemoryStream(Encoding.UTF8.GetBytes("a\f")));
            // GetMessages is lazy. Assert.Single performs the only allowed enumeration, so a later
            // pass throws.
            var messages = reader.GetMessages();
            // This sequence was obtained before any enumeration yet still throws, so the limit is
            // per reader, not per sequence.
            var second = reader.GetMessages();

            Assert.Single(messages);
            Assert.Throws<InvalidOperationException>(() => messages.ToList());
            Assert.Throws<InvalidOperationException>(() => second.ToList());
        }

        [Fact]
        public void ReaderAndWriterDisposeStreamOnlyWhenAsked()
        {
            // By default disposal leaves the stream usable. With true, the stream is disposed and
            // CanRead turns false.
            var kept = new MemoryStream();
            var disposed = new MemoryStream();
            new IpcMessageReader(kept).Dispose();
            new IpcMessageWriter(kept).Dispose();
            new IpcMessageReader(disposed, true).Dispose();
            var disposedByWriter = new MemoryStream();
            new IpcMessageWriter(disposedByWriter, true).Dispose();

            Assert.True(kept.CanRead);
            Assert.False(disposed.CanRead);
            Assert.False(disposedByWriter.CanRead);
        }
    }
}
