// Example caller: a client and the licensing service over one MemoryStream. The client sends a
// HandshakeRequest; the service answers with a HandshakeResponse, or with the ErrorResponse of an
// ApiException when the version is not supported; the client decodes the reply and prints it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Unity.Licensing.Ipc;
using Unity.Licensing.Ipc.Messages;

namespace Handshake
{
    static class Program
    {
        /// <summary>
        /// Returns 1 only when no protocol version is given. A rejected version still returns 0,
        /// because the error reply is printed rather than reported through the exit code.
        /// </summary>
        static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: Handshake <protocol version> [user agent]");
                return 1;
            }

            var serializer = new JsonSerializer();
            // Client and service share this one stream. The reply is appended after the request,
            // so the client reads from replyStart.
            using (var stream = new MemoryStream())
            using (var writer = new IpcMessageWriter(stream))
            {
                // Client: send the request.
                writer.WriteMessage(serializer.Serialize(new HandshakeRequest
                {
                    MessageType = HandshakeRequest.RequestMessageType,
                    ProtocolVersion = args[0],
                    UserAgent = args.Length > 1 ? args[1] : "example-client/1.0"
                }));

                // Service: read the request and write its reply after it.
                var replyStart = stream.Position;
                // Rewinds so the service reads the request from the start. ReadOne decodes only
                // the first framed message.
                stream.Position = 0;
                var request = (HandshakeRequest) ReadOne(stream, serializer);
                Response reply;
                // HandleHandshake throws ApiException for an unsupported version. Its
                // ErrorResponse becomes the reply, so the client receives a Response either way.
                try { reply = HandleHandshake(request); }
                catch (ApiException e) { reply = e.ErrorResponse; }

                // Reading moves the position, so it is set back to where the request ended before
                // the reply is written.
                stream.Position = replyStart;
                writer.WriteMessage(serializer.Serialize(reply));

                // Client: read the reply.
                stream.Position = replyStart;
                // The cast holds for both replies. The serializer picks the concrete type from
                // messageType, and an ApiErrorResponse decodes to a plain Response.
                var decoded = (Response) ReadOne(stream, serializer);
                Console.WriteLine($"{decoded.GetType().Name} (messageType {decoded.MessageType})");
                if (decoded is HandshakeResponse handshake)
                {
                    Console.WriteLine($"  protocolVersion: {handshake.ProtocolVersion}\n  sessionId: {handshake.SessionId}");
                    Console.WriteLine($"  context: {string.Join(", ", handshake.Context.Select(p => $"{p.Key}={p.Value}"))}");
                }
                else
                {
                    Console.WriteLine($"  responseCode: {decoded.ResponseCode}\n  responseStatus: {decoded.ResponseStatus}");
                }
            }

            return 0;
        }

        /// <summary>
        /// Builds a new reader on each call and decodes its first message. First throws if the
        /// stream holds no complete message.
        /// </summary>
        static object ReadOne(Stream stream, JsonSerializer serializer)
        {
            var bytes = new IpcMessageReader(stream).GetMessages().First();
            return serializer.Deserialize(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// For example, "2.0" throws ApiException 400 listing the supported versions. "1.3" returns
        /// code 200, echoes the version and user agent, and carries a fresh session id as 32 hex
        /// digits (Guid format "N").
        /// </summary>
        static HandshakeResponse HandleHandshake(HandshakeRequest request)
        {
            if (!IpcConst.IsProtocolVersionSupported(request.ProtocolVersion))
            {
                throw new ApiException(400, $"Protocol version {request.ProtocolVersion} is not supported; " +
                                            $"supported versions: {string.Join(", ", IpcConst.SupportedVersions)}");
            }

            return new HandshakeResponse
            {
                MessageType = HandshakeResponse.ResponseMessageType,
                ResponseCode = 200,
                ProtocolVersion = request.ProtocolVersion,
                SessionId = Guid.NewGuid().ToString("N"),
                Context = new Dictionary<string, string> {{"userAgent", request.UserAgent}}
            };
        }
    }
}
