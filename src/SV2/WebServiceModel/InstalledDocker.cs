/*
 * Serializable data contract holding one InstalledDocker name and its version string; both fields
 * are data members.
 */
using System;
using System.Runtime.Serialization;

namespace SV2.WebServiceModel
{
    [Serializable]
    [DataContract]
    public class InstalledDocker
    {
        [DataMember]
        public string Name;

        [DataMember]
        public string Version;
    }
}
