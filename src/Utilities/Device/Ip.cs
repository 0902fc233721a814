/*
 * Builds IPv4 and IPv6 settings snapshots from key/value dictionaries and exposes each value as a
 * data-contract property that only the class can set. Every value is looked up through
 * SettingParserExtention.GetSettingValue, so a missing key or a null dictionary gives an empty
 * string. Only the IPv4 settings have a second source: a blank gateway in the primary content
 * falls back to the configuration dictionary.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace Utilities.Device
{
    [DataContract]
    public class IPV4Settings
    {
        [DataMember]
        public string Address { get; private set; }

        [DataMember]
        public string Method { get; private set; }

        [DataMember]
        public string Netmask { get; private set; }

        [DataMember]
        public string Gateway { get; private set; }

        /// <summary>
        /// IP class constructor
        /// </summary>
        /// <param name="content"></param>
        /// <param name="contentConfiguration"></param>
        public IPV4Settings(Dictionary<string, string> content, Dictionary<string, string> contentConfiguration)
        {
            // Keys are matched by the dictionary's own comparer. A missing Address key leaves
            // Address as an empty string.
            Address = SettingParserExtention.GetSettingValue("Address", content);
            Method  = SettingParserExtention.GetSettingValue("Method", content);
            Netmask = SettingParserExtention.GetSettingValue("Netmask", content);
            Gateway = SettingParserExtention.GetSettingValue("Gateway", content);

            // A whitespace-only gateway counts as blank. Content Gateway " " with configuration
            // Gateway "gw" gives "gw", and if neither has the key, Gateway stays empty.
            if (string.IsNullOrWhiteSpace(Gateway))
            {
                Gateway = SettingParserExtention.GetSettingValue("Gateway", contentConfiguration);
            }
            
        }

    }

    [DataContract]
    public class IPV6Settings
    {
        [DataMember]
        public string Address { get; private set; }

        [DataMember]
        public string Method { get; private set; }

        [DataMember]
        public string PrefixLength { get; private set; }

        [DataMember]
        public string Gateway { get; private set; }

        [DataMember]
        public string Privacy { get; private set; }

        /// <summary>
        /// IP class constructor
        /// </summary>
        /// <param name="content"></param>
        public IPV6Settings(Dictionary<string, string> content)
        {
            // There is no fallback source for IPv6, so absent keys such as Privacy become empty
            // strings.
            Address      = SettingParserExtention.GetSettingValue("Address", content);
            Method       = SettingParserExtention.GetSettingValue("Method", content);
            Gateway      = SettingParserExtention.GetSettingValue("Gateway", content);
            PrefixLength = SettingParserExtention.GetSettingValue("PrefixLength", content);
            Privacy      = SettingParserExtention.GetSettingValue("Privacy", content);
        }

    }
}
