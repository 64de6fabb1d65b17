/*
 * Opens a session by sending the client's protocol version and user agent. A version such as "1.3"
 * passes IpcConst.IsProtocolVersionSupported. The class sets no MessageType, so the sender must
 * assign it before serializing.
 */
namespace Unity.Licensing.Ipc.Messages
{
    public class HandshakeRequest : Message
    {
        /// <summary>
        /// Message Type for HandshakeRequest
        /// </summary>
        public const string RequestMessageType = nameof(HandshakeRequest);

        /// <summary>
        /// The IPC protocol version supported by the client can be anything from 1.0
        /// </summary>
        public string ProtocolVersion { get; set; }
        
        /// <summary>
        /// The clients user agent string that is a Licensing.Client version identifier
        /// </summary>
        public string UserAgent { get; set; }
    }
}
