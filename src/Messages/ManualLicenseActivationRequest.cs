/*
 * Requests manual activation with a product name, version and file path. The constructor stamps
 * MessageType as "ManualLicenseActivationRequest", the same key JsonSerializer maps back to this
 * class.
 */
namespace Unity.Licensing.Ipc.Messages
{
    public class ManualLicenseActivationRequest : Message
    {
        /// <summary>
        /// Message Type for ManualLicenseActivationRequest
        /// </summary>
        public const string RequestMessageType = nameof(ManualLicenseActivationRequest);

        /// <summary>
        /// Constructor for ManualLicenseActivationRequest. This sets the MessageType
        /// </summary>
        public ManualLicenseActivationRequest()
        {
            MessageType = RequestMessageType;
        }
        
        public string ProductName { get; set; }
        public string ProductVersion { get; set; }
        public string FilePath { get; set; }
    }
}
