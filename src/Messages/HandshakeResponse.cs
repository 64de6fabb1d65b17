/*
 * Answers a handshake with the chosen protocol version, a session id and a string-to-string
 * context map, on top of the code and status every Response carries. The class sets no
 * MessageType, so the sender assigns it. When serialized with JsonSerializer, a null Context or
 * SessionId is left out of the JSON.
 */
using System.Collections.Generic;

namespace Unity.Licensing.Ipc.Messages
{
    public class HandshakeResponse : Response
    {
        /// <summary>
        /// Message Type for HandshakeResponse
        /// </summary>
        public const string ResponseMessageType = nameof(HandshakeResponse);

        /// <summary>
        /// The IPC protocol version selected based on what was requested.
        /// Highest version possible that can be delivered by the Server.
        /// </summary>
        public string ProtocolVersion { get; set; }
        
        /// <summary>
        /// The Session Id that this client can use to send into the IPC
        /// </summary>
        public string SessionId { get; set; }
        
        /// <summary>
        /// Any context required from the Server; Like, is Account Integration enabled? (Could be used in
        /// other messages too)
        /// </summary>
        public IReadOnlyDictionary<string, string> Context { get; set; }
    }
}
