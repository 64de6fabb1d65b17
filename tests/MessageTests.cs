/*
 * Tests for JsonSerializer, IpcConst and ApiException. The serializer writes camelCase JSON in its
 * configured Encoding, leaving null properties out. It chooses the concrete type from the exact
 * messageType string and decodes only the given slice. It accepts registered custom types, which
 * setting Version discards. SendAndReceive runs every message through the full framing round trip
 * shared by these tests. Version support is an exact string match, and an ApiException's
 * ErrorResponse survives the trip as a plain Response.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Unity.Licensing.Ipc;
using Unity.Licensing.Ipc.Messages;
using Xunit;

namespace Licensing.Ipc.Tests
{
    public class JsonSerializerTests
    {
        /// <summary>
        /// Sends the messages as a caller does: serializer, writer, stream, reader, serializer.
        /// </summary>
        internal static List<object> SendAndReceive(JsonSerializer serializer, params object[] messages)
        {
            var stream = new MemoryStream();
            using (var writer = new IpcMessageWriter(stream))
            {
                foreach (var message in messages)
                {
                    writer.WriteMessage(serializer.Serialize(message));
                }
            }

            stream.Position = 0;
            using (var reader = new IpcMessageReader(stream))
            {
                return reader.GetMessages().Select(bytes => serializer.Deserialize(bytes, 0, bytes.Length)).ToList();
            }
        }

        /// <summary>
        /// A Message subtype the serializer decodes only after RegisterMessageType maps a
        /// messageType string to it.
        /// </summary>
        class CustomMessage : Message
        {
            public string Note { get; set; }
        }

        [Fact]
        public void SerializesCamelCaseWithoutNullsInItsEncoding()
        {
            // Encoding.Unicode is UTF-16 little endian, so the expected bytes use the same
            // encoding. The expected text fixes the property order and shows that the null
            // UserAgent is omitted.
            var serializer = new JsonSerializer {Encoding = Encoding.Unicode};
            var request = new HandshakeRequest {MessageType = HandshakeRequest.RequestMessageType, ProtocolVersion = "1.3"};

            Assert.Equal(Encoding.Unicode.GetBytes("{\"protocolVersion\":\"1.3\",\"messageType\":\"HandshakeRequest\"}"),
                serializer.Serialize(request));
        }

        [Fact]
        public void DecodesEachRegisteredTypeWithItsFields()
        {
            var serializer = new JsonSerializer();
            var context = new Dictionary<string, string> {{"mode", "offline"}};
            // One message of each built-in type. Several leave MessageType unset yet are expected
            // to decode back to their own type.
            var sent = new object[]
            {
                new HandshakeRequest {MessageType = HandshakeRequest.RequestMessageType, ProtocolVersion = "1.2", UserAgent = "client/1"},
                new ApiException(500, "failed").ErrorResponse,
                new HandshakeResponse {MessageType = HandshakeResponse.ResponseMessageType, ProtocolVersion = "1.2", SessionId = "s1", Context = context},
                new EntitlementsRequest {MessageType = EntitlementsRequest.RequestMessageType, Entitlements = new[] {"a", "b"}},
                new EntitlementsResponse {MessageType = EntitlementsResponse.ResponseMessageType, Entitlements = context, ResponseCode = 200},
                new AccessTokenRequest {MessageType = AccessTokenRequest.RequestMessageType, Value = "token", Expiration = 1.5},
                new UpdateLicenseRequest {AccessToken = "token", OrgId = "org", ProjectId = "project"},
                new UpdateLicenseResponse {ResponseCode = 1, ResponseStatus = "updated"},
                new ReturnLicenseRequest {AccessToken = "token"},
                new ReturnLicenseResponse {ResponseStatus = "returned"},
                new ManualLicenseActivationRequest {ProductName = "product", ProductVersion = "2", FilePath = "in.alf"},
                new ManualLicenseActivationResponse {FilePath = "out.ulf"}
            };

            var received = SendAndReceive(serializer, sent);

            Assert.Equal(sent.Select(m => m.GetType()), received.Select(m => m.GetType()));
            // Comparing the re-serialized bytes of both sides checks every field without per-type
            // assertions.
            Assert.Equal(sent.Select(m => serializer.Serialize(m)), received.Select(m => serializer.Serialize(m)));
        }

        [Fact]
        public void DecodesOnlyTheGivenSlice()
        {
            // Offset 2 with length bytes.Length - 4 skips "xx" and "yy". Decoding those bytes as
            // part of the JSON would fail.
            var bytes = Encoding.UTF8.GetBytes("xx{\"messageType\":\"ReturnLicenseResponse\",\"responseCode\":3}yy");

            var response = Assert.IsType<ReturnLicenseResponse>(new JsonSerializer().Deserialize(bytes, 2, bytes.Length - 4));
            Assert.Equal(3, response.ResponseCode);
        }

        [Theory]
        [InlineData("{\"responseCode\":1}")]
        [InlineData("{\"messageType\":\"UnknownRequest\"}")]
        [InlineData("{\"messageType\":\"handshakeRequest\"}")]
        public void RejectsMissingUnknownOrMiscasedMessageType(string json)
        {
            var bytes = Encoding.UTF8.GetBytes(json);

            Assert.Throws<InvalidOperationException>(() => new JsonSerializer().Deserialize(bytes, 0, bytes.Length));
        }

        [Fact]
        public void DecodesRegisteredCustomType()
        {
            var serializer = new JsonSerializer();
            // Maps the string "Custom" to CustomMessage for decoding.
            serializer.RegisterMessageType<CustomMessage>("Custom");

            var received = SendAndReceive(serializer, new CustomMessage {MessageType = "Custom", Note = "hello"});

            Assert.Equal("hello", Assert.IsType<CustomMessage>(Assert.Single(received)).Note);
        }

        [Fact]
        public void SettingVersionDropsCustomType()
        {
            var serializer = new JsonSerializer();
            serializer.RegisterMessageType<CustomMessage>("Custom");
            // Setting Version drops the custom registration, so the round trip of a "Custom"
            // message throws.
            serializer.Version = "1.2";

            Assert.Throws<InvalidOperationException>(() => SendAndReceive(serializer, new CustomMessage {MessageType = "Custom"}));
        }
    }

    public class IpcConstTests
    {
        [Fact]
        public void AcceptsEachSupportedVersion()
        {
            // Sorted before comparing, since the collection's order is not what is asserted.
            // Exactly these four versions are supported, and the current ProtocolVersion is one of
            // them.
            Assert.Equal(new[] {"1.0", "1.1", "1.2", "1.3"}, IpcConst.SupportedVersions.OrderBy(v => v));
            Assert.True(IpcConst.SupportedVersions.All(IpcConst.IsProtocolVersionSupported));
            Assert.True(IpcConst.IsProtocolVersionSupported(IpcConst.ProtocolVersion));
            Assert.False(IpcConst.IsProtocolVersionSupported("2.0"));
        }

        [Theory]
        [InlineData("1.30")]
        [InlineData("1.3 ")]
        public void RejectsInexactVersion(string version)
        {
            Assert.False(IpcConst.IsProtocolVersionSupported(version));
        }
    }

    public class ApiExceptionTests
    {
        [Fact]
        public void ErrorResponseDecodesToPlainResponse()
        {
            var inner = new IOException("disk");
            var exception = new ApiException(403, "denied", inner);

            // The "ApiErrorResponse" messageType decodes to the base Response type. Code and
            // status come from the constructor, and the status equals the exception's Message.
            var response = Assert.IsType<Response>(Assert.Single(JsonSerializerTests.SendAndReceive(new JsonSerializer(), exception.ErrorResponse)));

            Assert.Equal("ApiErrorResponse", response.MessageType);
            Assert.Equal(403, response.ResponseCode);
            Assert.Equal("denied", response.ResponseStatus);
            Assert.Equal("denied", exception.Message);
            Assert.Same(inner, exception.InnerException);
        }
    }
}
