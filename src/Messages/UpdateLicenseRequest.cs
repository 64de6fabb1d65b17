/*
 * Asks to update a license with an access token plus org and project ids. The constructor sets
 * MessageType, and any of the three strings left null is dropped from JsonSerializer's output.
 */
namespace Unity.Licensing.Ipc.Messages
{
    public class UpdateLicenseRequest : Message
    {
        /// <summary>
        /// Message Type for UpdateLicenseRequest
        /// </summary>
        public const string RequestMessageType = nameof(UpdateLicenseRequest);

        /// <summary>
        /// Constructor for UpdateLicenseRequest. This sets the MessageType
        /// </summary>
        public UpdateLicenseRequest()
        {
            MessageType = RequestMessageType;
        }

        public string AccessToken { get; set; }

        public string OrgId { get; set; }
        public string ProjectId { get; set; }
    }
}
