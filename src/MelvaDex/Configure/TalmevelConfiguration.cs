/*
 * Describes a recorder's configuration: the HTTPS endpoint whose user info carries the recorder
 * key, an optional proxy, the time server, the manual control type, status lights, brightness,
 * audio gains and proxy stream options. Deserialize and Serialize both use one shared JSON
 * settings object, and Deserialize does not call Validate, so callers validate the result
 * themselves. Copy builds a deep copy that also fills default lights and brightness, while
 * Initialization fills missing lights in place. The REST API hash property derives a 16-character
 * hex string from the endpoint's user info through SHA-256.
 */
using MelvaDex.Configure.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;

namespace MelvaDex.Configure
{
    [DataContract]
    public class TalmevelConfiguration
    {
        /// <summary>
        /// Validate requires an absolute https URI with a host and non-empty user info, and that
        /// user info also supplies the recorder key.
        /// </summary>
        [DataMember(IsRequired = true)]
        public Uri TalmevelUri
        { get; set; }
        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public Uri ProxyUri
        { get; set; }

        /// <summary>
        /// A new instance starts with an address built from a DNS name, so this is non-null unless
        /// set to null.
        /// </summary>
        [DataMember(IsRequired = true)]
        public NtpAddress NtpAddress
        { get; set; } = new NtpAddress("time.vendor.example");

        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        [JsonConverter(typeof(StringEnumConverter))]
        public TalmevelManualControlType TalmevelManualControlType
        { get; set; }

        /// <summary>
        /// Starts as a new instance; Validate needs it to be non-null when the control type is
        /// Rs232.
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public SerialPortSerializable SerialPort
        { get; set; } = new SerialPortSerializable();

        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public string TalmevelUserName
        { get; set; }

        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public string TalmevelPassword
        { get; set; }

        /// <summary>
        /// Each light may stay null: Validate accepts null and only rejects a light whose three
        /// channels are all zero.
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public LightColor ErrorLight
        { get; set; }

        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public LightColor RecordLight
        { get; set; }

        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public LightColor PausedLight
        { get; set; }

        /// <summary>
        /// Validate requires 0 to 1 inclusive; Copy turns 0 into 1.0, and the shared JSON settings
        /// fill in 1.0 when the member is missing.
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        [DefaultValue(1.0f)]
        public float Brightness
        { get; set; } = 1.0f;
        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public bool EnableUSBCopy
        { get; set; }

        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public bool DisablePowerButton
        { get; set; }

        /// <summary>
        /// Keyed by an integer; Equals and GetHashCode treat a null dictionary as an empty one.
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        [DefaultValue(null)]
        public Dictionary<int, double> HDMIAudioGains
        { get; set; }

        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        [DefaultValue(null)]
        public Dictionary<int, double> AudioLineInGains
        { get; set; }

        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        [DefaultValue(0.0)]
        public double MicrophoneGain
        { get; set; }

        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        [DefaultValue(0.0)]
        public double HeadphoneGain
        { get; set; }

        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        [DefaultValue(null)]
        public ProxyStreamOptions ProxyStreamOptions { get; set; }

        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        [DefaultValue(null)]
        public TestCodeTypes.UCSRestAdapterFailure[] UCSRestAdapterFailure
        { get; set; }

        /// <summary>
        /// This function validates the configuration
        /// </summary>
        public void Validate()
        {
            if (!TalmevelUri.IsAbsoluteUri ||
                TalmevelUri.Scheme != "https" ||
                TalmevelUri.Host == string.Empty ||
                TalmevelUri.UserInfo == string.Empty)
                throw new Exception("Malformed uri in TalmevelUri field (must be an absolute HTTPS URI with an Host and UserInfo)");

            if (ProxyUri != null)
            {
                if (!ProxyUri.IsAbsoluteUri ||
                    ProxyUri.Host == string.Empty)
                    throw new Exception("Malformed uri in ProxyUri field (must be an absolute URI with an Host)");
            }

            NtpAddress.Validate();

            if (TalmevelManualControlType == TalmevelManualControlType.Rs232 && SerialPort == null)
            {
                throw new Exception("The type Rs232 is selected, but the Serial Port is null.");
            }

            // HasLightColor is true for null, so only a light that is set but all zero fails here.
            if (!HasLightColor(ErrorLight) ||
                !HasLightColor(PausedLight) ||
                !HasLightColor(RecordLight))
            {
                throw new Exception("Incomplete light color definitions");
            }

            if (Brightness < 0 || Brightness > 1)
            {
                throw new Exception("Invalid brightness definition");
            }

            // Optional; checked only when present.
            ProxyStreamOptions?.Validate();
        }

