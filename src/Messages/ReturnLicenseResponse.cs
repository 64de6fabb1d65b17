/*
 * Reply to a license return, with only Response's code and status. The constructor sets
 * MessageType, which JsonSerializer maps back to this class.
 */
namespace Unity.Licensing.Ipc.Messages
{
    public class ReturnLicenseResponse : Response
    {
        /// <summary>
        /// Message Type for ReturnLicenseResponse
        /// </summary>
        public const string ResponseMessageType = nameof(ReturnLicenseResponse);

        /// <summary>
        /// Constructor for ReturnLicenseResponse. This sets the MessageType
        /// </summary>
        public ReturnLicenseResponse()
        {
            MessageType = ResponseMessageType;
        }
    }
}
