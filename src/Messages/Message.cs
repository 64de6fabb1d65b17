/*
 * Base for all messages. MessageType names the class a receiver decodes into.
 */
namespace Unity.Licensing.Ipc.Messages
{
    public abstract class Message
    {
        public string MessageType { get; set; }
    }
}
