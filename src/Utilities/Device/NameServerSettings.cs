/*
 * Wraps a list of name servers as one space-separated string. For example, ["a","b"] becomes "a
 * b", and an empty list gives an empty string.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Utilities.Device
{
    [DataContract]
    public class NameServerSettings
    {
        [DataMember]
        public string Nameservers { get; private set; }

        /// <summary>
        /// NameServerSettings class constructor
        /// </summary>
        /// <param name="content"></param>
        public NameServerSettings(List<string> content)
        {
            Nameservers = SettingParserExtention.GetAllSettingValues(content);
        }

    }
}
