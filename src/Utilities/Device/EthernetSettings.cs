using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Utilities.Device
{
    /// <summary>
    /// The Ethernet settings of one device interface: its MAC address and its interface name
    /// (such as "eth0"). Values come only from the constructor.
    /// </summary>
    [DataContract]
    public class EthernetSettings
    {
        [DataMember]
        public string Address { get; private set; }

        [DataMember]
        public string Interface { get; private set; }

        /// <summary>
        /// EthernetSettings class constructor
        /// </summary>
        /// <param name="content"></param>
        public EthernetSettings(Dictionary<string, string> content)
        {
            Address = SettingParserExtention.GetSettingValue("Address", content);
            Interface = SettingParserExtention.GetSettingValue("Interface", content);
        }
    }
}
