/*
 * Carries an access token value and its expiration. The class sets no MessageType, so senders must
 * set it, for example to RequestMessageType, before serializing.
 */
namespace Unity.Licensing.Ipc.Messages
{
    public class AccessTokenRequest : Message
    {
        /// <summary>
        /// Message Type for AccessTokenRequest
        /// </summary>
        public const string RequestMessageType = nameof(AccessTokenRequest);

        /// <summary>
        /// Access Token Value
        /// </summary>
        public string Value { get; set; }
        
        /// <summary>
        /// Access Token Expiration
        /// </summary>
        public double Expiration { get; set; }
    }
}
