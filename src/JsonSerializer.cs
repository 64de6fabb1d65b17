/*
 * Turns message objects into JSON bytes and back, picking the class to build from the message's
 * messageType field. Serialize writes camelCase property names and drops null properties, so
 * MessageType goes out as "messageType", the key Deserialize reads. The type table is rebuilt from
 * a fixed list whenever Version is set, including once in the constructor. RegisterMessageType
 * adds entries on top of that table.
 */
using System;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System.Collections.Generic;
using Unity.Licensing.Ipc.Messages;

namespace Unity.Licensing.Ipc
{
    /// <summary>
    /// Serialize objects to/from json.
    /// </summary>
    public class JsonSerializer : ISerializer
    {
        /// <summary>
        /// JSON serializer settings.
        /// </summary>
        static readonly JsonSerializerSettings k_JsonSettings = new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver(),
            NullValueHandling = NullValueHandling.Ignore
        };

        /// <summary>
        /// A registry of REST message types for deserializing incoming messages.
        /// For now that registry is the Message Type to Message Class name.
        /// </summary>
        IDictionary<string, Type> m_MessageTypeMap = new Dictionary<string, Type>();

        /// <summary>
        /// IPC Version
        /// </summary>
        string m_Version;

        /// <inheritdoc />
        /// <summary>
        /// Creates a new IPC serializer using the current protocol.
        /// </summary>
        public JsonSerializer()
        {
            // Setting Version runs InitializeVersion, so the type table exists before any
            // Deserialize. Encoding is set next and is used by both Serialize and Deserialize.
            Version = IpcConst.ProtocolVersion;
            Encoding = IpcConst.ByteEncoding;
        }
        
        /// <inheritdoc />
        public Encoding Encoding { get; set; }

        /// <inheritdoc />
        public string Version
        {
            get => m_Version; set
            {
                m_Version = value; 
                // The rebuild replaces the whole map regardless of the version string, so types
                // added through RegisterMessageType are lost. Register them only after the last
                // change to Version.
                InitializeVersion();
            }
        }


        /// <summary>
        /// Configure the serializer 
        /// </summary>
        void InitializeVersion()
        {
            // Pre-load a well known set of types, available for deserializing into
            var types = new Dictionary<string, Type>
            {
                {nameof(HandshakeRequest), typeof(HandshakeRequest)},
                {ApiException.MessageType, typeof (Response)},
                {nameof(HandshakeResponse), typeof(HandshakeResponse)},
                {nameof(EntitlementsRequest), typeof(EntitlementsRequest)},
                {nameof(EntitlementsResponse), typeof(EntitlementsResponse)},
                {nameof(AccessTokenRequest), typeof(AccessTokenRequest)},
                {nameof(UpdateLicenseRequest), typeof(UpdateLicenseRequest)},
                {nameof(UpdateLicenseResponse), typeof(UpdateLicenseResponse)},
                {nameof(ReturnLicenseRequest), typeof(ReturnLicenseRequest)},
                {nameof(ReturnLicenseResponse), typeof(ReturnLicenseResponse)},
                {nameof(ManualLicenseActivationRequest), typeof(ManualLicenseActivationRequest)},
                {nameof(ManualLicenseActivationResponse), typeof(ManualLicenseActivationResponse)}
            };

            // Keys are exact messageType strings. Error replies tagged "ApiErrorResponse" decode
            // to a plain Response carrying only code and status.
            m_MessageTypeMap = types;
        }

        /// <summary>
        /// Register a new REST message type implementation. Only needed for custom message types.
        /// </summary>
        /// <param name="messageTypeName">The value for the messageType in received messages.</param>
        public void RegisterMessageType<T>(string messageTypeName) => m_MessageTypeMap[messageTypeName] = typeof(T);

        /// <inheritdoc/>
        public byte[] Serialize<T>(T obj)
        {
            // Serialize the response to the byte stream
            var json = JsonConvert.SerializeObject(obj, k_JsonSettings);

            // Null properties are omitted, so a message whose MessageType was never set goes out
            // with no messageType key, and a receiving Deserialize rejects it.
            return Encoding.GetBytes(json);
        }

        /// <inheritdoc />
        public object Deserialize(byte[] bytes, int index, int length)
        {
            // Only the given slice is decoded. Text that is not a JSON object makes JObject.Parse
            // throw before any type lookup.
            var jobj = JObject.Parse(Encoding.GetString(bytes, index, length));

            var messageType = jobj.GetValue("messageType")?.Value<string>();

            // A missing key and an unregistered name both reach the throw below. The dictionary
            // lookup is case-sensitive, so "handshakeRequest" fails where "HandshakeRequest"
            // works.
            if (messageType != null && m_MessageTypeMap.TryGetValue(messageType, out var messageClassType))
            {
                return jobj.ToObject(messageClassType);
            }
            else
            {
                throw new InvalidOperationException($"Unsupported messageType: {messageType} in version {Version}");
            }
        }
    }
}