        /// <summary>
        /// This function performs a deep copy of this instance
        /// </summary>
        /// <returns>a deep copy of this instance</returns>
        public TalmevelConfiguration Copy()
        {
            // Uris are rebuilt from their text and the address goes back through the string
            // constructor, so an IP stays an IP and a name stays a name. An all-zero light is
            // replaced by the matching static default, which the copy then shares rather than
            // duplicates, while a null light stays null. Brightness 0 becomes 1.0, the gain
            // dictionaries and failure array get new containers, and the user name and password
            // strings are shared.
            return new TalmevelConfiguration
            {
                TalmevelUri = TalmevelUri == null ? null : new Uri(TalmevelUri.ToString()),
                ProxyUri = ProxyUri == null ? null : new Uri(ProxyUri.ToString()),
                NtpAddress = NtpAddress == null ? null : new NtpAddress(NtpAddress.ToString()),
                TalmevelManualControlType = TalmevelManualControlType,
                SerialPort = SerialPort?.Copy(),
                ErrorLight = HasLightColor(ErrorLight) ? ErrorLight?.Copy() : DefaultErrorColor,
                RecordLight = HasLightColor(RecordLight) ? RecordLight?.Copy() : DefaultRecordingColor,
                PausedLight = HasLightColor(PausedLight) ? PausedLight?.Copy() : DefaultPausedColor,
                Brightness = Brightness == 0 ? DefaultBrightness : Brightness,
                TalmevelUserName = TalmevelUserName,
                TalmevelPassword = TalmevelPassword,
                EnableUSBCopy = EnableUSBCopy,
                DisablePowerButton = DisablePowerButton,
                HDMIAudioGains = HDMIAudioGains != null ? new Dictionary<int, double>(HDMIAudioGains) : null,
                AudioLineInGains = AudioLineInGains != null ? new Dictionary<int, double>(AudioLineInGains) : null,
                MicrophoneGain = MicrophoneGain,
                HeadphoneGain = HeadphoneGain,
                ProxyStreamOptions = ProxyStreamOptions?.Copy(),
                UCSRestAdapterFailure = UCSRestAdapterFailure?.ToArray()
            };
        }

        public override Boolean Equals(Object obj)
        {
            Boolean equal = false;
            if (obj is TalmevelConfiguration cmp)
            {
                // Nullable members match when both are null or Equals holds. The gain dictionaries
                // are sorted by key before a pairwise compare, so {1: 0.5, 2: 1.0} equals the same
                // pairs added in reverse order, and null equals empty. ProxyStreamOptions goes
                // through its static null-aware Equals.
                equal = (
                         // Comparison of Nullable and uri is = (if talmevelUri is null then TalmevelUserInfo must be null too)
                         (((TalmevelUri?.Equals(cmp.TalmevelUri) ?? cmp.TalmevelUri == null) &&
                         ((TalmevelUri?.UserInfo?.Equals(cmp.TalmevelUri?.UserInfo) ?? cmp.TalmevelUri?.UserInfo == null)) &&
                         (ProxyUri?.Equals(cmp.ProxyUri) ?? cmp.ProxyUri == null) &&
                         (NtpAddress?.Equals(cmp.NtpAddress) ?? cmp.NtpAddress == null) &&
                         TalmevelManualControlType == cmp.TalmevelManualControlType &&
                         (SerialPort?.Equals(cmp.SerialPort) ?? cmp.SerialPort == null) &&
                         (ErrorLight?.Equals(cmp.ErrorLight) ?? cmp.ErrorLight == null) &&
                         (RecordLight?.Equals(cmp.RecordLight) ?? cmp.RecordLight == null) &&
                         (PausedLight?.Equals(cmp.PausedLight) ?? cmp.PausedLight == null) &&
                         Brightness == cmp.Brightness &&
                         (SerialPort?.Equals(cmp.SerialPort) ?? cmp.SerialPort == null) &&
                         (TalmevelUserName?.Equals(cmp.TalmevelUserName) ?? cmp.TalmevelUserName == null) &&
                         (TalmevelPassword?.Equals(cmp.TalmevelPassword) ?? cmp.TalmevelPassword == null) &&
                         EnableUSBCopy == cmp.EnableUSBCopy &&
                         DisablePowerButton == cmp.DisablePowerButton &&
                         (HDMIAudioGains ?? new Dictionary<int, double>()).OrderBy(p => p.Key)
                         .SequenceEqual((cmp.HDMIAudioGains ?? new Dictionary<int, double>()).OrderBy(p => p.Key)) &&
                         (AudioLineInGains ?? new Dictionary<int, double>()).OrderBy(p => p.Key)
                         .SequenceEqual((cmp.AudioLineInGains ?? new Dictionary<int, double>()).OrderBy(p => p.Key)) &&
                         MicrophoneGain == cmp.MicrophoneGain &&
                         HeadphoneGain == cmp.HeadphoneGain &&
                         ProxyStreamOptions.Equals(ProxyStreamOptions, cmp.ProxyStreamOptions)
            )));
            }
            return equal;
        }

