/*
 * Holds the wire constants both ends share: the current protocol version, the accepted versions,
 * the form-feed frame delimiter and UTF-8 encoding.
 */
namespace Unity.Licensing.Ipc
{
#pragma warning disable 1591
    public class IpcConst
    {
        public const string ProtocolVersion = "1.3";

        public static System.Collections.Generic.IEnumerable<string> SupportedVersions => k_SupportedVersions;

        public const char MessageDelimiter = '\f';

        public static readonly System.Text.Encoding ByteEncoding = System.Text.Encoding.UTF8;

        private static readonly System.Collections.Generic.HashSet<string> k_SupportedVersions =
            new System.Collections.Generic.HashSet<string>()
                {"1.0", "1.1", "1.2", "1.3"};

        /// <summary>
        /// The match is an exact ordinal string match, so "1.3" passes but "1.30" or "1.3 " do not.
        /// </summary>
        public static bool IsProtocolVersionSupported(string version) => k_SupportedVersions.Contains(version);
    }
#pragma warning restore 1591
}
