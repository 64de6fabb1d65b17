/*
 * Adds the numeric code and status text shared by replies, including error replies.
 */
namespace Unity.Licensing.Ipc.Messages
{
    public class Response : Message
    {
        public int ResponseCode { get; set; }
        public string ResponseStatus { get; set; }
    }
}
