/*
 * Returns the calling application's entitlements as a string-keyed map of string values. The class
 * does not set MessageType, so it must be assigned, for example to ResponseMessageType.
 */
using System.Collections.Generic;

namespace Unity.Licensing.Ipc.Messages
{
    public class EntitlementsResponse : Response
    {
        /// <summary>
        /// Message Type for EntitlementsResponse
        /// </summary>
        public const string ResponseMessageType = nameof(EntitlementsResponse);

        /// <summary>
        /// List calling application's available entitlements
        /// </summary>
        public IReadOnlyDictionary<string, string> Entitlements { get; set; }
    }
}
