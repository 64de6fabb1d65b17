/*
 * Asks the service to return a license, passing an access token. The constructor fills in
 * MessageType, so the JSON routes back to this class with no extra sender step.
 */
namespace Unity.Licensing.Ipc.Messages
{
    public class ReturnLicenseRequest : Message
    {
        /// <summary>
        /// Message Type for ReturnLicenseRequest
        /// </summary>
        public const string RequestMessageType = nameof(ReturnLicenseRequest);

        /// <summary>
        /// Constructor for ReturnLicenseRequest. This sets the MessageType
        /// </summary>
        public ReturnLicenseRequest()
        {
            MessageType = RequestMessageType;
        }

        public string AccessToken { get; set; }
    }
}
