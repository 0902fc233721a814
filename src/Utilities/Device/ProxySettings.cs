/*
 * Captures the proxy Method and URL from a settings dictionary as data-contract properties that
 * only the class can set. A missing key, or a null dictionary, leaves that property as an empty
 * string.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Utilities.Device
{
    [DataContract]
    public class ProxySettings
    {
        [DataMember]
        public string URL { get; private set; }

        [DataMember]
        public string Method { get; private set; }

        /// <summary>
        /// ProxySettings class constructor
        /// </summary>
        /// <param name="content"></param>
        public ProxySettings(Dictionary<string, string> content)
        {
            Method = SettingParserExtention.GetSettingValue("Method", content);
            URL = SettingParserExtention.GetSettingValue("URL", content);
        }

    }
}
