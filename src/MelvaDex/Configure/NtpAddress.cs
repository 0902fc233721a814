/*
 * Holds an NTP server as either an IPv4 or IPv6 address or a DNS host name, not both. The string
 * constructor puts parseable IP text in the address field and keeps any other text as a name,
 * which is checked only later by Validate. Custom serialization writes a single named string
 * entry, and the reading constructor parses it back and runs Validate, so an invalid stored value
 * throws on load. Equality compares the text forms returned by ToString.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Runtime.Serialization;

namespace MelvaDex.Configure
{
    // Use this instead of https://msdn.microsoft.com/en-us/library/bb882663(v=vs.110).aspx to ensure that
    // serialization/deserialization worked as we intended
    [Serializable]
    public sealed class NtpAddress : ISerializable
    {
        static private readonly AddressFamily[] ValidAddressFamily = { AddressFamily.InterNetwork, AddressFamily.InterNetworkV6 };
        static private readonly Regex ValidDNSCharacters = new Regex(@"^[0-9a-zA-Z._\-]*$");
        /// <summary>
        /// Validate rejects a name longer than this many characters, so 255 characters pass and 256
        /// fail.
        /// </summary>
        const int HostNameMax = 255;            // Maximum allowed length of a dns name

        [DataMember]
        private IPAddress ipAddress;
        [DataMember]
        private string dnsName;

        /// <summary>
        /// No check is made here; a null address leaves both fields null, which Validate then
        /// rejects.
        /// </summary>
        public NtpAddress(IPAddress ipAddress)
        {
            this.ipAddress = ipAddress;
        }

        public NtpAddress(string address)
        {
            if (IPAddress.TryParse(address, out IPAddress ipAddress))
            {
                if (!ValidAddressFamily.Contains(ipAddress.AddressFamily))
                    throw new Exception("Invalid NTP address (IP address familly can only be IP V4 or IP V6).");
                this.ipAddress = ipAddress;
            }
            else
            {
                dnsName = address;
            }
        }

        public NtpAddress(SerializationInfo info, StreamingContext context)
        {
            // Any entry other than the two written by GetObjectData throws, and if both appear
            // Validate rejects the instance.
            var enumerator = info.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var entry = enumerator.Current;
                switch (entry.Name)
                {
                    case "ipAddress":
                        ipAddress = IPAddress.Parse(entry.Value.ToString());
                        break;
                    case "dnsName":
                        dnsName = entry.Value.ToString();
                        break;
                    default:
                        throw new Exception("Invalid NTP address serialization context");
                }
            }

            Validate();
        }

        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Validating first keeps an invalid instance from being written; the address takes
            // precedence, so only one entry is added.
            Validate();
            if (ipAddress != null)
                info.AddValue("ipAddress", ipAddress.ToString());
            else if (dnsName != null)
                info.AddValue("dnsName", dnsName);
        }

        public void Validate()
        {
            if (ipAddress != null)
            {
                if (ipAddress != null && dnsName != null)
                    throw new Exception("Invalid NTP address (can be either an IP address or a dns name).");
                else if (!ValidAddressFamily.Contains(ipAddress.AddressFamily))
                    throw new Exception("Invalid NTP address (IP address familly can only be IP V4 or IP V6).");
            }
            else if (dnsName != null)
            {
                // A name fails when it holds a character outside letters, digits, dot, underscore
                // and hyphen, ends with a dot, or exceeds HostNameMax characters.
                if (!ValidDNSCharacters.Match(dnsName).Success ||
                    dnsName.EndsWith(".") ||
                    dnsName.Count() > HostNameMax)
                    throw new Exception("Invalid DNS address (the DNS name string contains invalid characters).");
            }
            else
            {
                throw new Exception("Invalid NTP address either a DNS name or an IP address must be specified.");
            }
        }

        public override string ToString()
        {
            if (ipAddress != null)
            {
                return ipAddress.ToString();
            }
            else
            {
                return dnsName;
            }
        }

        public override bool Equals(object obj)
        {
            bool equals = false;
            NtpAddress a = obj as NtpAddress;
            // A null or non-NtpAddress argument gives false; otherwise two instances match when
            // their texts are equal, such as two built from the same IP text.
            if (obj != null && obj is NtpAddress)
            {
                equals = ToString().Equals(a.ToString());
            }
            return equals;
        }

        public override int GetHashCode()
        {
            // Combines the hashes of both fields, counting a missing one as 0, with the same
            // shift, OR and add step used by the other configuration types.
            int hash = ipAddress?.GetHashCode() ?? 0;
            hash = (hash << 2 | hash >> 30) + (dnsName?.GetHashCode() ?? 0);
            return hash;
        }
    }
}
