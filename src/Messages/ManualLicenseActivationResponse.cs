/*
 * Reports a manual activation with a file path plus Response's code and status. The constructor
 * sets MessageType, so JsonSerializer can route the reply back to this class.
 */
namespace Unity.Licensing.Ipc.Messages
{
    public class ManualLicenseActivationResponse : Response
    {
        /// <summary>
        /// Message Type for ManualLicenseActivationResponse
        /// </summary>
        public const string ResponseMessageType = nameof(ManualLicenseActivationResponse);

        /// <summary>
        /// Constructor for ManualLicenseActivationResponse. This sets the MessageType
        /// </summary>
        public ManualLicenseActivationResponse()
        {
            MessageType = ResponseMessageType;
        }
        
        public string FilePath { get; set; }
    }
}
