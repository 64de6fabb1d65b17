using System.Text;

namespace Unity.Licensing.Ipc
{
    /// <summary>
    /// Serialize objects to a whatever message format we'll use for IPC, 
    /// Version this so that we stay capable of supporting many different Licensing Client versions.
    /// </summary>
    public interface ISerializer
    {
        /// <summary>
        /// Serialize the message to a byte[]
        /// </summary>
        /// <param name="obj">The message to be serialized</param>
        /// <typeparam name="T">Type of object to be serialized</typeparam>
        /// <returns></returns>
        byte[] Serialize<T>(T obj); 
        
        /// <summary>
        /// Deserialize the byte[] into a message object
        /// </summary>
        object Deserialize(byte[] bytes, int index, int length);

        /// <summary>
        /// Serializer protocol version 
        /// </summary>
        string Version { get; set; }

        /// <summary>
        /// Encoding used to convert message text to and from bytes.
        /// </summary>
        Encoding Encoding { get; set; }

    }
}
