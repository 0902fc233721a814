using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Utilities.Device
{
    /// <summary>
    /// One network interface of a device as the device reports it: its Ethernet settings, its
    /// live IPv4 settings (the configured gateway filling a blank live one) and its name servers.
    /// </summary>
    [DataContract]
    public class DeviceNetworkInterface
    {
        [DataMember]
        public EthernetSettings Ethernet { get; private set; }

        [DataMember]
        public IPV4Settings IPV4 { get; private set; }

        [DataMember]
        public NameServerSettings Nameserversettings { get; private set; }

        /// <summary>
        /// DeviceNetworkInterface class constructor
        /// </summary>
        /// <param name="ethernet">Ethernet settings (Address, Interface).</param>
        /// <param name="ipv4">Live IPv4 settings (Method, Address, Netmask, Gateway).</param>
        /// <param name="ipv4Configuration">Configured IPv4 settings.</param>
        /// <param name="nameservers">Name servers.</param>
        public DeviceNetworkInterface(Dictionary<string, string> ethernet, Dictionary<string, string> ipv4, Dictionary<string, string> ipv4Configuration, List<string> nameservers)
        {
            Ethernet = new EthernetSettings(ethernet);
            IPV4 = new IPV4Settings(ipv4, ipv4Configuration);
            Nameserversettings = new NameServerSettings(nameservers);
        }
    }
}
