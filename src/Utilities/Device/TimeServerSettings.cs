/*
 * Holds time server entries joined into one space-separated string. For example, ["t1","t2"] gives
 * "t1 t2", and an empty list gives an empty string.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Utilities.Device
{
    [DataContract]
    public class TimeServerSettings 
    {
        [DataMember]
        public string Timeservers { get; private set; }

        /// <summary>
        /// TimeServerSettings class constructor
        /// </summary>
        /// <param name="content"></param>
        public TimeServerSettings(List<string> content)
        {
            Timeservers = SettingParserExtention.GetAllSettingValues(content);
        }
    }
}