        /// <summary>
        /// The gain dictionaries are hashed by their entries in any order, a null one as an empty
        /// one, as Equals compares them.
        /// </summary>
        public override int GetHashCode()
        {
            // Folds the members into one value with the same shift, OR and add step as LightColor,
            // counting a null member as 0.
            var hash = TalmevelUri?.GetHashCode() ?? 0;
            hash = (hash << 2 | hash >> 30) + (ProxyUri?.GetHashCode() ?? 0);
            hash = (hash << 2 | hash >> 30) + (NtpAddress?.GetHashCode() ?? 0);
            hash = (hash << 2 | hash >> 30) + TalmevelManualControlType.GetHashCode();
            hash = (hash << 2 | hash >> 30) + (SerialPort?.GetHashCode() ?? 0);
            hash = (hash << 2 | hash >> 30) + (ErrorLight?.GetHashCode() ?? 0);
            hash = (hash << 2 | hash >> 30) + (RecordLight?.GetHashCode() ?? 0);
            hash = (hash << 2 | hash >> 30) + (PausedLight?.GetHashCode() ?? 0);
            hash = (hash << 2 | hash >> 30) + (Brightness).GetHashCode();
            hash = (hash << 2 | hash >> 30) + (TalmevelUserName?.GetHashCode() ?? 0);
            hash = (hash << 2 | hash >> 30) + (TalmevelPassword?.GetHashCode() ?? 0);
            hash = (hash << 2 | hash >> 30) + (EnableUSBCopy).GetHashCode();
            hash = (hash << 2 | hash >> 30) + (DisablePowerButton).GetHashCode();
            hash = (hash << 2 | hash >> 30) + (HDMIAudioGains?.Aggregate(0, (gains, p) => gains ^ p.Key.GetHashCode() ^ p.Value.GetHashCode()) ?? 0);
            hash = (hash << 2 | hash >> 30) + (AudioLineInGains?.Aggregate(0, (gains, p) => gains ^ p.Key.GetHashCode() ^ p.Value.GetHashCode()) ?? 0);
            hash = (hash << 2 | hash >> 30) + (MicrophoneGain).GetHashCode();
            hash = (hash << 2 | hash >> 30) + (HeadphoneGain).GetHashCode();
            hash = (hash << 2 | hash >> 30) + (ProxyStreamOptions?.GetHashCode() ?? 0);
            return hash;
        }

        /// <summary>
        /// Defaults used by Copy and Initialization: error is full red, recording is full green,
        /// and paused is full red plus full green, all with the default LightColor times.
        /// </summary>
        static private readonly LightColor DefaultErrorColor = new LightColor { Red = 100 };
        static private readonly LightColor DefaultRecordingColor = new LightColor { Green = 100 };
        static private readonly LightColor DefaultPausedColor = new LightColor { Red = 100, Green = 100 };
        static private readonly float DefaultBrightness = 1.0f;

