/*
 * Holds the proxy streaming settings (upload flag, delivery scheme, base port and RTSP port).
 * Validate ties the base port to the scheme, Copy duplicates each member, and value equality runs
 * through a null-aware static Equals that both the instance Equals and the configuration's
 * comparison call.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace MelvaDex.Configure
{
    [DataContract]
    public class ProxyStreamOptions
    {
        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        [DefaultValue(false)]
        public bool DisableUploadWhenStreaming { get; set; }

        /// <summary>
        /// Written as the enum name in JSON rather than its number.
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        [DefaultValue(ProxyScheme.Unicast)]
        [JsonConverter(typeof(StringEnumConverter))]
        public ProxyScheme Scheme { get; set; }

        /// <summary>
        /// Zero means not set; only the Multicast scheme may give a non-zero value.
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        [DefaultValue(0)]
        public UInt16 BasePort { get; set; }

        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        [DefaultValue(554)]
        public UInt16 RTSPPort { get; set; } = 554;

        //Comparison function for comparing two proxy stream options
        public static bool Equals(ProxyStreamOptions left, ProxyStreamOptions right)
        {
            // Covers the same instance and both null; after it, a single null yields false.
            if (ReferenceEquals(left, right))
            {
                return true;
            }
            if (left == null || right == null)
            {
                return false;
            }
            return left.DisableUploadWhenStreaming == right.DisableUploadWhenStreaming
                  && left.Scheme == right.Scheme
                  && left.BasePort == right.BasePort
                  && left.RTSPPort == right.RTSPPort;
        }

        public ProxyStreamOptions Copy()
        {
            return new ProxyStreamOptions
            {
                DisableUploadWhenStreaming = DisableUploadWhenStreaming,
                Scheme = Scheme,
                BasePort = BasePort,
                RTSPPort = RTSPPort
            };
        }

        public void Validate()
        {
            // Catches numeric values outside the declared members, such as 3.
            if (!Enum.IsDefined(typeof(ProxyScheme), Scheme))
            {
                throw new Exception($"Invalid scheme {Scheme}");
            }

            if (Scheme == ProxyScheme.Multicast)
            {
                // For example Multicast with 5000 passes, Multicast with 1025 fails, and Unicast
                // with 5000 fails in the branch below.
                if (BasePort != 0 && (BasePort < 1026 || BasePort > 65526))
                {
                    throw new Exception("Invalid base port, in multicast mode, when non-zero, it must be between 1026 and 65526.");
                }
            }
            else if(BasePort != 0)
            {
                throw new Exception($"Invalid base port, it cannot be specified in scheme ({Scheme}). It should be omitted (0).");
            }

            // The type cannot exceed 65535, so zero is the only value out of range.
            if (RTSPPort == 0)
            {
                throw new Exception($"Invalid RTSP port, it must be between 1 and 65535.");
            }
        }

        // override object.Equals
        public override bool Equals(object obj)
        {
            // A null or non-ProxyStreamOptions argument becomes null and compares false.
            return Equals(this, obj as ProxyStreamOptions);
        }

        // override object.GetHashCode
        public override int GetHashCode()
        {
            var hash = DisableUploadWhenStreaming.GetHashCode();
            hash = (hash << 2 | hash >> 30) + Scheme.GetHashCode();
            hash = (hash << 2 | hash >> 30) + BasePort.GetHashCode();
            hash = (hash << 2 | hash >> 30) + RTSPPort.GetHashCode();
            return hash;
        }

        public enum ProxyScheme
        {
            Unicast = 0,
            Multicast = 1,
            Interleaved = 2
        }
    }
}
