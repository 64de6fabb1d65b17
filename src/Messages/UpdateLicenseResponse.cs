/*
 * Reply to a license update, carrying only Response's code and status. MessageType is set in the
 * constructor, so the JSON decodes back to this class.
 */
namespace Unity.Licensing.Ipc.Messages
{
    public class UpdateLicenseResponse : Response
    {
        /// <summary>
        /// Message Type for UpdateLicenseResponse
        /// </summary>
        public const string ResponseMessageType = nameof(UpdateLicenseResponse);

        /// <summary>
        /// Constructor for UpdateLicenseResponse. This sets the MessageType
        /// </summary>
        public UpdateLicenseResponse()
        {
            MessageType = ResponseMessageType;
        }
    }
}