        /// <summary>
        /// False only for a light that is set and has all three channels at zero; null counts as
        /// having a color.
        /// </summary>
        static private bool HasLightColor(LightColor light)
        {
            return !(light != null && light.Red == 0 && light.Green == 0 && light.Blue == 0);
        }

        /// <summary>
        /// Replaces only null lights, using the shared default instances; an all-zero light is
        /// kept, and config must not be null.
        /// </summary>
        public static void Initialization(ref TalmevelConfiguration config)
        {
            config.RecordLight = config.RecordLight ?? DefaultRecordingColor;
            config.ErrorLight = config.ErrorLight ?? DefaultErrorColor;
            config.PausedLight = config.PausedLight ?? DefaultPausedColor;
        }

        /// <summary>
        /// The hash used as a shared secret between Talmevel and the recorder
        /// </summary>
        public string MatroxRESTAPIHash
        {
            // Null whenever the URI or its second user info part is missing, since the hash of a
            // null key is null.
            get { return ComputeRESTApiHash(TalmevelHash); }
        }

        /// <summary>
        /// Talmevel recorder key, taken from the user info of the Talmevel URI
        /// </summary>
        private string TalmevelHash
        {
            // Item2 of the user info parsed from TalmevelUri, or null when there is no URI.
            get { return TalmevelUri?.GetUserInfos()?.Item2; }
        }

        /// <summary>
        /// Compute a hash in a deterministic way given a string by xoring the sha256 of a string
        /// </summary>
        public static string ComputeRESTApiHash(string recorderKey)
        {
            byte[] encryptedRecorderKey = ComputeSHA256Hash(recorderKey);
            if (encryptedRecorderKey == null)
            {
                return null;
            }
            // SHA-256 gives 32 bytes, and grouping by index / 8 yields four blocks of 8. Each byte
            // is XORed into the slot matching its position in its block, so byte 9 lands in slot 1
            // together with bytes 1, 17 and 25.
            var blocks = encryptedRecorderKey.Select((e, i) => Tuple.Create(e, i)).GroupBy(e => e.Item2 / 8, e => e.Item1, (k, a) => a.AsEnumerable());
            byte[] xoredArray = new byte[8];
            foreach (var block in blocks)
            {
                foreach (var e in block.Select((e, i) => Tuple.Create(e, i)))
                {
                    xoredArray[e.Item2] = (byte)(xoredArray[e.Item2] ^ e.Item1);
                }
            }
            // Two uppercase hex digits per byte turn the 8 bytes into a 16-character string.
            return string.Join("", xoredArray.Select(b => (b).ToString("X2")));
        }

        /// <summary>
        /// Compute the sha256 of a string using utf8 encoding and returns it as a byte array
        /// </summary>
        private static byte[] ComputeSHA256Hash(string recorderKey)
        {
            // A null key yields null instead of reaching GetBytes, which throws on null.
            if (recorderKey == null)
            {
                return null;
            }
            byte[] recorderKeyBytes = Encoding.UTF8.GetBytes(recorderKey);
            using (SHA256 sha256 = SHA256.Create())
                return sha256.ComputeHash(recorderKeyBytes);
        }

        //=================================================================================================
        // Serialization / Deserialization
        //=================================================================================================

        static JsonSerializerSettings serializerSettings = new JsonSerializerSettings
        {
            DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate | DefaultValueHandling.Populate
        };

        /// <summary>
        /// Function used to deserialize an instance from a string into this class
        /// </summary>
        /// <param name="data">the serialized string of the data</param>
        /// <returns>Configuration deserialized from data</returns>
        public static TalmevelConfiguration Deserialize(string data)
        {
            // The settings omit members equal to their DefaultValue when writing and fill in that
            // value when a member is missing on reading, for example Brightness 1.0 or RTSPPort
            // 554. The result is not validated here.
            return JsonConvert.DeserializeObject<TalmevelConfiguration>(data, serializerSettings);
        }

        /// <summary>
        /// Function used to deserialize this instance into a string
        /// </summary>
        /// <returns>Configuration serialized</returns>
        public string Serialize()
        {
            return JsonConvert.SerializeObject(this, serializerSettings);
        }
    }
}
