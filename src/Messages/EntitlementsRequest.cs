/*
 * Asks for a list of entitlements. MessageType is left unset by the class, so the sender must fill
 * it in before serializing.
 */
using System.Collections.Generic;

namespace Unity.Licensing.Ipc.Messages
{
    public class EntitlementsRequest : Message
    {
        /// <summary>
        /// Message Type for EntitlementsRequest
        /// </summary>
        public const string RequestMessageType = nameof(EntitlementsRequest);

        /// <summary>
        /// List of requested entitlements 
        /// </summary>
        public IEnumerable<string> Entitlements { get; set; }
    }
}
