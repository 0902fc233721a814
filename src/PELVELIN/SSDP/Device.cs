using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace PELVELIN.SSDP
{
    /// <summary>
    /// A device announced over SSDP: its unique id, the URN it answered for, its description
    /// address, and each address it was seen at with the age of that sighting.
    /// </summary>
    public class Device
    {
        public string Uuid { get; set; }

        public string Urn { get; set; }

        public Uri Uri { get; set; }

        public IEnumerable<Tuple<IPAddress, int>> ListOfAddressAndAge { get; set; }

        public Device DeepClone()
        {
            return new Device
            {
                Uuid = Uuid,
                Urn = Urn,
                Uri = Uri,
                ListOfAddressAndAge = ListOfAddressAndAge?.ToList()
            };
        }
    }
}
